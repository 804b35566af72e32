/*
 * Shapes the paged listing of ALYC operations: the input asks for a page and carries an optional
 * operation type and product, and the output returns that page with the type and product catalogs
 * to filter by.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Alyc
{
    /// <summary>
    /// ABP's AutoMapFrom registers a map from SosAlycOperacion onto this type, which adds nothing
    /// to SosOperacionDto.
    /// </summary>
    [AutoMapFrom(typeof(SosAlycOperacion))]
    public class SosAlycOperacionDto : SosOperacionDto
    {
    }

    public class SosAlycOperacionListView : SosOperacionListView
    {
    }

    public class SosAlycOperacionListInput : PagedResultRequestDto
    {
        public long? OperacionTipoId { get; set; }

        public long? ProductoId { get; set; }
    }

    /// <summary>
    /// A page of operations and the filter choices (the types and products in use).
    /// </summary>
    public class SosAlycOperacionListOutput : PagedResultDto<SosAlycOperacionListView>
    {
        public Descriptive[] OperacionTipos { get; set; }

        public Descriptive[] Productos { get; set; }
    }
}
