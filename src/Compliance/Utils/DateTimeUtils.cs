using System;
using Abp.Timing;

namespace Peltafen.Compliance.Utils
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// The server time, as ABP's clock gives it.
        /// </summary>
        public static DateTime Now => Clock.Now;
    }
}
