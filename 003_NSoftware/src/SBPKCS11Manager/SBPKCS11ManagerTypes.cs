/*
 * Defines the manager's error type and an adapter that passes PKCS#11 consumer callbacks on to a
 * TElPKCS11Manager. EPKCS11ManagerError adds nothing to its base class, and each of its
 * constructors hands its arguments unchanged to EElPKCS11Error. TElPKCS11ConsumerManager keeps its
 * owning manager in FOwner and turns rescans, slot session closing and notifications into calls on
 * that manager. Content updates are ignored and the unique ID is always empty. FOwner is the only
 * state the adapter holds.
 */
using System;

using SBPKCS11;
using SBPKCS11Base;
using SBPKCS11Types;
using SBPKCS11Utils;

namespace SBPKCS11Manager
{
	/// <summary>
	/// Every overload matches an EElPKCS11Error constructor one to one, so message formatting and
	/// error codes behave exactly as in the base class.
	/// </summary>
	public class EPKCS11ManagerError : EElPKCS11Error
	{
		public EPKCS11ManagerError(String AMessage) : base(AMessage)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	public class TElPKCS11ConsumerManager : TElPKCS11Consumer
	{
		
		/// <summary>
		/// Must be assigned before RescanContents, CloseAllSessions or HandleNotification is
		/// called, because each of them dereferences it; a null owner throws
		/// NullReferenceException.
		/// </summary>
		protected internal TElPKCS11Manager FOwner;
		
		/// <summary>
		/// Ignores the session argument and calls the owner's ClearObjects and then RefreshObjects,
		/// in that order.
		/// </summary>
		protected internal override void RescanContents(TElPKCS11SessionInfo Session)
		{
			this.FOwner.ClearObjects();
			this.FOwner.RefreshObjects();
		}
		
		/// <summary>
		/// Deliberately empty, so updates of contents leave the owner untouched.
		/// </summary>
		protected internal override void UpdateContents(TElPKCS11SessionInfo Session)
		{
		}
		
		/// <summary>
		/// Ignores the slot argument and closes the owner's session through a single CloseSession
		/// call.
		/// </summary>
		protected internal override void CloseAllSessions(TElPKCS11SlotInfo Slot)
		{
			this.FOwner.CloseSession();
		}
		
		/// <summary>
		/// Returns the owner's result unchanged, so the owner decides the status code for every
		/// event.
		/// </summary>
		protected internal override UInt32 HandleNotification(UInt32 hSession, UInt32 aEvent)
		{
			UInt32 result = this.FOwner.HandleNotification(hSession, aEvent);
			return result;
		}
		
		/// <summary>
		/// Returns the same empty array for every instance, so this consumer offers no
		/// distinguishing ID.
		/// </summary>
		protected internal override Byte[] GetUniqueID()
		{
			Byte[] result = SBUtils.__Global.EmptyArray();
			return result;
		}
	}
}
