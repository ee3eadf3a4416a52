/*
 * Builds and parses fixed-size SAML artifacts and maps SAML binding URNs to numeric binding codes.
 * TElSAMLArtifact holds a type code, an endpoint index and two 20-byte parts, and SaveToBuffer and
 * LoadFromBuffer convert between these fields and a base64 text form. Initialize fills both parts
 * for a new artifact. TElSAMLBinding is a base class: its save and load methods throw until a
 * subclass overrides them, and subclasses can call DoXMLPrepared to log prepared XML and raise
 * OnXMLPrepared.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBEncoding;
using SBHashFunction;
using SBRandom;
using SBConstants;
using SBBaseClasses;
using SBXMLCore;
using SBXMLSAMLCore;
using SBDumper;

namespace SBXMLSAMLBind
{
	public class TElSAMLArtifact : TSBDisposableBase
	{
		private ushort FTypeCode;
		private ushort FEndPointIndex;
		private byte[] FSourceID;
		private byte[] FMessageHandle;

		/// <summary>
		/// Joins the source ID and the message handle, in that order. This gives 40 bytes once both
		/// are set, and 0 bytes straight after construction.
		/// </summary>
		private byte[] GetRemainingArtifact()
		{
			byte[] Result = SBUtils.__Global.SBConcatArrays(FSourceID, FMessageHandle);
			return Result;
		}

		/// <summary>
		/// Rejects null and any length other than 20 with EElSAMLError, so a stored source ID is
		/// always empty or 20 bytes long.
		/// </summary>
		private void SetSourceID(byte[] Value)
		{
			int Len = (Value != null) ? Value.Length : 0;
			if (Len != 20)
				throw new SBXMLSAMLCore.EElSAMLError("Artifact part must be 20 bytes long");

			FSourceID = SBStrUtils.__Global.SBCopy(Value);
		}

		private void SetMessageHandle(byte[] Value)
		{
			int Len = (Value != null) ? Value.Length : 0;
			if (Len != 20)
				throw new SBXMLSAMLCore.EElSAMLError("Artifact part must be 20 bytes long");

			FMessageHandle = SBStrUtils.__Global.SBCopy(Value);
		}

		/// <summary>
		/// Type code starts at 4 and both parts start empty. Saving before Initialize or the
		/// setters therefore produces only the 4 header bytes.
		/// </summary>
		public TElSAMLArtifact()
		{
			FTypeCode = 4;
			FEndPointIndex = 0;
			FSourceID = SBUtils.__Global.EmptyArray();
			FMessageHandle = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSourceID);
			SBUtils.__Global.ReleaseArray(ref FMessageHandle);
		}

		/// <summary>
		/// Works as a two-call size query. If Size is smaller than the encoded length, only Size is
		/// updated and nothing is written, so the caller can allocate and call again. Buf's real
		/// length is never checked, so Size must not exceed it.
		/// </summary>
		public void SaveToBuffer(ref byte[] Buf, ref int Size)
		{
			byte[] Artifact;
			byte[] TypeCodeBytes = SBUtils.__Global.GetByteArrayFromWordBE(FTypeCode);
			byte[] EndPointIndexBytes = SBUtils.__Global.GetByteArrayFromWordBE(FEndPointIndex);
			byte[] Remaining = GetRemainingArtifact();
			// The layout is 2 big-endian bytes of type code, 2 of endpoint index, then the 40
			// remaining bytes, which makes 44 bytes in all.
			Artifact = SBUtils.__Global.SBConcatArrays(TypeCodeBytes, EndPointIndexBytes, Remaining);
			SBUtils.__Global.ReleaseArrays(ref TypeCodeBytes, ref EndPointIndexBytes, ref Remaining);

			string Str = SBEncoding.__Global.Base64EncodeArray(Artifact, false);
			SBUtils.__Global.ReleaseArray(ref Artifact);

			Artifact = SBUtils.__Global.BytesOfString(Str);
			SBUtils.__Global.ReleaseString(ref Str);

			// Example: 44 raw bytes encode to 60 base64 characters, so Size must be at least 60
			// for the copy to happen.
			int Len = (Artifact != null) ? Artifact.Length : 0;
			if (Size < Len)
			{
				Size = Len;
				SBUtils.__Global.ReleaseArray(ref Artifact);
			}
			else
			{
				SBUtils.__Global.SBMove(Artifact, 0, Buf, 0, Len);
				Size = Len;
			}
		}

		/// <summary>
		/// Reverses SaveToBuffer. The decoded data must be exactly 44 bytes, otherwise it throws
		/// before any field is changed.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer)
		{
			byte[] Artifact, P1, P2;
			string Str = SBUtils.__Global.StringOfBytes(Buffer);
			Artifact = SBEncoding.__Global.Base64DecodeArray(Str);
			SBUtils.__Global.ReleaseString(ref Str);

			int Len = (Artifact != null) ? Artifact.Length : 0;
			if (Len != 44)
				throw new SBXMLSAMLCore.EElSAMLError("Wrong artifact format");

			// Offsets are 0–1 type code, 2–3 endpoint index, 4–23 source ID and 24–43 message
			// handle.
			P1 = SBStrUtils.__Global.SBCopy(Artifact, 0, 2);
			P2 = SBStrUtils.__Global.SBCopy(Artifact, 2, 2);

			FTypeCode = (ushort)SBUtils.__Global.GetWordBEFromByteArray(P1, 0);
			FEndPointIndex = (ushort)SBUtils.__Global.GetWordBEFromByteArray(P2, 0);
			FSourceID = SBStrUtils.__Global.SBCopy(Artifact, 4, 20);
			FMessageHandle = SBStrUtils.__Global.SBCopy(Artifact, 24, 20);

			SBUtils.__Global.ReleaseArrays(ref Artifact, ref P1, ref P2);
		}

		/// <summary>
		/// The source ID becomes the SHA-1 digest of the UTF-8 bytes of URI, which is 20 bytes. The
		/// message handle becomes 20 random bytes. The type code and the endpoint index are left as
		/// they were.
		/// </summary>
		public void Initialize(string URI)
		{
			byte[] Buf = SBStrUtils.__Global.StrToUTF8(URI);
			FSourceID = SBHashFunction.TElHashFunction.Hash(SBConstants.Unit.SB_ALGORITHM_DGST_SHA1, Buf, 0, (Buf != null) ? Buf.Length : 0);

			SBUtils.__Global.ReleaseArray(ref Buf);

			// Buf is reused as a new 20-byte buffer for the random handle. The handle is stored as
			// that array, without going through SetMessageHandle.
			SBUtils.__Global.SetLength(ref Buf, 20);
			SBRandom.__Global.SBRndGenerate(Buf, 0, (Buf != null) ? Buf.Length : 0);
			FMessageHandle = Buf;
		}

		/// <summary>
		/// Read-only; only LoadFromBuffer changes it after construction.
		/// </summary>
		public ushort TypeCode
		{
			get { return FTypeCode; }
		}

		public ushort EndPointIndex
		{
			get { return FEndPointIndex; }
			set { FEndPointIndex = value; }
		}

		public byte[] RemainingArtifact
		{
			get { return GetRemainingArtifact(); }
		}

		/// <summary>
		/// The getter returns the stored array itself, so changes made to it by a caller affect
		/// this artifact. The setter enforces the 20-byte rule.
		/// </summary>
		public byte[] SourceID
		{
			get { return FSourceID; }
			set { SetSourceID(value); }
		}

		public byte[] MessageHandle
		{
			get { return FMessageHandle; }
			set { SetMessageHandle(value); }
		}
	}


	public class TElSAMLBinding : TSBDisposableBase
	{
		protected TSBSAMLBindingXMLPreparedEvent FOnXMLPrepared;

		/// <summary>
		/// Writes the XML to the global dumper only when one is present and its level is not off.
		/// After that it invokes any handlers attached through OnXMLPrepared.
		/// </summary>
		protected void DoXMLPrepared(string XML)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon",
					"SBXMLSAMLBind", "TElSAMLBinding", "DoXMLPrepared",
					"XML: " + XML);
			}

			if (FOnXMLPrepared != null)
				FOnXMLPrepared(this, XML);
		}

		public TElSAMLBinding() : base()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// This and the Save/Load methods below throw "Not implemented" unless a subclass overrides
		/// them.
		/// </summary>
		public virtual string GetName()
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		/// <summary>
		/// SOAP, PAOS, HTTP-Redirect and HTTP-POST are accepted in both their 2.0 and 1.1 URN
		/// forms. HTTP-Artifact is accepted only in its 2.0 form. Any other string yields csbtNone.
		/// </summary>
		public static short StrToBinding(string S)
		{
			short Result;
			if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:SOAP")
				|| SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:1.1:bindings:SOAP"))
				Result = SBXMLSAMLCore.Unit.csbtSOAP;
			else if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:PAOS")
				|| SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:1.1:bindings:PAOS"))
				Result = SBXMLSAMLCore.Unit.csbtPAOS;
			else if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect")
				|| SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:1.1:bindings:HTTP-Redirect"))
				Result = SBXMLSAMLCore.Unit.csbtRedirect;
			else if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST")
				|| SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:1.1:bindings:HTTP-POST"))
				Result = SBXMLSAMLCore.Unit.csbtPOST;
			else if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact"))
				Result = SBXMLSAMLCore.Unit.csbtArtifact;
			else
				Result = SBXMLSAMLCore.Unit.csbtNone;
			return Result;
		}

		/// <summary>
		/// Always emits the 2.0 URN, so a 1.1 URN passed through StrToBinding and then back comes
		/// out as its 2.0 form. csbtNone maps to the empty string, and an unknown code returns
		/// null.
		/// </summary>
		public static string BindingToStr(short V)
		{
			string Result = null;
			if (V == SBXMLSAMLCore.Unit.csbtSOAP)
				Result = "urn:oasis:names:tc:SAML:2.0:bindings:SOAP";
			else if (V == SBXMLSAMLCore.Unit.csbtPAOS)
				Result = "urn:oasis:names:tc:SAML:2.0:bindings:PAOS";
			else if (V == SBXMLSAMLCore.Unit.csbtRedirect)
				Result = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
			else if (V == SBXMLSAMLCore.Unit.csbtPOST)
				Result = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
			else if (V == SBXMLSAMLCore.Unit.csbtArtifact)
				Result = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact";
			else if (V == SBXMLSAMLCore.Unit.csbtNone)
				Result = SBStrUtils.__Global.EmptyString;
			return Result;
		}

		public virtual string SaveRequest(TElXMLDOMDocument Doc)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual string SaveResponse(TElXMLDOMDocument Doc)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual string SaveArtifact(byte[] Artifact)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual string LoadRequest(string Request)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual string LoadResponse(string Response)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual byte[] LoadArtifact(string Artifact)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		/// <summary>
		/// Handlers are combined into FOnXMLPrepared, which DoXMLPrepared invokes.
		/// </summary>
		public event TSBSAMLBindingXMLPreparedEvent OnXMLPrepared
		{
			add
			{
				FOnXMLPrepared = Delegate.Combine(FOnXMLPrepared, value) as TSBSAMLBindingXMLPreparedEvent;
			}
			remove
			{
				FOnXMLPrepared = Delegate.Remove(FOnXMLPrepared, value) as TSBSAMLBindingXMLPreparedEvent;
			}
		}
	}
}
