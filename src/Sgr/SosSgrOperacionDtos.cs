/*
 * Sgr-named operation DTO, list row, list input and paged output with nothing added;
 * SosSgrOperacionListView can serve as the row type of SosOperacionListView.From.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Sgr
{
    [AutoMapFrom(typeof(SosSgrOperacion))]
    public class SosSgrOperacionDto : SosOperacionDto
    {
    }

    public class SosSgrOperacionListView : SosOperacionListView
    {
    }

    public class SosSgrOperacionListInput : SosOperacionListInput
    {
    }

    public class SosSgrOperacionListOutput : PagedResultDto<SosSgrOperacionListView>
    {
    }
}
