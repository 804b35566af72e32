using Abp.Domain.Entities;

namespace Peltafen.Compliance.Workflows
{
    /// <summary>
    /// A workflow of the platform, by its name.
    /// </summary>
    public class WorkflowDefinition : Entity<string>
    {
    }

    /// <summary>
    /// The parts of a workflow route name (module + master model + workflow model).
    /// </summary>
    public static class GenericDataModel
    {
        public const string MasterModelName = "/Master";

        public const string WorkFlowModelName = "/WorkFlow";
    }
}
