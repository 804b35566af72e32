/*
 * Carries a person's long id, full name and number.
 */
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.People
{
    public class PersonDto2 : EntityDto<long>
    {
        public string FullName { get; set; }

        public string Number { get; set; }
    }
}
