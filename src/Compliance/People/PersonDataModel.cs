using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// A captured person; IdTax is its tax number.
    /// </summary>
    public class PersonDataModel : DataModel
    {
        public string FullName { get; set; }

        public string IdTax { get; set; }

        public long? IdentificationTypeId { get; set; }
    }
}
