using Newtonsoft.Json;

namespace Peltafen.Compliance.Universal
{
    public static class Utilities
    {
        /// <summary>
        /// The JSON settings the platform stores objects with: no nulls, no reference loops.
        /// </summary>
        public static JsonSerializerSettings CommonJsonSerializerSettings() => new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };
    }
}
