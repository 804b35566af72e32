using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// A captured row read into the model of its data service.
    /// </summary>
    public interface IDataModel
    {
    }

    /// <summary>
    /// Base of the capture models; the row's columns the model has no property for stay in
    /// DynamicProperties.
    /// </summary>
    public class DataModel : IDataModel
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> DynamicProperties { get; set; } = new Dictionary<string, JToken>();
    }
}
