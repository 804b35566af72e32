using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// The functionality a descriptive belongs to: the entity it describes and its filter order.
    /// </summary>
    [ComplexType]
    public class Functionality
    {
        public string EntityKey { get; set; }

        public string FilterOrder { get; set; }
    }
}
