using Abp.AutoMapper;

namespace Peltafen.Compliance.SosModule.Settings
{
    /// <summary>
    /// The tenant's Sos settings (see SosSettingNames), one property per setting.
    /// </summary>
    public class SosParametrizationSettingsEditDto
    {
        /// <summary>
        /// "1" accumulates per account holder.
        /// </summary>
        public string AcumulaPersonasCuenta { get; set; }

        /// <summary>
        /// True: weeks start on Sunday; false: on the Friday before Saturday.
        /// </summary>
        public bool FinDeSemanaP { get; set; }
    }

    /// <summary>
    /// The Sos settings and the tenant's Mestral parameters, edited together.
    /// </summary>
    [AutoMap(typeof(SosParametrizationSettingsEditDto))]
    public class SosSettingsEditDto : SosParametrizationSettingsEditDto
    {
        /// <summary>
        /// The Mestral parameters' content, as stored.
        /// </summary>
        public string MestralParameters { get; set; }
    }
}
