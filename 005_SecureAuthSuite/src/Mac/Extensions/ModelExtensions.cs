/*
 * Converts IRP.Common node data into the app's database models, maps node statuses and
 * capabilities to stored enums, and checks JWT expiry from the "exp" claim. It also disposes a
 * context only when asked.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Text;
using IRP.Common;
using IRP.Common.Enumerator;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Data;
using Attribute = Secure.Auth.Suite.Common.Models.Data.Attribute;

namespace Secure.Auth.Suite.Mac.Extensions {
	public static class ModelExtensions {
		/// <summary>
		/// Creates the list on first use, so a node whose Attributes is null still accepts
		/// attributes.
		/// </summary>
		internal static void AddAttribute(this Node node, string name, string value)
		{
			node.Attributes ??= new List<IRP.Common.Attribute>();
			var attribute = new IRP.Common.Attribute { 
				Name = name,
				Value = value
			};
			node.Attributes.Add(attribute);
		}

		internal static void AddAttribute(this List<Attribute> attributes, string name, string value, int deviceId)
		{
			attributes.Add(new Attribute { Name = name, Value = value, DeviceId = deviceId, CreatedTime = DateTime.UtcNow, ModifiedTime = DateTime.UtcNow });
		}

		/// <summary>
		/// Returns the value of the first attribute whose Name equals name exactly
		/// (case-sensitive), or null when none matches.
		/// </summary>
		internal static string GetAttribute(this List<Attribute> attributes, string name)
		{
			foreach (var attribute in attributes)
			{
				if (attribute.Name.Equals(name))
				{
					return attribute.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// The new row gets both timestamps set to the current UTC time, like a fresh insert.
		/// </summary>
		internal static Attribute ToDbModel(this IRP.Common.Attribute attr, int deviceId)
		{
			return new Attribute
			{
				Name = attr.Name,
				Value = attr.Value,
				DeviceId = deviceId,
				CreatedTime = DateTime.UtcNow,
				ModifiedTime = DateTime.UtcNow
			};
		}

		/// <summary>
		/// PROVISIONED maps to APPROVED unless the default is already ACTIVE; in that case the default
		/// is kept. Any status not listed also falls back to the default.
		/// </summary>
		internal static DeviceStatus ToDbModel(this NodeStatus status, DeviceStatus defaultStatus)
		{
			switch (status)
			{
				case NodeStatus.INACTIVE:
					return DeviceStatus.PENDING;
				case NodeStatus.ALLOWED:
					return DeviceStatus.APPROVED;
				case NodeStatus.PROVISIONED when defaultStatus != DeviceStatus.ACTIVE:
					return DeviceStatus.APPROVED;
				case NodeStatus.BLOCKED:
					return DeviceStatus.BLOCKED;
				case NodeStatus.DEACTIVATED:
					return DeviceStatus.REJECTED;
				default:
					return defaultStatus;
			}
		}

		/// <summary>
		/// Any capability not listed maps to Product.UNKNOWN.
		/// </summary>
		internal static Product ToDbModel(this EntityCapabilities eCap)
		{
			switch (eCap)
			{
				case EntityCapabilities.HARDWARETOKEN:
					return Product.SMARTCARD_LOGON;
				case EntityCapabilities.SECUREAUTHENTICATION:
					return Product.PASSWORDLESS_WORKSTATION_LOGON;
				case EntityCapabilities.DEVICE:
					return Product.STRONG_DEVICE_AUTHENTICATION;
				default:
					return Product.UNKNOWN;
			}
		}

		/// <summary>
		/// Decodes the bytes as ASCII and applies the string check below.
		/// </summary>
		internal static bool IsJwtValid(this byte[] token)
		{
			return Encoding.ASCII.GetString(token).IsJwtValid();
		}

		/// <summary>
		/// Valid only when the expiry is strictly later than now. A token that fails to parse gives
		/// default(DateTime), which is never later than now.
		/// </summary>
		internal static bool IsJwtValid(this string tokenStr)
		{
			var expiryTime = tokenStr.GetExpiryTime();
			return expiryTime > DateTime.UtcNow;
		}

		internal static DateTime GetExpiryTime(this string token)
		{
			try
			{
				var jwtSecurityToken = new JwtSecurityToken(token);
				// A missing "exp" claim makes FirstOrDefault return null, and the resulting
				// exception is caught below. An unparsable value leaves TryParse at 0, which gives
				// 1970-01-01.
				var expiryInUnixTime = jwtSecurityToken.Claims.FirstOrDefault(claim => claim.Type.Equals("exp")).Value;
				long.TryParse(expiryInUnixTime, out var expirationTimeUnix);
				var epochTime = DateTimeOffset.FromUnixTimeSeconds(expirationTimeUnix).UtcDateTime;
				return epochTime;
			}
			catch
			{
				return default;
			}
		}

		/// <summary>
		/// Callers pass false when the context belongs to someone else, so it stays open.
		/// </summary>
		internal static void DisposeInternal(this AppDbContext dbCtx, bool dispose)
		{
			if (dispose)
				dbCtx.Dispose();
		}
	}
}
