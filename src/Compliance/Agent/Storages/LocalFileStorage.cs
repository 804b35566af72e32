using System;
using System.IO;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Agent.Storages
{
    /// <summary>
    /// Folders of the local-file captures: {root}/{tenant}/{kind}/{configuration}/Source, where
    /// files are dropped, and .../Backup, where they go once imported. Made when asked for.
    /// </summary>
    public static class LocalFileStorage
    {
        /// <summary>
        /// The root used when none is given: App_Data/Capture, beside the host's database.
        /// </summary>
        public static string DefaultRootPath { get; set; } = Path.Combine("App_Data", "Capture");

        public static string GetSourceDirectoryPath(string rootPath, int tenantId, Enum kind, IEntity<long> config)
            => GetSourceDirectoryPath(rootPath, tenantId, kind, config.Id);

        public static string GetSourceDirectoryPath(string rootPath, int tenantId, Enum kind, long configId)
            => GetDirectoryPath(rootPath, tenantId, kind, configId, "Source");

        public static string GetBackupDirectoryPath(string rootPath, int tenantId, Enum kind, IEntity<long> config)
            => GetBackupDirectoryPath(rootPath, tenantId, kind, config.Id);

        public static string GetBackupDirectoryPath(string rootPath, int tenantId, Enum kind, long configId)
            => GetDirectoryPath(rootPath, tenantId, kind, configId, "Backup");

        private static string GetDirectoryPath(string rootPath, int tenantId, Enum kind, long configId, string folder)
            => Directory.CreateDirectory(Path.GetFullPath(Path.Combine(rootPath ?? DefaultRootPath, tenantId.ToString(), kind.ToString(), configId.ToString(), folder))).FullName;
    }
}
