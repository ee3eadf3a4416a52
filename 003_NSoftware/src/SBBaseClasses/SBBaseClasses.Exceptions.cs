using System;

namespace SBBaseClasses
{
	public static partial class __Global
	{
		public static string UnifyFormatString(string Format)
		{
			return SBUtils.__Global.UnifyFormatString(Format);
		}
	}

	/// <summary>The unit's functions under the name the files call them by.</summary>
	public static class Unit
	{
		public static bool DefaultExceptionHandler(Exception Exception, string InternalObjectID)
		{
			return __Global.DefaultExceptionHandler(Exception, InternalObjectID);
		}
	}

	/// <summary>Decides what happens to an exception the library catches: true rethrows it, false swallows it.</summary>
	public abstract class TElCustomExceptionHandler : TSBDisposableBase
	{
		public abstract bool HandleException(Exception E);
	}

	/// <summary>The default: only a non-catchable error (such as a licence error) is rethrown; the rest are swallowed.</summary>
	public class TElStandardExceptionHandler : TElCustomExceptionHandler
	{
		public override bool HandleException(Exception E)
		{
			return E is EElNonCatchableError;
		}
	}

	public class EZalreNoError : ESecureBlackboxError
	{
		public EZalreNoError(string AMessage) : base(AMessage)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EZalreNoError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EZalreNoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EZalreNoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EZalreNoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EZalreNoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EZalreNoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EZalreNoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>DOM node kinds (W3C DOM numbering).</summary>
	public enum EBaseNodeType
	{
		ntElement = 1,
		ntAttribute = 2,
		ntText = 3,
		ntCDATA = 4,
		ntEntityReference = 5,
		ntEntity = 6,
		ntProcessingInstruction = 7,
		ntComment = 8,
		ntDocument = 9,
		ntDocumentType = 10,
		ntDocumentFragment = 11,
		ntNotation = 12
	}

	/// <summary>A component that is a transport: Open, DataAvailable, Close and GetActive come from the concrete transport.</summary>
	public class TElTransportControlBase : TSBControlBase, IElTransport
	{
		public virtual void Open()
		{
		}

		public virtual void DataAvailable()
		{
		}

		public virtual void Close(bool Silent)
		{
		}

		public virtual bool GetActive()
		{
			return false;
		}
	}
}

namespace SBSecureBlackbox
{
	public class EElSecureBlackboxError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSecureBlackboxError(string AMessage) : base(AMessage)
		{
		}
	}
}
