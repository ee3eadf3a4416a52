using System;
using System.Runtime.InteropServices;

namespace SBWinCrypt
{
	/// <summary>
	/// Native CERT_CONTEXT of the Windows crypto API. A class with sequential layout, since the
	/// callers fill an instance through Marshal.PtrToStructure(IntPtr, object).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class CERT_CONTEXT
	{
		public uint dwCertEncodingType;
		public IntPtr pbCertEncoded;
		public uint cbCertEncoded;
		public IntPtr pCertInfo;
		public IntPtr hCertStore;
	}

	/// <summary>
	/// Native CRYPT_KEY_PROV_INFO (the CERT_KEY_PROV_INFO_PROP_ID property of a certificate): key
	/// container and provider names (wide strings), provider type, flags, parameters, key spec.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class _CRYPT_KEY_PROV_INFO
	{
		public IntPtr pwszContainerName;
		public IntPtr pwszProvName;
		public uint dwProvType;
		public uint dwFlags;
		public uint cProvParam;
		public IntPtr rgProvParam;
		public uint dwKeySpec;
	}
}
