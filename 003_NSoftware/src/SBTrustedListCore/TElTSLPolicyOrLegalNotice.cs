/*
 * Groups a trusted list's policy URIs and legal-notice texts under one element. It owns two
 * sublists, created in the constructor and freed in Destroy; Assign, Clear and IsEmpty pass the
 * work to both. LoadFromXML sorts child elements into the sublists by local name. SaveToXML writes
 * all policies first and then all notices, so interleaved input comes out grouped. Items are
 * renamed on save because the sublists' Add methods rename them to "URI" and "String".
 */
using System;
using SBUtils;
using SBXMLCore;

namespace SBTrustedListCore
{
    public class TElTSLPolicyOrLegalNotice : TElTSLNode
    {
		/// <summary>
		/// Holds the policies, each saved as a TSLPolicy element; this node owns and frees the
		/// list.
		/// </summary>
		protected internal TElTSLMultiLangURIList FTSLPolicies;
		
		/// <summary>
		/// Holds the legal notices, each saved as a TSLLegalNotice element; this node owns and
		/// frees the list.
		/// </summary>
		protected internal TElTSLMultiLangStringList FTSLLegalNotices;
		
		
		public TElTSLPolicyOrLegalNotice() : this("PolicyOrLegalNotice")
		{
		}

		public TElTSLPolicyOrLegalNotice(string AXMLName) : base(AXMLName)
		{
			FTSLPolicies = new TElTSLMultiLangURIList();
			FTSLLegalNotices = new TElTSLMultiLangStringList();
        }
        
        public override void Destroy()
		{
			object tempObj;

			tempObj = FTSLPolicies;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FTSLPolicies = (TElTSLMultiLangURIList)tempObj;
			tempObj = FTSLLegalNotices;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FTSLLegalNotices = (TElTSLMultiLangStringList)tempObj;
			base.Destroy();
		}
		
		public override void Assign(TElTSLNode Source)
		{
			if (!(Source is TElTSLPolicyOrLegalNotice))
				throw new EElTSLError(741381, "Invalid type cast");
			
			base.Assign(Source);

			// The sublists deep-copy their items, so this node never shares policy or notice
			// objects with the source.
			FTSLPolicies.Assign((TElTSLNode)((Source as TElTSLPolicyOrLegalNotice).FTSLPolicies));
			FTSLLegalNotices.Assign((TElTSLNode)((Source as TElTSLPolicyOrLegalNotice).FTSLLegalNotices));
		}
		
		public override void Clear()
		{
			base.Clear();
			FTSLPolicies.Clear();
			FTSLLegalNotices.Clear();
		}
		
		public override bool IsEmpty()
		{
			// Empty only when both sublists have no items.
			bool result = FTSLPolicies.IsEmpty() && FTSLLegalNotices.IsEmpty();
			return result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			TElXMLDOMNode node;
			TElTSLMultiLangURI uri;
			TElTSLMultiLangString str;
			Object tempObj;
			
			base.LoadFromXML(Element, ATSLVersion);
			
			// Existing entries are not cleared first, so loading appends to them.
			node = Element.FirstChild;
			
			while (node != null)
			{
				// NodeType 1 selects element nodes; other children and elements with unknown names
				// are ignored.
				if (node.NodeType == 1 && 
					node.LocalName == "TSLPolicy")
				{
					// The name given here is replaced with "URI" by FTSLPolicies.Add, which is why
					// SaveToXML sets it back.
					uri = new TElTSLMultiLangURI("TSLPolicy");
					
					try
					{
						uri.LoadFromXML((node as TElXMLDOMElement), ATSLVersion);
						FTSLPolicies.Add(uri);
					}
					catch
					{
						// An item that failed to load was never added, so it is freed here before
						// the exception is rethrown; entries loaded earlier remain.
						tempObj = uri;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						uri = (TElTSLMultiLangURI)tempObj;
						throw;
					}
				}
				else if (node.NodeType == 1 && 
					node.LocalName == "TSLLegalNotice")
				{
					// Legal notices are loaded without normalization, and Add renames them to
					// "String".
					str = new TElTSLMultiLangString("TSLLegalNotice");
					
					try
					{
						str.LoadFromXML((node as TElXMLDOMElement), ATSLVersion);
						FTSLLegalNotices.Add(str);
					}
					catch
					{
						tempObj = str;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						str = (TElTSLMultiLangString)tempObj;
						throw;
					}
				}

				node = node.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result;
			TElTSLMultiLangURI uri;
			TElTSLMultiLangString str;
			int i;
			int cnt;
			
			result = base.SaveToXML(Document, Formatter);
			
			cnt = FTSLPolicies.Count-1;
			i = 0;
			
			if (i <= cnt)
			{
				cnt++;
				
				do
				{
					uri = (TElTSLMultiLangURI)(FTSLPolicies[i]);
					// Restores the TSLPolicy name that Add replaced, and passes the version down
					// so the child is saved in the same format.
					uri.FXMLName = "TSLPolicy";
					uri.FTSLVersion = FTSLVersion;
					TElXMLCustomFormatter.AppendElement(Formatter, result, uri, Document);
					i++;
				}
				while (i != cnt);
			}
			
			cnt = FTSLLegalNotices.Count -1;
			i = 0;
			
			if (i <= cnt)
			{
				cnt++;
				
				do
				{
					str = (TElTSLMultiLangString)(FTSLLegalNotices[i]);
					// Does the same for notices, which Add renamed to "String".
					str.FXMLName = "TSLLegalNotice";
					str.FTSLVersion = FTSLVersion;
					TElXMLCustomFormatter.AppendElement(Formatter, result, str, Document);
					i++;
				}
				while (i != cnt);
			}
			
			return result;
		}

		public TElTSLMultiLangURIList TSLPolicies
		{
			get { return FTSLPolicies; }
		}
		
		
		public TElTSLMultiLangStringList TSLLegalNotices
		{
			get { return FTSLLegalNotices; }
		}
		
		public class MetaClass : TElTSLNode.MetaClass
		{
			public static readonly MetaClass Instance;

				
            static MetaClass()
			{
				Instance = new MetaClass();
			}

            protected MetaClass() { }

			public override Type ActualType()
            {
				return typeof(TElTSLPolicyOrLegalNotice);
			}
			
			public object @new()
			{
				return new TElTSLPolicyOrLegalNotice();
			}

			public override object @new(string AXMLName)
			{
				return new TElTSLPolicyOrLegalNotice(AXMLName);
			}
		}
		
		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLPolicyOrLegalNotice.MetaClass.Instance;
		}
    }
}
