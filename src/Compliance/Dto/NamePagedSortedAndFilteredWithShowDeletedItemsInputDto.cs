using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.Dto
{
    /// <summary>
    /// A page of a list, filtered by name and sorted (a System.Linq.Dynamic.Core ordering, by Id
    /// when none is given); deleted items too when ShowDeletedItems.
    /// </summary>
    public class NamePagedSortedAndFilteredWithShowDeletedItemsInputDto : PagedAndSortedResultRequestDto
    {
        public string Name { get; set; }

        public bool ShowDeletedItems { get; set; }

        public override string Sorting { get; set; } = "Id";
    }
}
