using System;
using System.IO;
using SBASN1Tree;
using SBDCEnc;
using SBConstants;
using SBStrUtils;
using SBUtils;

namespace SBDCASN1Enc
{
	public class __Global
	{
		internal static TElDCEncoding G_DCASN1Encoding = null;

		internal const string SInvalidNode = "Invalid node";

		public static TElDCEncoding DCASN1Encoding()
		{
			if (SBDCASN1Enc.__Global.G_DCASN1Encoding == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (SBDCASN1Enc.__Global.G_DCASN1Encoding == null)
					{
						SBDCASN1Enc.__Global.G_DCASN1Encoding = new TElDCASN1Encoding();
						SBUtils.__Global.RegisterGlobalObject(SBDCASN1Enc.__Global.G_DCASN1Encoding);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}

			TElDCEncoding result;
			result = SBDCASN1Enc.__Global.G_DCASN1Encoding;
			return result;
		}

	}

	/// <summary>
	/// This class implements the encoding DC library uses to save DC objects when ASN.1
	/// format is selected.
	/// </summary>
	public class TElDCASN1Encoding : TElDCEncoding
	{
		/// <summary>
		/// Internal: initializes a TElDCNode object using data specified in the Elem
		/// </summary>
		/// <param name="Elem">Pointer to an ASN.1 structure (Sequence container) which holds all necessary 
		/// information to initialize a TElDCNode object</param>
		/// <param name="Node">TElDCNode object</param>
		protected void LoadNode(TElASN1ConstrainedTag Elem, TElDCNode Node)
		{
			if (Elem.TagId != 0x30)
			{
				throw new EElDCEncodingError(__Global.SInvalidNode);
			}
			int I;
			int J = 0;
			if (J < Elem.Count && Elem.GetField(J).CheckType((byte)0x80, false))
			{
				Node.Name = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Elem.GetField(J)).Content);
				J = J + 1;
			}
			if (J < Elem.Count && Elem.GetField(J).CheckType((byte)0x81, false))
			{
				Node.Value = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)Elem.GetField(J)).Content);
				J = J + 1;
			}
			if (J < Elem.Count && Elem.GetField(J).CheckType((byte)0xA2, true))
			{
				TElASN1ConstrainedTag Cont = (TElASN1ConstrainedTag)(Elem.GetField(J));
				for (I = 0; I <= Cont.Count - 1; I++)
				{
					if (Cont.GetField(I).CheckType((byte)0x30, true))
					{
						TElASN1ConstrainedTag PParam = (TElASN1ConstrainedTag)(Cont.GetField(I));
						if (PParam.Count < 1 || PParam.Count > 2 || !PParam.GetField(0).CheckType((byte)0x0C, false))
						{
							throw new EElDCEncodingError(__Global.SInvalidNode);
						}
						String Name = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)PParam.GetField(0)).Content);
						String Value;
						if (PParam.Count == 2)
						{
							if (!PParam.GetField(1).CheckType((byte)0x0C, false))
							{
								throw new EElDCEncodingError(__Global.SInvalidNode);
							}
							Value = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)PParam.GetField(1)).Content);
						}
						else
						{
							Value = "";
						}
						String NameValuePair = Name + "=" + Value;
						Node.Params.Add(NameValuePair);
					}
					else
					{
						throw new EElDCEncodingError(__Global.SInvalidNode);
					}
				}
				J = J + 1;
			}
			if (J < Elem.Count && Elem.GetField(J).CheckType((byte)0xA3, true))
			{
				TElASN1ConstrainedTag Cont = (TElASN1ConstrainedTag)(Elem.GetField(J));
				for (I = 0; I <= Cont.Count - 1; I++)
				{
					if (!Cont.GetField(I).CheckType((byte)0x30, true))
					{
						throw new EElDCEncodingError(__Global.SInvalidNode);
					}
					int NodeIndex = Node.AddNode();
					LoadNode((TElASN1ConstrainedTag)(Cont.GetField(I)), Node[NodeIndex]);
				}
				J = J + 1;
			}
			if (J < Elem.Count)
			{
				throw new EElDCEncodingError(__Global.SInvalidNode);
			}
		}

		/// <summary>
		/// Internal: saves a TElDCNode object to an ASN.1 structure (Sequence container).
		/// </summary>
		/// <param name="Elem">Pointer to an ASN.1 structure object</param>
		/// <param name="Node">TElDCNode object, which contents are about to be saved to ASN.1 structure</param>
		protected void SaveNode(TElASN1ConstrainedTag Elem, TElDCNode Node)
		{
			Elem.TagId = 0x30;
			if ((Node.Name != null ? Node.Name.Length : 0) > 0)
			{
				TElASN1SimpleTag PT = (TElASN1SimpleTag)(Elem.GetField(Elem.AddField(false)));
				PT.TagId = 0x80;
				PT.Content = SBStrUtils.__Global.StrToUTF8(Node.Name);
			}
			if ((Node.Value != null ? Node.Value.Length : 0) > 0)
			{
				TElASN1SimpleTag PT = (TElASN1SimpleTag)(Elem.GetField(Elem.AddField(false)));
				PT.TagId = 0x81;
				PT.Content = SBStrUtils.__Global.StrToUTF8(Node.Value);
			}
			if (Node.Params.Count > 0)
			{
				TElASN1ConstrainedTag TagParams = (TElASN1ConstrainedTag)(Elem.GetField(Elem.AddField(true)));
				TagParams.TagId = 0xA2;
				int I;
				for (I = 0; I <= Node.Params.Count - 1; I++)
				{
					String Name, Value;
					String Param = Node.Params[I];
					SBStrUtils.__Global.StringSplitPV(Param, out Name, out Value);
					TElASN1ConstrainedTag TempTag = (TElASN1ConstrainedTag)(TagParams.GetField(TagParams.AddField(true)));
					TempTag.TagId = 0x30;
					TElASN1SimpleTag TempSTag = (TElASN1SimpleTag)(TempTag.GetField(TempTag.AddField(false)));
					TempSTag.TagId = 0x0C;
					TempSTag.Content = SBStrUtils.__Global.StrToUTF8(Name);
					if ((Value != null ? Value.Length : 0) > 0)
					{
						TempSTag = (TElASN1SimpleTag)(TempTag.GetField(TempTag.AddField(false)));
						TempSTag.TagId = 0x0C;
						TempSTag.Content = SBStrUtils.__Global.StrToUTF8(Value);
					}
				}
			}
			if (Node.NodeCount > 0)
			{
				TElASN1ConstrainedTag TagSubNodes = (TElASN1ConstrainedTag)(Elem.GetField(Elem.AddField(true)));
				TagSubNodes.TagId = 0xA3;
				for (int I = 0; I <= Node.NodeCount - 1; I++)
				{
					TElASN1ConstrainedTag ParamElem = (TElASN1ConstrainedTag)(TagSubNodes.GetField(TagSubNodes.AddField(true)));
					SaveNode(ParamElem, Node[I]);
				}
			}
		}

		/// <summary>
		/// Encodes a DC object to a stream.
		/// </summary>
		/// <param name="Root">An object to encode</param>
		/// <param name="Stream">A stream to output the encoded data to.</param>
		public override void Encode(TElDCNode Root, Stream Stream)
		{
			TElASN1ConstrainedTag Elem = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				SaveNode(Elem, Root);
				Elem.SaveToStream(Stream);
			}
			finally
			{
				object Obj = Elem;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		/// <summary>
		/// Decodes a DC object from a stream.
		/// </summary>
		/// <param name="Root">An object to fill with decoded contents.</param>
		/// <param name="Stream">A stream containing data to be decoded.</param>
		public override void Decode(TElDCNode Root, Stream Stream, int Count)
		{
			TElASN1ConstrainedTag Elem = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Elem.LoadFromStream(Stream, 0);
				if (Elem.Count > 0 && Elem.GetField(0).CheckType((byte)0x30, true))
				{
					LoadNode((TElASN1ConstrainedTag)(Elem.GetField(0)), Root);
				}
			}
			finally
			{
				object Obj = Elem;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		/// <summary>
		/// Returns a short name of the encoding type.
		/// </summary>
		/// <returns>Short name of the encoding type.</returns>
		public override String GetName()
		{
			String result;
			result = "ASN.1";
			return result;
		}

		public override String GetDescription()
		{
			String result;
			result = "ASN.1 DC encoding";
			return result;
		}
	}


	public class Unit : __Global
	{
	}
}
