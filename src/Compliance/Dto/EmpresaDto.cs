/*
 * Carries a company's id and Nombre, mapped by AutoMapper from Empresa.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.Dto
{
    [AutoMapFrom(typeof(Empresa))]
    public class EmpresaDto : EntityDto
    {
        public string Nombre { get; set; }
    }
}
