#pragma warning disable 1591

using System;
using System.Collections;
using SBStorageTypes;
using SBConstants;
using SBLDAPTypes;
#if !SB_UNITOOLS
using SBAccessControl;
using SBAlgorithmicUtils;
using SBASN1;
using SBASN1Tree;
using SBCertGraph;
using SBCertValidation;
using SBCertDialogsUI;
using SBCertificateExternal;
using SBCertStorageCustom;
using SBCertStorage;
using SBHTTPConnectionUtils;
using SBHTTPConnectionTypes;
using SBHTTPClient;
using SBHTTPRequestUtils;
using SBHTTPResponseUtils;
using SBHTTPTypes;
using SBHTTPClientTunnel;
#endif
using SBBaseClasses;
using SBCustomCertStorage;
using SBUtils;
using SBLists;
using SBU2FUtils;
using SBX509;
using SBCryptoProv;
using SBScripting;
using SBSocket;
using SBWinsock;
using SBTCPTransport;
using SBConnection;
using SBSecureBlackbox;

namespace SBU2FCommon
{
	public class TElU2FUserKeys : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.ArrayList FKeys;
		protected internal TElU2FUsers FOwner;

		protected internal TElU2FUserKey GetKey(int index)
		{
			TElU2FUserKey Result = default(TElU2FUserKey);
			if (FOwner != null)
				FOwner.FAccess.WaitToRead();
			try
			{
				Result = FKeys[index] as TElU2FUserKey;
				return Result;
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}
		}

		protected internal int GetCount()
		{
			int Result = 0;
			Result = FKeys.Count;
			return Result;
		}

		public TElU2FUserKeys(TElU2FUsers Owner) : base()
		{
			FOwner = Owner;
			FKeys = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			{
				object __temp_object = FKeys;
				SBUtils.__Global.FreeAndNil(ref __temp_object);
				FKeys = (SBLists.ArrayList)__temp_object;
			}
			FOwner = null;
			base.Destroy();
		}

		public void Clear()
		{
			if (FOwner != null)
				FOwner.FAccess.WaitToWrite();
			try
			{
				TElU2FUserKey Key = null;
				int i = 0;
				int stop = FKeys.Count - 1;
				if (i <= stop)
				{
					stop++;
					do
					{
						Key = FKeys[i] as TElU2FUserKey;
						{
							object __temp_object = Key;
							SBUtils.__Global.FreeAndNil(ref __temp_object);
							Key = (TElU2FUserKey)__temp_object;
						}
						i++;
					} while (i != stop);
				}
				FKeys.Clear();
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}
		}

		public TElU2FUserKey Add()
		{
			TElU2FUserKey Result = default(TElU2FUserKey);
			TElU2FUserKey Key = new SBU2FCommon.TElU2FUserKey();
			if (FOwner != null)
				FOwner.FAccess.WaitToWrite();
			try
			{
				FKeys.Add(Key);
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}
			Result = Key;
			return Result;
		}

		public TElU2FUserKey Add(byte[] KeyHandle, byte[] PublicKey, int Counter)
        {
			TElU2FUserKey Result;
			Result = Add(KeyHandle, PublicKey, Counter, "U2F_V2");
			return Result;
        }

		public TElU2FUserKey Add(byte[] KeyHandle, byte[] PublicKey, int Counter, string Version)
		{
			TElU2FUserKey Result = default(TElU2FUserKey);
			TElU2FUserKey Key = new SBU2FCommon.TElU2FUserKey();
			if (FOwner != null)
				FOwner.FAccess.WaitToWrite();
			try
			{
				FKeys.Add(Key);
				if ((KeyHandle == null ? 0 : KeyHandle.Length) > 0)
					Key.KeyHandle = SBUtils.__Global.CloneArray(KeyHandle);
				if ((PublicKey == null ? 0 : PublicKey.Length) > 0)
					Key.PublicKey = SBUtils.__Global.CloneArray(PublicKey);
				Key.Counter = (uint)(Counter);
				Key.Version = Version;
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}
			Result = Key;
			return Result;
		}

		public TElU2FUserKey Lookup(byte[] KeyHandle, byte[] PublicKey)
		{
			TElU2FUserKey Result = default(TElU2FUserKey);
			TElU2FUserKey Key = null;
			bool Same = false;
			if (FOwner != null)
				FOwner.FAccess.WaitToRead();
			try
			{
				int i = 0;
				int stop = FKeys.Count - 1;
				if (i <= stop)
				{
					stop++;
					do
					{
						Key = FKeys[i] as TElU2FUserKey;
						Same = true;
						if ((KeyHandle == null ? 0 : KeyHandle.Length) > 0 && SBUtils.__Global.CompareArrays(KeyHandle, Key.KeyHandle) != 0)
							Same = false;
						else if ((PublicKey == null ? 0 : PublicKey.Length) > 0 && SBUtils.__Global.CompareArrays(PublicKey, Key.PublicKey) != 0)
							Same = false;
						if (Same)
						{
							Result = Key;
							return Result;
						}
						i++;
					} while (i != stop);
				}
			}
			finally
			{
				if (FOwner != null)
					FOwner.FAccess.Done();
			}
			return Result;
		}

		[System.Runtime.CompilerServices.IndexerName("Keys")]
		public TElU2FUserKey this[int Index]
		{
			get
			{
				TElU2FUserKey Result = default(TElU2FUserKey);
				Result = GetKey(Index);
				return Result;
			}
		}

		public int Count
		{
			get
			{
				int Result = 0;
				Result = GetCount();
				return Result;
			}
		}
	}

	public class TElU2FUserKey : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FKeyHandle;
		protected internal byte[] FPublicKey;
		protected internal string FVersion;
		protected internal uint FCounter;
		protected internal short FTransports;

		public TElU2FUserKey() : base()
		{
			FKeyHandle = SBUtils.__Global.EmptyArray();
			FPublicKey = SBUtils.__Global.EmptyArray();
			FCounter = 0;
			FVersion = "U2F_V2";
			FTransports = 0;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FKeyHandle);
			SBUtils.__Global.ReleaseArray(ref FPublicKey);
			SBUtils.__Global.ReleaseString(ref FVersion);
			base.Destroy();
		}

		public byte[] KeyHandle
        {
			get { return FKeyHandle; }
			set { FKeyHandle = value; }
        }

		public byte[] PublicKey
		{
			get { return FPublicKey; }
			set { FPublicKey = value; }
		}

		public uint Counter
		{
			get { return FCounter; }
			set { FCounter = value; }
		}

		public string Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}

		public short Transports
        {
			get { return FTransports; }
			set { FTransports = value; }
        }
	}

    public class EElU2FProtocolError : EElU2FError
    {
        public EElU2FProtocolError(string AMessage)
            : base(AMessage)
        {
        }

        public EElU2FProtocolError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

        public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

        public EElU2FProtocolError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

        public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

        public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

        public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FProtocolError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	public class EElU2FError : SBBaseClasses.ESecureBlackboxError
	{
	    public EElU2FError(string AMessage)
            : base(AMessage)
        {
        }
            
        public EElU2FError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

        public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

        public EElU2FError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

        public EElU2FError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

        public EElU2FError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

        public EElU2FError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

        public EElU2FError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

        public EElU2FError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

        public EElU2FError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

        public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

        public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

        public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

        public EElU2FError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
