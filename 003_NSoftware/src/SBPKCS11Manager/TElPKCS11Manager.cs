using System;
using System.Collections.Generic;

using SBBaseClasses;
using SBPKCS11Base;

namespace SBPKCS11Manager
{
	/// <summary>
	/// Token management over one PKCS#11 module: loads the module, opens one session on a slot,
	/// logs in, and lists the session's objects as TElPKCS11Manager*Object instances whose
	/// attributes are read through this manager.
	/// </summary>
	public class TElPKCS11Manager : TSBDisposableBase
	{
		protected internal TElPKCS11Module FModule;
		protected internal TElPKCS11SessionInfo FSession;
		protected internal TElPKCS11ConsumerManager FConsumer;
		protected internal List<TElPKCS11ManagerObject> FObjects;
		/* event OnNotification: a token notification on the session; AbortOperation cancels it */
		protected internal TElPKCSNotifyEvent FOnNotification;

		public TElPKCS11Manager() : base()
		{
			FConsumer = new TElPKCS11ConsumerManager();
			FConsumer.FOwner = this;
			FObjects = new List<TElPKCS11ManagerObject>();
		}

		public override void Destroy()
		{
			Close();
			base.Destroy();
		}

		protected internal void CheckOpened()
		{
			if (FModule == null)
				throw new EPKCS11ManagerError(__Global.SPKCS11ProviderNotOpened);
		}

		protected internal void CheckSession()
		{
			CheckOpened();
			if (FSession == null)
				throw new EPKCS11ManagerError(__Global.SPKCS11ProviderNotOpened);
		}

		/// <summary>Loads the PKCS#11 module (the driver library at DLLName).</summary>
		public void Open(string DLLName)
		{
			Close();
			FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(DLLName);
		}

		/// <summary>Closes the session (if any) and unloads the module.</summary>
		public void Close()
		{
			CloseSession();
			if (FModule != null)
			{
				TElPKCS11Module Module = FModule;
				FModule = null;
				SBPKCS11Base.__Global.ModuleList.UnloadModule(Module);
			}
		}

		public void OpenSession(int SlotIndex, bool ReadOnly)
		{
			CheckOpened();
			CloseSession();
			FSession = FModule.OpenSession(SlotIndex, ReadOnly, FConsumer);
		}

		/// <summary>Drops the object list and closes the manager's session.</summary>
		public void CloseSession()
		{
			ClearObjects();
			if (FSession != null)
			{
				TElPKCS11SessionInfo Session = FSession;
				FSession = null;
				if (FModule != null)
					FModule.CloseSession(Session);
			}
		}

		public void Login(int UserType, string PIN)
		{
			CheckSession();
			FSession.Login(UserType, PIN);
		}

		public void Logout()
		{
			CheckSession();
			FSession.Logout();
		}

		/// <summary>Frees the listed object instances; the token keeps the objects.</summary>
		public void ClearObjects()
		{
			for (int i = 0; i < FObjects.Count; i++)
				FObjects[i].Dispose();
			FObjects.Clear();
		}

		/// <summary>
		/// Lists the objects the session sees: data objects, public, private and secret keys get
		/// their own classes, any other object (certificates, domain parameters ...) the common one.
		/// </summary>
		public void RefreshObjects()
		{
			CheckSession();
			ClearObjects();
			SBLists.ArrayList Found = new SBLists.ArrayList();
			try
			{
				FSession.RefreshObjectList(Found);
				for (int i = 0; i < Found.Count; i++)
				{
					TElPKCS11Object TokenObj = Found[i] as TElPKCS11Object;
					TElPKCS11ManagerObject Obj;
					if (TokenObj is TElPKCS11DataObject)
						Obj = new TElPKCS11ManagerDataObject(this);
					else if (TokenObj is TElPKCS11PublicKeyObject)
						Obj = new TElPKCS11ManagerPublicKeyObject(this);
					else if (TokenObj is TElPKCS11PrivateKeyObject)
						Obj = new TElPKCS11ManagerPrivateKeyObject(this);
					else if (TokenObj is TElPKCS11SecretKeyObject)
						Obj = new TElPKCS11ManagerSecretKeyObject(this);
					else
						Obj = new TElPKCS11ManagerObject(this);
					Obj.FHandle = TokenObj.Handle;
					FObjects.Add(Obj);
					Obj.LoadProperties();
				}
			}
			finally
			{
				for (int i = 0; i < Found.Count; i++)
					(Found[i] as TElPKCS11Object).Free();
				Found.Clear();
			}
		}

		/// <summary>The raw value of one attribute of an object (errors as EElPKCS11Error with the CKR code).</summary>
		protected internal byte[] GetObjectAttribute(uint hSession, uint hObject, uint AttributeType)
		{
			CheckOpened();
			return TElPKCS11Utils.GetObjectAttribute(FModule, hSession, hObject, AttributeType);
		}

		/// <summary>
		/// Answers a token notification of the session: CKR_OK, or CKR_CANCEL when the handler
		/// asks to abort the operation.
		/// </summary>
		protected internal uint HandleNotification(uint hSession, uint aEvent)
		{
			bool Abort = false;
			if (FOnNotification != null)
				FOnNotification(this, FSession, aEvent, ref Abort);
			return Abort ? SBPKCS11Common.__Global.CKR_CANCEL : SBPKCS11Common.__Global.CKR_OK;
		}

		public int ObjectCount
		{
			get { return FObjects.Count; }
		}

		public TElPKCS11ManagerObject get_Objects(int Index)
		{
			if (Index < 0 || Index >= FObjects.Count)
				throw new EPKCS11ManagerError(__Global.SIndexOutOfBounds);
			return FObjects[Index];
		}

		public TElPKCS11Module Module
		{
			get { return FModule; }
		}

		public TElPKCS11SessionInfo Session
		{
			get { return FSession; }
		}

		public event TElPKCSNotifyEvent OnNotification
		{
			add { FOnNotification += value; }
			remove { FOnNotification -= value; }
		}
	}

	public partial class TElPKCS11ManagerObject
	{
		/// <summary>
		/// Reads a CK_DATE attribute (eight ASCII digits, YYYYMMDD). Like the other readers, a
		/// missing attribute (CKR_ATTRIBUTE_TYPE_INVALID) returns false; an empty or malformed
		/// value leaves the zero date and returns false too.
		/// </summary>
		protected internal bool ReadDateAttribute(uint AttributeType, out DateTime Value)
		{
			Value = SBUtils.__Global.DateTimeFromOADate(0);
			byte[] Data;
			if (!ReadBinaryAttribute(AttributeType, out Data))
				return false;
			if (Data == null || Data.Length != 8)
				return false;
			int Year = 0, Month = 0, Day = 0;
			for (int i = 0; i < 8; i++)
			{
				if (Data[i] < (byte)'0' || Data[i] > (byte)'9')
					return false;
				int Digit = Data[i] - '0';
				if (i < 4)
					Year = Year * 10 + Digit;
				else if (i < 6)
					Month = Month * 10 + Digit;
				else
					Day = Day * 10 + Digit;
			}
			if (Year < 1 || Month < 1 || Month > 12 || Day < 1 || Day > DateTime.DaysInMonth(Year, Month))
				return false;
			Value = new DateTime(Year, Month, Day);
			return true;
		}
	}
}
