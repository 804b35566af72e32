using System;
using System.Linq;
using System.Threading.Tasks;
using Hangfire;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Hangfire's entry for the agent's jobs: activates the worker class a launcher names and runs
    /// its method of that name, or its ExecuteAsync, with the job's arguments.
    /// </summary>
    public static class BackgroundJobExecutor
    {
        public static async Task ExecuteAsync(string jobName, string jobClassName, string jobMethodName, string[] jobArgs, string fixedArgs)
        {
            var workerType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(jobClassName)).FirstOrDefault(t => t != null)
                ?? throw new ArgumentException($"El trabajo {jobName} nombra la clase {jobClassName}, que no existe.");
            var method = workerType.GetMethod(jobMethodName) ?? workerType.GetMethod("ExecuteAsync");
            var worker = JobActivator.Current.ActivateJob(workerType);
            await (Task)method.Invoke(worker, new object[] { jobArgs, fixedArgs });
        }
    }

    /// <summary>
    /// Makes Hangfire resolve its jobs from ABP's container.
    /// </summary>
    public class AbpHangfireJobActivator : JobActivator
    {
        public override object ActivateJob(Type jobType) => Abp.Dependency.IocManager.Instance.Resolve(jobType);
    }
}
