namespace Peltafen.Compliance.SosModule.Cva
{
    public static class CvaDataModel
    {
        /// <summary>
        /// Copies a CVA operation to the table of deleted ones, with who deleted it and when;
        /// parameters @OPERACION_ID, @UsuarioId and @FechaBaja.
        /// </summary>
        public static string InsertQueryDeletedOperation() =>
            "INSERT INTO SosCvaOperacionEliminada SELECT o.*, @UsuarioId AS UsuarioId, @FechaBaja AS FechaBaja FROM SosCvaOperacion o WHERE o.Id = @OPERACION_ID";
    }
}
