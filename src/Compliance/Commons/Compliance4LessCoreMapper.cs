using System;
using AutoMapper;
using AutoMapper.Internal;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// A mapper together with the configuration it was made from.
    /// </summary>
    public class Compliance4LessCoreMapper
    {
        private readonly IMapper _mapper;

        public Compliance4LessCoreMapper(MapperConfiguration configuration)
        {
            Configuration = configuration;
            _mapper = configuration.CreateMapper();
        }

        public MapperConfiguration Configuration { get; }

        public T Map<T>(object source) => _mapper.Map<T>(source);

        /// <summary>
        /// A mapper from source to destination by property names.
        /// </summary>
        public static Compliance4LessCoreMapper GetMapper(Type source, Type destination) =>
            new Compliance4LessCoreMapper(new MapperConfiguration(c => c.CreateMap(source, destination)));
    }

    public static class MapperConfigurationExtensions
    {
        /// <summary>
        /// Whether the configuration has a map from source to destination.
        /// </summary>
        public static bool IsMapped(this IConfigurationProvider configuration, Type source, Type destination) =>
            configuration.Internal().FindTypeMapFor(source, destination) != null;
    }
}
