/*
 * Turns a JSON JobArgs into an enqueued background job and returns the job id from ABP's manager.
 * The job class is the concrete subtype of AgentAsyncBackgroundJobBase<JobArgs>, found in any
 * loaded assembly, whose public static TaskName field equals the args' task name. The generic
 * EnqueueAsync is then called through reflection at normal priority.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Newtonsoft.Json;

namespace Peltafen.Compliance.Agent
{
    /// <summary>
    /// Enqueues serialized JobArgs on ABP's background job manager, for the job whose TaskName is the
    /// arguments' task name.
    /// </summary>
    public class AgentJobManager : ITransientDependency
    {
        private readonly IBackgroundJobManager _backgroundJobManager;

        public AgentJobManager(IBackgroundJobManager backgroundJobManager)
        {
            _backgroundJobManager = backgroundJobManager;
        }

        public async Task<string> EnqueueAsync(string jobArgs)
        {
            var args = JsonConvert.DeserializeObject<JobArgs>(jobArgs);
            // Scans every non-dynamic loaded assembly on each call. TaskName must be a public
            // static field, and a const qualifies. If no type matches, an ArgumentException is
            // thrown. If several share the name, the first found is used.
            var jobType = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => !t.IsAbstract
                    && typeof(AgentAsyncBackgroundJobBase<JobArgs>).IsAssignableFrom(t)
                    && t.GetField("TaskName", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as string == args.TaskName)
                ?? throw new ArgumentException("No job has the task name " + args.TaskName);
            // The generic overload with three parameters (args, priority, delay) is chosen because
            // the job type is known only at run time. Single throws unless exactly one such
            // overload exists.
            var enqueue = typeof(IBackgroundJobManager).GetMethods()
                .Single(m => m.Name == nameof(IBackgroundJobManager.EnqueueAsync) && m.GetParameters().Length == 3)
                .MakeGenericMethod(jobType, typeof(JobArgs));
            // Passes null as the third argument.
            return await (Task<string>)enqueue.Invoke(_backgroundJobManager, new object[] { args, BackgroundJobPriority.Normal, null });
        }
    }
}
