// The one SBXMLUtils global that needs SBX509/SBDC, split out of
// SBXMLUtils/SBXMLStrUtils.pas.cs so the rest of SBXMLUtils builds before those types do.
using System;

namespace SBXMLUtils
{
	public partial class __Global
	{
		// Extracts the signing certificate from the operation response message of an async state
		public static SBX509.TElX509Certificate ExtractSigningCertificateFromAsyncState(SBDC.TElDCAsyncState State)
		{
			byte[] Data = null;
			SBDC.TElDCBaseMessage Msg;
			int Ret;
			SBX509.TElX509Certificate Result = null;
			if (State == null)
				return Result;
			Msg = State.FindMessageByType(SBDC.TElDCOperationResponseMessage.MetaClass.Instance);
			if (Msg == null)
				return Result;
			try
			{
				// This returns null when the response has no signing certificate value. A value
				// that fails to load frees the partly built certificate and then throws.
				Data = (Msg as SBDC.TElDCOperationResponseMessage).KeysRDN.GetFirstValueByOID((byte[])SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE);
				if ((Data == null ? 0 : Data.Length) != 0)
				{
					Result = new SBX509.TElX509Certificate(null);
					try
					{
						Ret = Result.LoadFromBufferAuto(Data, 0, (Data == null ? 0 : Data.Length), @"");
						if (Ret != 0)
							throw new SBXMLDefs.EElXMLSecurityError(725790, Ret, @"Failed to load certificate from async state: {0}", Ret);
					}
					catch (System.Exception)
					{
						System.Object TempObject2 = Result;
						SBUtils.__Global.FreeAndNil(ref TempObject2);
						Result = (SBX509.TElX509Certificate)TempObject2;
						throw;
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
			return Result;
		}
	}
}
