using System;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    /// <summary>
    /// The ids of the states (SosOperacionEstado) a dealership operation goes through.
    /// </summary>
    public enum SosConcesionariosOperacionEstadosCodes
    {
        EnProceso = 1
    }

    public static class SosConcesionariosOperacionDataServicesConfiguration
    {
        /// <summary>
        /// The id of a captured operation: schema, operation number, type, date and state name.
        /// </summary>
        public static string BuildId(int tenantId, string schema, string operacionNro, long operacionTipoId, DateTime fechaOperacion, string estadoNombre) =>
            $"{schema}.{operacionNro}.{operacionTipoId}.{fechaOperacion:yyyyMMdd}.{estadoNombre}";
    }

    public static class SosConcesionariosOperacionModelMappings
    {
        /// <summary>
        /// Copies the dealership data into the operation's super fields.
        /// </summary>
        public static void ModelToTable(SosConcesionariosOperacion operacion)
        {
            operacion.FieldSubtype = "Concesionarios";
            operacion.Field1Id = operacion.PersonIntervinienteId;
            operacion.Field1Value = operacion.Dominio;
            operacion.Field2Id = operacion.EstadoId;
            operacion.Field2Value = operacion.NumeroFactura;
            operacion.Field3Value = operacion.NumeroRecibo;
        }
    }
}
