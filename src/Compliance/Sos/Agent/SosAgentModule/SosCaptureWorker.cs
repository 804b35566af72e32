/*
 * Turns a capture job's argument strings into JobArgs and passes them to the capture job. The
 * fixed arguments are split on spaces, added after the job's own arguments and parsed as a command
 * line, then the section at BackgroundJobArgsKeysOptions.ConfigurationSectionPath is bound.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.SosModule.Capture;

namespace Peltafen.Compliance.Sos.Agent.SosAgentModule
{
    /// <summary>
    /// The agent's capture worker: reads the job's command-line style arguments into JobArgs and
    /// runs the capture job with them.
    /// </summary>
    public class SosCaptureWorker : ITransientDependency
    {
        private readonly CaptureAsyncBackgroundJob _captureJob;

        public SosCaptureWorker(CaptureAsyncBackgroundJob captureJob)
        {
            _captureJob = captureJob;
        }

        public Task ExecuteAsync(string[] jobArgs, string fixedArgs)
        {
            // The fixed arguments come last, so a key given in both places takes the fixed value;
            // RemoveEmptyEntries drops the gaps left by repeated spaces.
            var args = new ConfigurationBuilder()
                .AddCommandLine(jobArgs.Concat(fixedArgs.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray())
                .Build()
                .GetSection(BackgroundJobArgsKeysOptions.ConfigurationSectionPath)
                .Get<JobArgs>();
            // Replaces any task name given in the arguments with the capture job's own name.
            args.TaskName = CaptureAsyncBackgroundJob.TaskName;

            return _captureJob.ExecuteAsync(args);
        }
    }
}
