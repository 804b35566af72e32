namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Folder the agent's worker reads its files from.
    /// </summary>
    public class SourceDirectoryOptions
    {
        public const string ConfigurationSectionPath = "SourceDirectory";

        public string Directory { get; set; }
    }

    /// <summary>
    /// Folder the agent's worker moves the files it has read to.
    /// </summary>
    public class BackupDirectoryOptions
    {
        public const string ConfigurationSectionPath = "BackupDirectory";

        public string Directory { get; set; }
    }

    /// <summary>
    /// Section of a job's fixed arguments; its keys are those of JobArgs.
    /// </summary>
    public class BackgroundJobArgsKeysOptions
    {
        public const string ConfigurationSectionPath = "BackgroundJobArgs";
    }
}
