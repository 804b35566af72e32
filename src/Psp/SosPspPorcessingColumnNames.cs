/*
 * Names the columns of the Psp capture grid and the Spanish tooltips shown for some of them.
 * Several column names are also operation property names, such as MonedaOperacionId,
 * MontoMonedaOperacion and PaisDestinoId, so renaming one side means renaming the other.
 */
namespace Peltafen.Compliance.SosModule.Psp
{
    /// <summary>
    /// The columns of the Psp capture grid.
    /// </summary>
    public static class SosPspPorcessingColumnNames
    {
        public const string MONEDA_OLD = "MonedaOld";
        public const string MONEDA = "MonedaOperacionId";
        public const string EMPRESA = "EmpresaTransaccionId";
        public const string MONTO = "MontoMonedaOperacion";
        public const string TITULAR = "Titular";
        public const string TITULAR_TIPODOCIDENTIDAD = "TitularTipoDocIdentidadId";
        public const string TITULAR_DOCIDENTIDAD = "TitularDocIdentidad";
        public const string TITULAR_ND_DOCIDENTIDAD = "TitularNoDocIdentidad";
        public const string SUCURSAL = "SucursalTransaccionId";
        public const string PAIS = "PaisDestinoId";
    }

    /// <summary>
    /// Only four columns have a tooltip, and the keys differ slightly from the column constants:
    /// TITULAR_NO_DOC_IDENTIDAD goes with TITULAR_ND_DOCIDENTIDAD.
    /// </summary>
    public static class SosPspColumnTooltips
    {
        public const string MONEDA = "Moneda de la operación";
        public const string EMPRESA = "Empresa de la transacción";
        public const string MONTO = "Monto en la moneda de la operación";
        public const string TITULAR_NO_DOC_IDENTIDAD = "Titular sin documento de identidad";
    }
}
