// Stand-in for the platform's sign-in, which is not rebuilt here: a request names its user and tenant in
// the headers X-User-Id and X-Tenant-Id, and they become the claims that ABP's session reads.
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Abp.Runtime.Security;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Peltafen.Compliance.Stubs
{
    public class HeaderSignInHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public const string SchemeName = "HeaderSignIn";

        public HeaderSignInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var userId = Request.Headers["X-User-Id"].ToString();
            if (!long.TryParse(userId, out _))
            {
                return Task.FromResult(AuthenticateResult.NoResult());
            }
            var identity = new ClaimsIdentity(SchemeName);
            identity.AddClaim(new Claim(AbpClaimTypes.UserId, userId));
            var tenantId = Request.Headers["X-Tenant-Id"].ToString();
            if (int.TryParse(tenantId, out _))
            {
                identity.AddClaim(new Claim(AbpClaimTypes.TenantId, tenantId));
            }
            var ticket = new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName);
            return Task.FromResult(AuthenticateResult.Success(ticket));
        }
    }
}
