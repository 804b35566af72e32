using Abp.Dependency;
using Microsoft.Extensions.Configuration;

namespace Peltafen.Compliance.SosModule.Pld
{
    /// <summary>
    /// The SOS options of the host's configuration (section SosOptions); null reads the host's.
    /// </summary>
    public class SosOptions
    {
        public SosOptions(IConfiguration configuration)
        {
            configuration ??= IocManager.Instance.Resolve<IConfiguration>();
            EnableCVA = configuration.GetValue<bool>("SosOptions:EnableCVA");
        }

        /// <summary>
        /// Whether captured CVA operations are submitted for processing.
        /// </summary>
        public bool EnableCVA { get; }
    }
}
