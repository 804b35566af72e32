using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Authorization;
using Abp.Dependency;
using Abp.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peltafen.Compliance.Data.Capture
{
    /// <summary>
    /// The capture grids' entry: the column options of a repository and the storing of a row,
    /// through the RepositoryServices that serves the repository's name.
    /// </summary>
    [AbpAuthorize]
    public class CaptureAppService : ApplicationService
    {
        public IIocResolver IocResolver { get; set; }

        public async Task<IEnumerable<RepositoryColumnOptions>> GetColumnsOptions(string repositoryName) =>
            await (await FindRepositoryServicesAsync(repositoryName)).GetColumnsOptionsAsync(AbpSession.TenantId, repositoryName);

        /// <summary>
        /// Reads the row (its columns by name) into the model of the repository's data service and
        /// stores it.
        /// </summary>
        public async Task StoreRow(StoreRowInput input)
        {
            var repositoryServices = await FindRepositoryServicesAsync(input.RepositoryName);
            var dataServices = (DataServices)IocResolver.Resolve(repositoryServices.GetRepositoryDataServiceType(input.RepositoryName));
            var row = input.Row;
            dataServices.Upsert(AbpSession.TenantId, AbpSession.UserId, (IDataModel)row.ToObject(dataServices.ModelType), Guid.NewGuid().ToString("N"), row.ToString(Formatting.None));
        }

        private async Task<RepositoryServices> FindRepositoryServicesAsync(string repositoryName)
        {
            foreach (var handler in IocManager.Instance.IocContainer.Kernel.GetAssignableHandlers(typeof(RepositoryServices)))
            {
                var repositoryServices = (RepositoryServices)IocResolver.Resolve(handler.ComponentModel.Implementation);
                if (await repositoryServices.DoesServiceRepositoryAsync(AbpSession.TenantId, repositoryName))
                    return repositoryServices;
            }
            throw new UserFriendlyException($"Ningún servicio de captura sirve el repositorio '{repositoryName}'");
        }
    }

    public class StoreRowInput
    {
        public string RepositoryName { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(JObjectJsonConverter))]
        public JObject Row { get; set; }
    }

    /// <summary>
    /// Reads a JObject from the web API's JSON (System.Text.Json) and writes it back as it is.
    /// </summary>
    public class JObjectJsonConverter : System.Text.Json.Serialization.JsonConverter<JObject>
    {
        public override JObject Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            JObject.Parse(JsonElement.ParseValue(ref reader).GetRawText());

        public override void Write(Utf8JsonWriter writer, JObject value, JsonSerializerOptions options) =>
            writer.WriteRawValue(value.ToString(Formatting.None));
    }
}
