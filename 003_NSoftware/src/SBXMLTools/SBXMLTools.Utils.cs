using System;
using System.IO;
using nsoftware.SecureBlackbox;

namespace SBXMLTools
{
	/// <summary>The error the XML components raise (the glue's core exception: a code and a message).</summary>
	public class SBComponentException : sbx200n
	{
		public SBComponentException(int code, string message) : base(code, message)
		{
		}

		public SBComponentException(Exception inner, int code, string message) : base(inner, code, message)
		{
		}
	}

	/// <summary>Helpers of the XML components, on the glue's helpers (sbx200jo).</summary>
	public static class CommonUtils
	{
		public static bool IsEmpty(string value)
		{
			return sbx200jo.y(value);
		}

		/// <summary>Disposes the object (when disposable) and clears the reference.</summary>
		public static void FreeAndNil(ref Object obj)
		{
			sbx200jo.a(ref obj);
		}

		/// <summary>A one-element cell an event handler may write its answer into.</summary>
		public static bool[] CreateBoolRef(bool value)
		{
			return sbx200jo.b(value);
		}

		public static bool GetBoolRef(bool[] cell)
		{
			return sbx200jo.a(cell);
		}

		public static byte[] CloneArray(byte[] value)
		{
			return sbx200jo.a(value);
		}

		public static byte[] EmptyArray()
		{
			return sbx200jo.h();
		}

		public static void RaiseError(int code, string message)
		{
			throw new SBComponentException(code, message);
		}

		/// <summary>Raised by Assign when the source list is of another class.</summary>
		public static void RaiseInvalidType()
		{
			sbx200jo.c();
		}
	}

	/// <summary>Stream and error helpers of the XML components (on sbx200ki).</summary>
	public static class ComponentUtils
	{
		public static Stream OpenBytesStream(byte[] data)
		{
			return sbx200ki.b(data);
		}

		/// <summary>The stream's whole content, from its start.</summary>
		public static byte[] ReadStreamBytes(Stream stream)
		{
			stream.Position = 0;
			byte[] result = new byte[stream.Length];
			int done = 0;
			while (done < result.Length)
			{
				int n = stream.Read(result, done, result.Length - done);
				if (n <= 0)
					break;
				done += n;
			}
			return result;
		}

		/// <summary>Raises the failure as the components' error with the context text before its message; an error of
		/// the components themselves keeps its code.</summary>
		public static void RaiseWrapped(Exception inner, string message)
		{
			int code = -1;
			if (inner is sbx200n)
				code = ((sbx200n)inner).a();
			else if (inner is SBBaseClasses.ESecureBlackboxError)
				code = ((SBBaseClasses.ESecureBlackboxError)inner).ErrorCode;
			throw new SBComponentException(inner, code, inner == null ? message : message + ": " + inner.Message);
		}
	}

	public static class ByteUtils
	{
		/// <summary>A copy of the bytes (null gives an empty array).</summary>
		public static byte[] Clone(byte[] value)
		{
			return sbx200jt.a(value);
		}
	}

	/// <summary>Certificates into the components' certificate lists (on sbx200kk).</summary>
	public static class CertificateUtils
	{
		public static void AddCertificates(SBX509.TElX509Certificate certificate, sbx200u list, bool clear, bool copyKey)
		{
			sbx200kk.a(certificate, list, clear, copyKey);
		}

		public static void AddCertificates(SBCustomCertStorage.TElCustomCertStorage storage, sbx200u list, bool clear, bool copyKey)
		{
			sbx200kk.a(storage, list, clear, copyKey);
		}
	}

	/// <summary>The components' names of the library's algorithm codes.</summary>
	public static class AlgorithmUtils
	{
		/// <summary>Name of a symmetric algorithm code (SBConstants SB_ALGORITHM_CNT_*), e.g. 28679 = "AES256".</summary>
		public static string GetEncryptionMethodName(int algorithm)
		{
			return SecureBlackbox.sbx200kj.e(algorithm);
		}
	}

	public static class XMLUtils
	{
		/// <summary>Name of an XML key-wrap method code (SBXMLSec xwm*).</summary>
		public static string GetKeyWrapMethodName(short method)
		{
			switch (method)
			{
				case SBXMLSec.__Global.xwm3DES: return "3DES";
				case SBXMLSec.__Global.xwmAES128: return "AES128";
				case SBXMLSec.__Global.xwmAES192: return "AES192";
				case SBXMLSec.__Global.xwmAES256: return "AES256";
				case SBXMLSec.__Global.xwmCamellia128: return "Camellia128";
				case SBXMLSec.__Global.xwmCamellia192: return "Camellia192";
				case SBXMLSec.__Global.xwmCamellia256: return "Camellia256";
				case SBXMLSec.__Global.xwmSEED: return "SEED";
				default: return "";
			}
		}

		/// <summary>The nodes the XPath expression selects, with the given namespace prefixes.</summary>
		public static SBXMLCore.TElXMLNodeSet SelectNodes(SBXMLCore.TElXMLDOMDocument document, string xpath, XMLNamespaces namespaces)
		{
			SBXMLCore.TElXMLNamespaceMap map = new SBXMLCore.TElXMLNamespaceMap();
			try
			{
				if (namespaces != null)
				{
					for (int i = 0; i < namespaces.Count; i++)
					{
						SecureBlackbox.sbx200i8 ns = namespaces.GetNamespace(i);
						map.AddNamespace(ns.Prefix, ns.URI);
					}
				}
				return document.SelectNodes(xpath, map);
			}
			finally
			{
				Object obj = map;
				CommonUtils.FreeAndNil(ref obj);
			}
		}
	}

	/// <summary>The components' licence check: the library's licence (no valid key set: EElLicenseError).</summary>
	public class LicenseManager
	{
		static readonly LicenseManager instance = new LicenseManager();

		public static LicenseManager GetInstance()
		{
			return instance;
		}

		public void CheckLicense()
		{
			SBUtils.__Global.CheckLicenseKey();
		}
	}
}
