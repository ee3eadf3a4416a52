/*
 * Declares the exception type raised for PDF signature failures and a record of a signature marked
 * for removal. Every constructor of the exception passes its arguments unchanged to the matching
 * EElPDFError constructor. These cover plain messages, error codes, supplementary codes, inner
 * exceptions, and format strings with up to four integer or string parameters. The removal record
 * keeps either a signature or a signature info object, chosen by which constructor is used,
 * together with a short removal option, and frees what it holds when destroyed.
 */
using System;

using SBUtils;
using SBPDFCore;

#pragma warning disable 219

namespace SBPDF
{
	public class EElPDFSignatureError : EElPDFError
	{
		public EElPDFSignatureError(string AMessage) 
			: base(AMessage)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessage) 
			: base(AErrorCode, AMessage)
		{
		}

		public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessage) 
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessage, Exception InnerException) 
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) 
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPDFSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Each constructor fills exactly one of FSignature and FSignatureInfo and leaves the other
	/// null, so readers must check both properties.
	/// </summary>
	internal class TElPDFRemovedSignatureInfo : SBBaseClasses.TSBDisposableBase
	{
		private TElPDFSignature FSignature;
		private TElPDFSignatureInfo FSignatureInfo;
		/// <summary>
		/// Removal option taken from the constructor and never changed afterwards; this class only
		/// stores it and hands it back.
		/// </summary>
		private short FRemoveOption;

		public TElPDFRemovedSignatureInfo(TElPDFSignature ASignature, short ARemoveOption) 
			: base()
		{
			FSignature = ASignature;
			FRemoveOption = ARemoveOption;
		}

		public TElPDFRemovedSignatureInfo(TElPDFSignatureInfo ASignatureInfo, short ARemoveOption) 
			: base()
		{
			FSignatureInfo = ASignatureInfo;
			FRemoveOption = ARemoveOption;
		}

		/// <summary>
		/// Frees both held objects, so the record owns whatever signature or signature info it was
		/// given. Callers must not free that object themselves or use it after this record is
		/// destroyed.
		/// </summary>
		public override void Destroy()
		{
			{
				object Obj = FSignature;
				SBUtils.Unit.FreeAndNil(ref Obj);
				FSignature = (TElPDFSignature)(Obj);
			}

			{
				object Obj = FSignatureInfo;
				SBUtils.Unit.FreeAndNil(ref Obj);
				FSignatureInfo = (TElPDFSignatureInfo)(Obj);
			}

			base.Destroy();
		}

		/// <summary>
		/// Null when the record was built from a signature info.
		/// </summary>
		public TElPDFSignature Signature
		{
			get
			{
				return FSignature;
			}

		}

		/// <summary>
		/// Null when the record was built from a signature.
		/// </summary>
		public TElPDFSignatureInfo SignatureInfo
		{
			get
			{
				return FSignatureInfo;
			}

		}

		public short RemoveOption
		{
			get
			{
				return FRemoveOption;
			}

		}
	}
}
