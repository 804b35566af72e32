using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Capture
{
    /// <summary>
    /// Base of the ABP jobs the parametrization enqueues: each loads its capture configuration,
    /// whatever its tenant, and launches the capture job for it.
    /// </summary>
    public abstract class SosCaptureLaunchJobBase : AsyncBackgroundJob<SosCaptureLaunchInfo>
    {
        public IRepository<SosCaptureConfiguration, long> SosCaptureConfigurationsRepository { get; set; }

        public CaptureJobLauncher CaptureJobLauncher { get; set; }

        protected abstract bool SkipCaptureProcess { get; }

        public override async Task ExecuteAsync(SosCaptureLaunchInfo args)
        {
            using (var uow = UnitOfWorkManager.Begin())
            {
                using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.MustHaveTenant))
                {
                    var config = await SosCaptureConfigurationsRepository.GetAsync(args.CaptureConfigIdentifierId);
                    CaptureJobLauncher.LaunchCaptureBackgroundJob(config.TenantId, config.CreatorUserId ?? 0, config, SkipCaptureProcess);
                }

                await uow.CompleteAsync();
            }
        }
    }

    /// <summary>
    /// Launches the capture: import and business rules.
    /// </summary>
    public class SosWorkFlowCaptureJob : SosCaptureLaunchJobBase, ITransientDependency
    {
        protected override bool SkipCaptureProcess => false;
    }

    /// <summary>
    /// Launches the capture of a transactional configuration without its import.
    /// </summary>
    public class SosParametrizationJobWithoutCapture : SosCaptureLaunchJobBase, ITransientDependency
    {
        protected override bool SkipCaptureProcess => true;
    }

    /// <summary>
    /// Launches the capture of a configuration without its import.
    /// </summary>
    public class SosParametrizationJobWithNoCapture : SosCaptureLaunchJobBase, ITransientDependency
    {
        protected override bool SkipCaptureProcess => true;
    }
}
