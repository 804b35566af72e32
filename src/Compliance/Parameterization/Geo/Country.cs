using Abp.Domain.Entities;

namespace Peltafen.Compliance.Parameterization.Geo
{
    /// <summary>
    /// A country; CountryIdentification is its code.
    /// </summary>
    public class Country : Entity<long>
    {
        public string CountryIdentification { get; set; }
    }
}
