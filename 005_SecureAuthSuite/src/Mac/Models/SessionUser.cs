/*
 * Models the session's user as the account flagged default, plus SessionDevice wrappers for that
 * account's devices, read from the app database. Build loads both. AddOrUpdateDevice, the
 * GetDevice lookups and UpdateProfile then keep the in-memory list current.
 */
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Secure.Auth.Suite.Mac.Models
{
	public class SessionUser
	{
		#region Properties

		internal int Id => Account.Id;
		internal string UserId => Account.UserId;
		internal string Email => Account.Email;
		internal string Name => Account.Name;

		#endregion

		#region Class Members

		internal Account Account;
		internal List<SessionDevice> Devices;

		#endregion

		#region Constructors

		private SessionUser()
		{
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Returns null when no account is flagged default, and leaves Devices null when the
		/// account has no devices. When no context is passed, one is created here; isInternal
		/// records this and is passed to DisposeInternal on both return paths.
		/// </summary>
		internal static SessionUser Build(AppDbContext dbCtx = null)
		{
			bool isInternal = false;

			if (dbCtx == null)
			{
				isInternal = true;
				dbCtx = new AppDbContext(true);
			}

			var account = dbCtx.Accounts.Where(x => x.IsDefault).FirstOrDefault();
			if (account == null)
			{
				dbCtx.DisposeInternal(isInternal);
				return null;
			}

			var sessionUser = new SessionUser { Account = account };

			var devices = dbCtx.Devices.Where(x => x.UserId == sessionUser.Account.Id).ToList();
			if (devices.IsNotNullNorEmpty())
			{
				sessionUser.Devices = new List<SessionDevice>();
				foreach (var device in devices)
				{
					sessionUser.Devices.Add(SessionDevice.Build(dbCtx, device));
				}
			}

			dbCtx.DisposeInternal(isInternal);
			return sessionUser;
		}

		/// <summary>
		/// Matches on Device.Id. A match only swaps the Device reference on the existing entry,
		/// with no database access. Otherwise a new SessionDevice is built through a context
		/// (created here when none is given) and appended, creating the list if needed.
		/// </summary>
		internal void AddOrUpdateDevice(Device device, AppDbContext dbCtx = null)
		{
			var existingSessionDeviceIndex = -1;
			for (int i = 0; i < (Devices?.Count ?? 0); i++)
			{
				if(Devices[i].Device.Id == device.Id)
				{
					existingSessionDeviceIndex = i;
					break;
				}
			}
			if (existingSessionDeviceIndex != -1)
			{
				Devices[existingSessionDeviceIndex].Device = device;
				return;
			}

			bool isInternal = false;

			if (dbCtx == null)
			{
				isInternal = true;
				dbCtx = new AppDbContext(true);
			}

			Devices ??= new List<SessionDevice>();
			Devices.Add(SessionDevice.Build(dbCtx, device));
			
			dbCtx.DisposeInternal(isInternal);
		}

		/// <summary>
		/// Both GetDevice lookups return the first match, or null when nothing matches or Devices
		/// is null.
		/// </summary>
		internal SessionDevice GetDevice(Product product)
		{
			return Devices?.Where(x => x.Device.Product == product).FirstOrDefault();
		}

		internal SessionDevice GetDevice(int id)
		{
			return Devices?.Where(x => x.Device.Id == id).FirstOrDefault();
		}

		/// <summary>
		/// Replaces the Profile reference on each certificate whose profile has p's Id; a null
		/// Devices or Certificates list is treated as empty.
		/// </summary>
		internal void UpdateProfile(Profile p)
		{
			foreach (var device in Devices ?? new List<SessionDevice>())
			{
				foreach (var cert in device.Certificates ?? new List<SessionCertificate>())
				{
					if (cert.Profile?.Id == p.Id)
						cert.Profile = p;
				}
			}
		}

		#endregion
	}
}
