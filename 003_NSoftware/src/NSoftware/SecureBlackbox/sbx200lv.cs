using SBXMLCore;

#pragma warning disable CS0219
#pragma warning disable CS0535
#pragma warning disable CS1591

namespace nsoftware.SecureBlackbox
{
	#if DOCUMENTINTERNALS
	/// <include file="Help.xml" path="Docs/internals_class/code[@lang='cs']/node()"/>
	#else
	/// <exclude/>
	#endif
	public class sbx200lv : sbx200s
	{
		protected string eno;
		protected string enp;
		protected string enq;
		protected string enr;
		protected string ens;
		protected string ent;
		protected int enu;

		/// <exclude/>
		public sbx200lv()
		{
			eno = "";
			enp = "";
			enq = "";
			enr = "";
			ens = "";
			ent = "";
			enu = -1;
		}

		/// <exclude/>
		public override void cj()
		{
			base.cj();
		}

		public SBXMLCore.TElXMLDOMElement a(SBXMLCore.TElXMLDOMDocument document)
		{
			SBXMLCore.TElXMLDOMElement element;
			SBXMLCore.TElXMLDOMElement record =  document.CreateElement("LogRecord");
			element = document.CreateElement("StartTime");
			element.TextContent = eno;
			record.AppendChild(element);
			element = document.CreateElement("EndTime");
			element.TextContent = enp;
			record.AppendChild(element);
			element = document.CreateElement("AuthMethod");
			element.TextContent = enq;
			record.AppendChild(element);
			element = document.CreateElement("AuthMethodPars");
			element.TextContent = enr;
			record.AppendChild(element);
			element = document.CreateElement("AuthMethodData");
			element.TextContent = ens;
			record.AppendChild(element);
			element = document.CreateElement("AuthToken");
			element.TextContent = ent;
			record.AppendChild(element);
			element = document.CreateElement("AuthResult");
			element.TextContent = sbx200jo.a(enu);
			record.AppendChild(element);
			return record;
		}

		public void a(SBXMLCore.TElXMLDOMNode node)
		{
			SBXMLCore.TElXMLDOMElement element = (node.FindNode("StartTime") as SBXMLCore.TElXMLDOMElement);
			if ((element != null))
			{
				eno = element.TextContent;
			}
			element = (node.FindNode("EndTime") as SBXMLCore.TElXMLDOMElement);
			if ((element != null))
			{
				enp = element.TextContent;
			}
			element = (node.FindNode("AuthMethod") as SBXMLCore.TElXMLDOMElement);
			if ((element != null))
			{
				enq = element.TextContent;
			}
			element = (node.FindNode("AuthMethodPars") as SBXMLCore.TElXMLDOMElement);
			if ((element != null))
			{
				enr = element.TextContent;
			}
			element = (node.FindNode("AuthMethodData") as SBXMLCore.TElXMLDOMElement);
			if ((element != null))
			{
				ens = element.TextContent;
			}
			element = (node.FindNode("AuthToken") as SBXMLCore.TElXMLDOMElement);
			if ((element != null))
			{
				ent = element.TextContent;
			}
			element = (node.FindNode("AuthResult") as SBXMLCore.TElXMLDOMElement);
			if ((element != null))
			{
				enu = SBStrUtils.__Global.StrToIntDef(element.TextContent, -1);
			}
		}

		public string StartTime
		{
			get
			{
				return eno;
			}
			set
			{
				eno = value;
			}
		}

		public string EndTime
		{
			get
			{
				return enp;
			}
			set
			{
				enp = value;
			}
		}

		public string AuthMethod
		{
			get
			{
				return enq;
			}
			set
			{
				enq = value;
			}
		}

		public string AuthMethodPars
		{
			get
			{
				return enr;
			}
			set
			{
				enr = value;
			}
		}

		public string AuthMethodData
		{
			get
			{
				return ens;
			}
			set
			{
				ens = value;
			}
		}

		public string AuthToken
		{
			get
			{
				return ent;
			}
			set
			{
				ent = value;
			}
		}

		public int AuthResult
		{
			get
			{
				return enu;
			}
			set
			{
				enu = value;
			}
		}
	}
}
