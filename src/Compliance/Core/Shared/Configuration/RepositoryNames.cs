namespace Peltafen.Compliance.Core.Shared.Configuration
{
    /// <summary>
    /// Names of the platform's capture repositories.
    /// </summary>
    public static class RepositoryNames
    {
        public const string Operations = "Operations";
    }
}
