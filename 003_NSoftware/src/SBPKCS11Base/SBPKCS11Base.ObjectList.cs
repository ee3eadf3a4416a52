using System;

using SBLists;
using SBPKCS11Common;
using static SBPKCS11Common.__Global;

namespace SBPKCS11Base
{
	internal partial class TElPKCS11Utils
	{
		/// <summary>
		/// Decodes a CK_ULONG attribute value as the module wrote it: in the machine's byte order,
		/// as wide as the platform's long int (4 or 8 bytes). The low 32 bits are returned, the
		/// width the units keep their handles, classes and types in.
		/// </summary>
		internal static uint ULongFromAttributeValue(byte[] Value)
		{
			if (Value == null || Value.Length == 0)
				throw new EElPKCS11Error("Invalid attribute value length");
			int Count = Math.Min(Value.Length, 4);
			uint Result = 0;
			for (int i = 0; i < Count; i++)
			{
				int Idx = BitConverter.IsLittleEndian ? i : Value.Length - 1 - i;
				Result |= (uint)Value[Idx] << (8 * i);
			}
			return Result;
		}

		/// <summary>
		/// Reads a CK_ULONG attribute; like the other getters, a failure goes to the default
		/// exception handler, and Def is returned where it does not rethrow.
		/// </summary>
		public static uint GetULongAttribute(TElPKCS11Module Module, uint hSession, uint hObject, uint Attribute, uint Def)
		{
			byte[] val = null;
			try
			{
				val = GetObjectAttribute(Module, hSession, hObject, Attribute);
				return ULongFromAttributeValue(val);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				return Def;
			}
			finally { SBUtils.__Global.ReleaseArray(ref val); }
		}
	}

	public partial class TElPKCS11SessionInfo
	{
		/// <summary>
		/// Creates the object instance for a token object of this session, of the class its
		/// CKA_CLASS (and, for certificates, CKA_CERTIFICATE_TYPE) names, and adds it to List.
		/// Returns its index, or -1 when the object's class can't be read (e.g. a handle the
		/// token does not know), in which case nothing is added.
		/// </summary>
		protected internal int AddObjectToList(uint Handle, ArrayList List)
		{
			uint Class = TElPKCS11Utils.GetULongAttribute(FModule, FHandle, Handle, CKA_CLASS, uint.MaxValue);
			if (Class == uint.MaxValue)
				return -1;
			TElPKCS11Object.MetaClass ObjClass;
			switch (Class)
			{
				case CKO_DATA:
					ObjClass = TElPKCS11DataObject.MetaClass.Instance;
					break;
				case CKO_CERTIFICATE:
					switch (TElPKCS11Utils.GetULongAttribute(FModule, FHandle, Handle, CKA_CERTIFICATE_TYPE, uint.MaxValue))
					{
						case CKC_X_509:
							ObjClass = TElPKCS11X509CertificateObject.MetaClass.Instance;
							break;
						case CKC_WTLS:
							ObjClass = TElPKCS11WTLSCertificateObject.MetaClass.Instance;
							break;
						case CKC_X_509_ATTR_CERT:
							ObjClass = TElPKCS11X509AttributeCertificateObject.MetaClass.Instance;
							break;
						default:
							ObjClass = TElPKCS11CertificateObject.MetaClass.Instance;
							break;
					}
					break;
				case CKO_PUBLIC_KEY:
					ObjClass = TElPKCS11PublicKeyObject.MetaClass.Instance;
					break;
				case CKO_PRIVATE_KEY:
					ObjClass = TElPKCS11PrivateKeyObject.MetaClass.Instance;
					break;
				case CKO_SECRET_KEY:
					ObjClass = TElPKCS11SecretKeyObject.MetaClass.Instance;
					break;
				case CKO_DOMAIN_PARAMETERS:
					ObjClass = TElPKCS11DomainParametersObject.MetaClass.Instance;
					break;
				default:
					ObjClass = TElPKCS11Object.MetaClass.Instance;
					break;
			}
			TElPKCS11Object Obj = ObjClass.@new(FModule, this, FSlot, Handle,
				FTokenAccessMode == TSBPKCS11TokenAccessMode.tamCached, FCryptoProvider) as TElPKCS11Object;
			return List.Add(Obj);
		}

		/// <summary>
		/// Brings the object list in line with the token without dropping the instances that are
		/// still there: objects gone from the token are freed and unlisted, new ones are added.
		/// </summary>
		public void UpdateObjectList()
		{
			ArrayList Current = new ArrayList();
			try
			{
				RefreshObjectList(Current);
				FSharedResource.WaitToWrite();
				try
				{
					for (int i = FObjectList.Count - 1; i >= 0; i--)
					{
						TElPKCS11Object Old = FObjectList[i] as TElPKCS11Object;
						bool Found = false;
						for (int j = 0; j < Current.Count; j++)
						{
							if ((Current[j] as TElPKCS11Object).FHandle == Old.FHandle)
							{
								Found = true;
								break;
							}
						}
						if (!Found)
						{
							Old.Free();
							FObjectList.RemoveAt(i);
						}
					}
					for (int j = 0; j < Current.Count; j++)
					{
						TElPKCS11Object New = Current[j] as TElPKCS11Object;
						if (GetObjectByHandle(New.FHandle) == null)
							FObjectList.Add(New);
						else
							New.Free();
					}
				}
				finally
				{
					FSharedResource.Done();
				}
			}
			finally
			{
				Current.Clear();
			}
		}
	}

	/// <summary>fxg: the disposal flag the constructors clear, as the other units keep it per class.</summary>
	public partial class TElPKCS11Module
	{
		private bool fxg;
	}

	public partial class TElPKCS11SlotInfo
	{
		private bool fxg;
	}

	public partial class TElPKCS11ModuleList
	{
		private bool fxg;
	}
}
