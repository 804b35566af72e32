/*
 * Shapes banking operations for listing. SosBankingOperacionListView holds an operation's list
 * fields, and SosBankingOperacionDto adds MonedaCodigo on top of them. The input carries optional
 * name filters and a result limit that defaults to 100. The output is a list result with a limited
 * flag and a display message. SosBankingOperacionAndDto holds a mapper, built once, from the
 * entity to the DTO.
 */
using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using AutoMapper;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.People;

namespace Peltafen.Compliance.SosModule.Banking
{
    public class SosBankingOperacionListView
    {
        public string OperacionId { get; set; }
        public Person Persona { get; set; }
        public decimal? Monto { get; set; }
        public DateTime Fecha { get; set; }
        public long ConceptoId { get; set; }
        public long MonedaId { get; set; }
        public long? PersonTipoId { get; set; }
        public string PersonTipoNombre { get; set; }
        public string OperacionNro { get; set; }
        public long? ProductoId { get; set; }
        public string ProductoNombre { get; set; }
    }

    /// <summary>
    /// The DTO derives from the list view, so ABP's AutoMapper map copies every inherited member by
    /// name. MonedaCodigo has no source member.
    /// </summary>
    [AutoMapFrom(typeof(SosBankingOperacionListView))]
    public class SosBankingOperacionDto : SosBankingOperacionListView
    {
        public string MonedaCodigo { get; set; }
    }

    /// <summary>
    /// Filters by operation type and product names (none: all) and the most items to return.
    /// </summary>
    public class SosBankingOperacionListInput
    {
        public List<string> OperationTypes { get; set; }

        public List<string> ProductsFilter { get; set; }

        /// <summary>
        /// Starts at 100 when the caller does not set it.
        /// </summary>
        public int ResultSetSize { get; set; } = 100;

        public int resultSetCount { get; set; }
    }

    public class SosBankingOperacionListOutput : ListResultDto<SosBankingOperacionDto>
    {
        public bool WasLimited { get; set; }

        public string DisplayResultMessage { get; set; }
    }

    /// <summary>
    /// The module's mapper from a banking operation to its DTO.
    /// </summary>
    public static class SosBankingOperacionAndDto
    {
        /// <summary>
        /// Maps Id to OperacionId, OperationDate to Fecha, OperacionTipoId to ConceptoId,
        /// MonedaOperacionId to MonedaId and PersonTypeId to PersonTipoId. Other destination
        /// members map by name when the source has them. The configuration is built once, at first
        /// use of the class.
        /// </summary>
        public static readonly Compliance4LessCoreMapper Mapper = new Compliance4LessCoreMapper(new MapperConfiguration(c =>
            c.CreateMap<SosBankingOperacion, SosBankingOperacionDto>()
                .ForMember(d => d.OperacionId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.Fecha, o => o.MapFrom(s => s.OperationDate))
                .ForMember(d => d.ConceptoId, o => o.MapFrom(s => s.OperacionTipoId))
                .ForMember(d => d.MonedaId, o => o.MapFrom(s => s.MonedaOperacionId))
                .ForMember(d => d.PersonTipoId, o => o.MapFrom(s => s.PersonTypeId))));
    }
}
