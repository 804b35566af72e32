/*
 * Psp-named operation DTO, list row, list input and paged output that add nothing to their bases;
 * SosPspOperacionListView meets the base-type and new() constraints of SosOperacionListView.From.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Psp
{
    [AutoMapFrom(typeof(SosPspOperacion))]
    public class SosPspOperacionDto : SosOperacionDto
    {
    }

    public class SosPspOperacionListView : SosOperacionListView
    {
    }

    public class SosPspOperacionListInput : SosOperacionListInput
    {
    }

    public class SosPspOperacionListOutput : PagedResultDto<SosPspOperacionListView>
    {
    }
}
