/*
 * Represents the wsse Security header and the tokens found in it or added to it. LoadFromXML binds
 * the header element and walks its direct children, turning recognised UsernameToken,
 * BinarySecurityToken and Timestamp elements into token objects that are kept in document order in
 * FTokens. The list owns these tokens and frees them on Clear and Destroy. AddToken works the
 * other way: it creates an element for a new token and appends it under the header.
 */
using System;
using System.Collections;

namespace SBXMLWSSCore
{
	public class TElXMLWSSESecurity : TElXMLWSSEElement
	{
		/// <summary>
		/// Set only by LoadFromHeaderBlock or the HeaderBlock property; Clear and Destroy reset it
		/// to null without freeing it.
		/// </summary>
		protected internal SBXMLSOAPCore.TElXMLSOAPHeaderBlock FHeaderBlock;
		
		protected internal SBLists.ArrayList FTokens;

		/// <summary>
		/// Frees each token before emptying the list because the list owns them; with an empty list
		/// the loop is skipped.
		/// </summary>
		protected internal void ClearTokens()
		{
			int I = 0;
			int stop = FTokens.Count - 1;
			if (I <= stop)
				do
				{
					((TElXMLWSSEBaseToken)FTokens[I]).Free();
					FTokens[I] = null;
					I++;
				} while (I != stop + 1);
			FTokens.Clear();
		}

		protected internal TElXMLWSSEBaseToken GetToken(int Index)
		{
			TElXMLWSSEBaseToken Result;
			if ((Index < 0) || (Index >= FTokens.Count))
				throw new EElXMLWSSError(724995, "Index out of bounds ({0}).", Index);
			Result = (TElXMLWSSEBaseToken)FTokens[Index];
			return Result;
		}

		protected internal int GetTokenCount()
		{
			int Result = FTokens.Count;
			return Result;
		}

		public TElXMLWSSESecurity() : this("Security") {}

		public TElXMLWSSESecurity(string AName) : base(AName)
		{
			FTokens = new SBLists.ArrayList();
		}

		public TElXMLWSSESecurity(SBXMLCore.TElXMLDOMElement ParentElement) : this(ParentElement, "Security") {}

		public TElXMLWSSESecurity(SBXMLCore.TElXMLDOMElement ParentElement, string AName) : base(ParentElement, AName)
		{

			SBXMLUtils.__Global.AddPrefixes(FXMLElement,
				"wsse", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
			FTokens = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			ClearTokens();
			object stub0 = FTokens;
			SBUtils.__Global.FreeAndNil(ref stub0);
			FTokens = (SBLists.ArrayList)stub0;
			FHeaderBlock = null;
			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			ClearTokens();
			FHeaderBlock = null;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			TElXMLWSSEBaseToken Token;
			// The base call runs Clear first, which frees tokens from any earlier load, and then
			// checks that the element has the expected name in the extension namespace.
			base.LoadFromXML(Element);
			SBXMLCore.TElXMLDOMNode e;
			e = FXMLElement.FirstChild;
			while (e != null)
			{
				// Only element children one level deep are examined; elements with other names or
				// namespaces are skipped and produce no token.
				if (e.NodeType == SBXMLTree.__Global.ntElement)
				{
					Token = null;
					if (e.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")
					{
						if (e.LocalName == "UsernameToken")
							Token = new TElXMLWSSEUsernameToken();
						else if (e.LocalName == "BinarySecurityToken")
							Token = new TElXMLWSSEBinarySecurityToken();
					}
					else if (e.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd")
					{
						if (e.LocalName == "Timestamp")
							Token = new TElXMLWSUTimestamp();
					}

					if (Token != null)
					{
						try
						{
							Token.LoadFromXML(e as SBXMLCore.TElXMLDOMElement);
							FTokens.Add(Token);
						}
						catch (Exception)
						{
							object stub0 = Token;
							SBUtils.__Global.FreeAndNil(ref stub0);
							Token = (TElXMLWSSEBaseToken)stub0;
							throw;
						}
					}
				}

				e = e.NextSibling;
			}
		}

		public void LoadFromHeaderBlock(SBXMLSOAPCore.TElXMLSOAPHeaderBlock AHeaderBlock)
		{
			if (AHeaderBlock == null)
				throw new EElXMLWSSError(729345, __Global.SWSSNoHeaderBlockAvailable);
			// The header block is stored after loading because the Clear inside LoadFromXML would
			// reset it to null.
			LoadFromXML(AHeaderBlock.XMLElement);
			FHeaderBlock = AHeaderBlock;
		}

		public int AddToken(TElXMLWSSEBaseToken AToken)
		{
			int Result;
			// A token that is already bound to an element is rejected. Otherwise the new element
			// is created in the header's document from the token's own name and namespace and
			// appended as the last child, and the returned index is the token's position in
			// Tokens.
			if (AToken.XMLElement != null)
				throw new EElXMLWSSError(729351, __Global.SWSSFailedToAddToken);
			AToken.XMLElement = FXMLElement.OwnerDocument.CreateElementNS(AToken.FNamespaceURI, AToken.FName);
			FXMLElement.AppendChild(AToken.XMLElement);
			Result = FTokens.Add(AToken);
			return Result;
		}

		public SBXMLSOAPCore.TElXMLSOAPHeaderBlock HeaderBlock { get { return FHeaderBlock; } set { FHeaderBlock = value; } }

		public int TokenCount { get { int Result = GetTokenCount(); return Result; } }

		[System.Runtime.CompilerServices.IndexerName("Tokens")]
		public TElXMLWSSEBaseToken this[int Index] { get { TElXMLWSSEBaseToken Result = GetToken(Index); return Result; } }

		public override TElXMLWSSEElement.MetaClass GetMetaClass()
		{
			return TElXMLWSSESecurity.MetaClass.Instance;
		}

		public new class MetaClass : TElXMLWSSEElement.MetaClass
		{
			public static readonly TElXMLWSSESecurity.MetaClass Instance;

			protected MetaClass() {}

			static MetaClass() { Instance = new TElXMLWSSESecurity.MetaClass(); }

			public override System.Type ActualType() { return typeof(TElXMLWSSESecurity); }

			public override object @new() { return new TElXMLWSSESecurity(); }

			public override object @new(string AName) { return new TElXMLWSSESecurity(AName); }

			public override object @new(SBXMLCore.TElXMLDOMElement ParentElement) { return new TElXMLWSSESecurity(ParentElement); }

			public override object @new(SBXMLCore.TElXMLDOMElement ParentElement, string AName) { return new TElXMLWSSESecurity(ParentElement, AName); }
		}
	}
} // namespace SBXMLWSSCore
