/*
 * Gives each operation-deletion setting key one shared spelling, so the code that defines these
 * settings and the code that reads them refer to the same string.
 */
namespace Peltafen.Compliance
{
    /// <summary>
    /// Names of the settings AppSettingProvider defines.
    /// </summary>
    public static class AppSettingNames
    {
        public const string OperationDeletorCanDeleteNewOperations = "App.OperationDeletor.CanDeleteNewOperations";
        public const string OperationDeletorCanDeleteForCambio = "App.OperationDeletor.CanDeleteForCambio";
        public const string OperationDeletorCanDeleteForPsp = "App.OperationDeletor.CanDeleteForPsp";
        public const string OperationDeletorCanDeleteForSpot = "App.OperationDeletor.CanDeleteForSpot";
        public const string OperationDeletorCanDeleteForSimulador = "App.OperationDeletor.CanDeleteForSimulador";
    }
}
