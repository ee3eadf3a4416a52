/*
 * Builds a license record from a JWT. The token's LICENSE_INFORMATION claim is a JSON string whose
 * Feature, ExpiresOn and Status fields fill the matching properties. The parameterless constructor
 * leaves both dates at construction time.
 */
using System;
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.IdentityModel.Tokens;
using IRP.Common.Enumerator;

namespace Secure.Auth.Suite.Mac.Models
{
    public class LicenseModel
    {
        private static readonly string LICENSE_INFORMATION = "LICENSE_INFORMATION";

        public string Token { get; set; }
        public EntityCapabilities Feature { get; set; }
        public DateTime ExpiresOn { get; set; } = DateTime.Now;
        public LicenseStatus Status { get; set; }
        public DateTime LastUpdateTime { get; set; } = DateTime.Now;

        public LicenseModel() { }

        public LicenseModel(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            // ReadJwtToken only decodes the token into claims, and a malformed token throws here.
            var jwtToken = handler.ReadJwtToken(token);
            var claims = jwtToken.Claims;
            var claimsIdentity = new ClaimsIdentity(claims);
            var licenseInformation = claimsIdentity.FindFirst(LICENSE_INFORMATION)?.Value;

            if (String.IsNullOrEmpty(licenseInformation))
            {
                // A missing or empty claim is rejected before any JSON is parsed.
                throw new SecurityTokenException("Invalid license token in request");
            }

            var licenseContent = JsonConvert.DeserializeObject<JObject>(licenseInformation);
            
            Token = token;
            // Enum.Parse throws on a name that is not in the enum. A missing JSON key yields null,
            // and its ToString call throws.
            Feature = (EntityCapabilities)Enum.Parse(typeof(EntityCapabilities), licenseContent["Feature"].ToString());
            ExpiresOn = Convert.ToDateTime(licenseContent["ExpiresOn"]);
            Status = (LicenseStatus)Enum.Parse(typeof(LicenseStatus), licenseContent["Status"].ToString());
        }
    }
}
