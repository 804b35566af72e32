/*
 * Top-level host program. It builds a web app whose ABP module runs on the global Castle Windsor
 * container, persists data-protection keys to a folder, authenticates with a header sign-in scheme
 * and serves controllers. The container is set before services are registered. The middleware
 * order is ABP, routing, authentication, authorization, then controllers.
 */
using System.IO;
using Abp;
using Abp.AspNetCore;
using Abp.AspNetCore.Dependency;
using Abp.Dependency;
using Castle.Facilities.Logging;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Peltafen.Compliance.SosModule.Host;
using Peltafen.Compliance.SosModule;
using Peltafen.Compliance.Stubs;

var builder = WebApplication.CreateBuilder(args);
Directory.CreateDirectory(Path.Combine(builder.Environment.ContentRootPath, "App_Data"));
builder.Host.UseCastleWindsor(IocManager.Instance.IocContainer);
builder.Services.AddDataProtection()
    .PersistKeysToFileSystem(new DirectoryInfo(Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["DataProtectionKeys"])));
builder.Services.AddAuthentication(HeaderSignInHandler.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, HeaderSignInHandler>(HeaderSignInHandler.SchemeName, null);
builder.Services.AddControllers();
builder.Logging.ClearProviders();
// This logger factory is built on its own from the "Logging" section with a console provider. It
// is handed to Castle's logging facility through CastleLoggerFactory.
var loggerFactory = LoggerFactory.Create(b => b.AddConfiguration(builder.Configuration.GetSection("Logging")).AddConsole());
builder.Services.AddAbpWithoutCreatingServiceProvider<ComplianceSosApplicationModule>(options =>
    options.IocManager.IocContainer.AddFacility<LoggingFacility>(f => f.LogUsing(new CastleLoggerFactory(loggerFactory))));

var app = builder.Build();
app.UseAbp();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

public partial class Program
{
}
