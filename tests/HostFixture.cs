using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Abp.Dependency;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Peltafen.Compliance.EntityFrameworkCore;
using Xunit;

namespace Peltafen.Compliance.SosModule.Tests
{
    /// <summary>
    /// The host as the README starts it, on an in-memory database; each test signs in as its own tenant.
    /// </summary>
    public class HostFixture : IDisposable
    {
        private const string ConnectionString = "Data Source=sostests;Mode=Memory;Cache=Shared";
        private readonly SqliteConnection _keepAlive = new SqliteConnection(ConnectionString);
        private readonly WebApplicationFactory<Program> _factory;

        public HostFixture()
        {
            _keepAlive.Open();
            _factory = new WebApplicationFactory<Program>()
                .WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:Default", ConnectionString));
            _factory.Server.ToString();
        }

        public T Resolve<T>() => IocManager.Instance.Resolve<T>();

        /// <summary>
        /// Stores the given entities as they are, tenant ids included.
        /// </summary>
        public void Seed(params object[] entities)
        {
            using var dbContext = IocManager.Instance.ResolveAsDisposable<ComplianceDbContext>();
            dbContext.Object.AddRange(entities);
            dbContext.Object.SaveChanges();
        }

        /// <summary>
        /// Calls /api/services/app/{service}/{method} as user 1 of the tenant; GET when body is null,
        /// else POST (or the verb given). Returns ABP's whole answer (success, result, error).
        /// </summary>
        public async Task<JObject> Call(int tenantId, string service, string method, object body = null, string query = "", HttpMethod verb = null)
        {
            using var client = _factory.CreateClient();
            client.DefaultRequestHeaders.Add("X-User-Id", "1");
            client.DefaultRequestHeaders.Add("X-Tenant-Id", tenantId.ToString());
            var url = $"/api/services/app/{service}/{method}{query}";
            var response = body == null
                ? await client.GetAsync(url)
                : await client.SendAsync(new HttpRequestMessage(verb ?? HttpMethod.Post, url) { Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json") });
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        public void Dispose()
        {
            _factory.Dispose();
            _keepAlive.Dispose();
        }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
