/*
 * Holds a document type declaration for the XML DOM: it parses `<!DOCTYPE name [SYSTEM|PUBLIC ids]
 * [ [subset] ]>` through the owner document's parser, keeps the ids and the raw subset text, and
 * writes them back when saving. While walking the internal subset, quoted entity values go into
 * fIntEnts, external entities into the Entities map, notations into the Notations map, and quoted
 * ATTLIST defaults into fDefAttrs. ELEMENT declarations are only syntax-checked. Quoted literals
 * have `&name;` references expanded from fIntEnts under a running character limit.
 * SetInternalSubset and ResolveExternalDTD parse standalone text by swapping a string codec
 * holding the text plus "]>" into the document's parser, then restoring the previous codec, its
 * position and any parser they created.
 */
using System;
using System.Collections.Generic;
using SBLists;
using SBStrUtils;
using SBUtils;
using SBXMLCharsets;
using SBXMLDefs;

namespace SBXMLCore
{
	/// <summary>
	/// Reports node type 10. The entity, notation and default-attribute data is filled either by
	/// ParseFromStream or by SetInternalSubset, and the two maps stay null until first read.
	/// </summary>
	public class TElXMLDOMDocumentType : TElXMLDOMNode
	{
		/// <summary>
		/// The DOCTYPE name; GetLocalName and the Name property return it.
		/// </summary>
		protected internal string fNodeName;
		
		/// <summary> Map of recognized Entities. </summary>
		protected internal TElXMLDOMNamedNodeMap fEntities;
		
		/// <summary> Map of recognized Notations. </summary>
		protected internal TElXMLDOMNamedNodeMap fNotations;
		
		/// <summary> Public ID of the source file. </summary>
		protected internal string fPublicID;
		
		/// <summary> System ID of the soure file. </summary>
		protected internal string fSystemID;
		
		/// <summary> String that presents internal subset, regardless to the document encoding. </summary>
		protected internal string fInternalSubset;
		
		/// <summary> List of parsed entities. </summary>
		protected internal ArrayList fIntEnts;
		
		/// <summary> List of default attributes values. </summary>
		protected internal ArrayList fDefAttrs;
		
		/// <summary> Characters put in by entity references so far; bounded like .NET's MaxCharactersFromEntities. </summary>
		protected internal long fEntityChars;
		
		/// <summary>
		/// 10 is the DOM document type node constant.
		/// </summary>
		protected internal override int GetNodeType()
		{
			int Result = 10;
			return Result;
		}
		
		protected internal override string GetLocalName()
		{
			string Result = fNodeName;
			return Result;
		}

		/// <summary>
		/// Leaves both maps null and parses nothing; CloneNode uses this constructor and copies the
		/// fields itself.
		/// </summary>
		protected internal TElXMLDOMDocumentType(TElXMLDOMDocument aOwner) : base(aOwner)
		{
			fIntEnts = new ArrayList();
			fDefAttrs = new ArrayList();
			fNodeName = SBXMLDefs.__Global.EmptyXMLString;
			fPublicID = SBXMLDefs.__Global.EmptyXMLString;
			fSystemID = SBXMLDefs.__Global.EmptyXMLString;
			fInternalSubset = SBXMLDefs.__Global.EmptyXMLString;
			fEntities = null;
			fNotations = null;
		}

		/// <summary>
		/// Both lists must exist before SetInternalSubset runs, because it begins by clearing them.
		/// </summary>
		protected internal TElXMLDOMDocumentType(TElXMLDOMDocument aOwner, string aName, string aPublicId, string aSystemId, string aInternalSubset) : base(aOwner)
		{
			TElXMLDOMDocumentType _t = this;
			fIntEnts = new ArrayList();
			fDefAttrs = new ArrayList();
			fNodeName = aName;
			fPublicID = aPublicId;
			fSystemID = aSystemId;
			fEntities = null;
			fNotations = null;
			// Parses the subset when an owner document exists; otherwise it only stores the text.
			_t.SetInternalSubset(aInternalSubset);
		}

		/// <summary>
		/// Returns false when the name or a required quoted id cannot be read, and raises when the
		/// "&lt;!DOCTYPE" signature or closing '&gt;' is missing. The start position is kept in
		/// fPosInStream, so a later call with aReload set can parse the same text again.
		/// </summary>
		protected internal override bool ParseFromStream(short Mode, bool aReload)
		{
			string tmp;
			long _sPos;
			bool Result = false;
			if (aReload)
			{
				// Seeks back to the recorded start; the NextChar call loads the character at that
				// position, the same seek pattern used throughout this class.
				Parser().sPos = (long) fPosInStream;
				Parser().NextChar();
			}
			else
				fPosInStream = (int) Parser().LastPos;
			
			tmp = null;
			
			try
			{
				// do the exact parsing.
				if (Parser().CheckFor("<!DOCTYPE"))
				{
					Parser().SkipBlank();
					if (!(Parser().GetNMtok(ref tmp)))
						return Result;
					
					
					fNodeName = tmp;
					// --- skip optional text info about external DTD
					Parser().SkipBlank();
					
					
					// SYSTEM takes one literal; PUBLIC takes a public literal and then a system
					// literal, both of which must be quoted here.
					bool tmp2 = Parser().CheckFor("SYSTEM");
					if (tmp2)
					{
						Parser().SkipBlank();
						if (!(GetQuoted(ref tmp, true)))
							return Result;
						
						fSystemID = tmp;
					}
					else if (Parser().CheckFor("PUBLIC"))
					{
						
						Parser().SkipBlank();
						if (!(GetQuoted(ref tmp, true)))
							return Result;
						
						fPublicID = tmp;
						Parser().SkipBlank();
						if (!(GetQuoted(ref tmp, true)))
							return Result;
						
						fSystemID = tmp;
					}
					
					// --- internal DTD
					Parser().SkipBlank();
					if (Parser().CheckFor("["))
					{
						// Remembers the position just after '[' so the subset can be read a second
						// time as raw text.
						_sPos = (long) Parser().LastPos;
						// This first pass fills fIntEnts, fDefAttrs, Entities and Notations, and
						// it stops after consuming "]>".
						ParseInternalSubset(Mode);
						
						// The second pass keeps the verbatim subset text for InternalSaveToStream,
						// without the entity expansion the first pass applied.
						Parser().sPos = _sPos;
						Parser().NextChar();
						
						// "]>" can be part of notation or attribute's default value -
						// you know where tricky people put '[' character :-)
						fInternalSubset = Parser().UntilString("]>", false);
					}
					else if (!(Parser().CheckFor(">")))
					{
						// Reached when there is no '[' and no '>' after the ids.
						Parser().RaiseExc("TElXMLDOMDocumentType: invalid DTD signature [1]");
					}
					
					// --- the end
					Result = true;
				}
				else 
					Parser().RaiseExc("TElXMLDOMDocumentType: invalid DTD signature [0]");
				
				// The length is measured from the same start as the one used on reload.
				fLenInStream = (int) (Parser().LastPos - fPosInStream);
			}
			finally
			{
				// Runs on every path, including the early returns above.
				SBUtils.__Global.ReleaseString(ref tmp);
			}

			return Result;
		}
		
		/// <summary>
		/// Writes only for method 0. Example: name "note", public id "-//X", system id "n.dtd" and
		/// subset "&lt;!ENTITY a 'b'&gt;" produce `&lt;!DOCTYPE note PUBLIC "-//X" "n.dtd"
		/// [&lt;!ENTITY a 'b'&gt;]&gt;`. Ids are always written in double quotes.
		/// </summary>
		protected internal override void InternalSaveToStream(short aMethod)
		{
			if (aMethod != 0)
				return ;
			
			Parser().Write("<!DOCTYPE " + fNodeName);
			// A public id selects PUBLIC; SYSTEM is written alone only when there is no public id.
			if (PublicID != null && PublicID.Length > 0)
			{
				Parser().Write(' ');
				Parser().Write("PUBLIC");
				Parser().Write(" \"" + fPublicID + "\"");
				// system ID goes after the public ID
				if (fSystemID != null && fSystemID.Length > 0)
					Parser().Write(" \"" + fSystemID + "\"");
			}
			else if (fSystemID != null && fSystemID.Length > 0)
			{
				Parser().Write(' ');
				Parser().Write("SYSTEM");
				Parser().Write(" \"" + fSystemID + "\"");
			}
			// An empty subset writes no brackets, just the closing '>'.
			if (InternalSubset != null && InternalSubset.Length > 0)
			{
				Parser().Write(" [");
				Parser().Write(fInternalSubset);
				Parser().Write(']');
			}
			Parser().Write('>');
		}
		
		/// <summary>
		/// Scans from the end, so the entry added last wins when a name repeats. For example, with
		/// [("a","1"), ("a","2")] the lookup for "a" gives "2". An unknown name gives "".
		/// </summary>
		protected internal string LookupEntityByRef(string aRef)
		{
			int I;
			string Result = "";
			for (I = fIntEnts.Count - 1; I >= 0; I--)
			{
				if (((tRandomData) (fIntEnts[I])).s1 == aRef)
				{
					Result = ((tRandomData) (fIntEnts[I])).s2;
					break;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Reads a literal in single or double quotes and then expands `&amp;name;` references
		/// found in fIntEnts. Returns false only when there is no opening quote and
		/// RaiseIfNotQuoted is false. ParseEntity relies on that false result to take the
		/// external-entity path.
		/// </summary>
		protected internal bool GetQuoted(ref string hs, bool RaiseIfNotQuoted = true)
		{
			string tmp;
			int I, LinkPos;
			
			bool Result = true;
			LinkPos = - 1;
			tmp = null;
			if (Parser().CheckFor("'"))
			{
				hs = Parser().GetWhile(1024);
				if (!(Parser().CheckFor("'")))
					Parser().RaiseExc("' missed");
			}
			else if (Parser().CheckFor("\""))
			{
				hs = Parser().GetWhile(2048);
				if (!(Parser().CheckFor("\"")))
					Parser().RaiseExc("\" missed");
			}
			// raise because attribs MUST be quoted
			else if (RaiseIfNotQuoted)
				Parser().RaiseExc("quotes missed");
			// otherwise return false
			else
				// some attribs can and need not be quoted f.e. in notations
				Result = false;
			
			try
			{
				// replace parsed entities in place
				for (I = (hs != null ? hs.Length : 0) - 1; I >= 0; I--)
				{
					// Scans right to left, and each ';' marks the end of a reference. For example,
					// with hs "x&a;y" and a -> "Q": at I=3 LinkPos becomes 3; at I=1 the name "a"
					// is looked up; hs becomes "xQy". Names with no value, such as undeclared
					// ones, are left as written.
					if (hs[I] == ';')
						LinkPos = I;
					else if (hs[I] == '&' && LinkPos > 0)
					{
						// Takes the text strictly between '&' and the ';' recorded in LinkPos.
						tmp = LookupEntityByRef(SBStrUtils.__Global.StringSubstring(hs,I + 1, LinkPos - I - 1));
						if (((tmp != null) ? tmp.Length : 0) > 0)
						{
							// entity values are stored expanded, so nested definitions grow
							// geometrically; the total put in is bounded
							fEntityChars += tmp.Length;
							// The limit is 10,000,000 characters. The counter is reset only by
							// ClearIntEntities, so it spans every literal read since the last
							// reset.
							if (fEntityChars > 10000000)
								Parser().RaiseExc("TElXMLDOMDocumentType: too many characters from entities");
							// Splices the value in place of the whole `&name;`: prefix before '&',
							// then the value, then the suffix after ';'.
							hs = SBStrUtils.__Global.StringSubstring(hs, 0, I - 0) + tmp + SBStrUtils.__Global.StringSubstring(hs, LinkPos + 1);
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref tmp);
			}
			return Result;
		}
		
		//  <!ENTITY [ % ] Name S [ EntityDef | PEDef ] S? '>'
		protected internal void ParseEntity()
		{
			// Called after "<!ENTITY" is consumed. A quoted value stores a (name, value) pair in
			// fIntEnts. Otherwise an entity node is added to Entities and gek reads its external
			// id. Parameter and general entities share fIntEnts, so `%name;` and `&name;` look up
			// the same table.
			TElXMLDOMEntity ent;
			tRandomData edat;
			string vstr, tmp;
			
			vstr = null;
			tmp = null;
			
			try
			{
				Parser().SkipBlank();
				// A '%' marks a parameter entity; apart from having no NDATA part, it is stored
				// the same way as a general entity.
				if (Parser().CheckFor("%"))
				{
					Parser().SkipBlank();
					if (!(Parser().GetNMtok(ref vstr)))
						Parser().RaiseExc("TElXMLDOMDocumentType: entity name expected");
					
					Parser().SkipBlank();
					if (GetQuoted(ref tmp, false))
					{
						edat = new tRandomData();
						edat.s1 = vstr;
						edat.s2 = tmp;
						fIntEnts.Add(edat);
					}
					else
					{
						// The node is added to the map before gek fills its ids, so it stays in
						// the map if gek raises.
						ent = new TElXMLDOMEntity(fOwnerDocument);
						ent.fNodeName = vstr;
						// the only acceptable value is EXTERNAL entity, so ...
						Entities.Add(ent);
						if (!(gek(ent)))
						{
							Parser().RaiseExc("TElXMLDOMDocumentType: entity value or external ID expected");
						}
					}
				}
				else
				{
					if (!(Parser().GetNMtok(ref vstr)))
						Parser().RaiseExc("TElXMLDOMDocumentType: entity name expected");
					
					Parser().SkipBlank();
					if (GetQuoted(ref tmp, false))
					{
						edat = new tRandomData();
						edat.s1 = vstr;
						edat.s2 = tmp;
						fIntEnts.Add(edat);
					}
					else
					{
						ent = new TElXMLDOMEntity(fOwnerDocument);
						ent.fNodeName = vstr;
						Entities.Add(ent);
						if (!(gek(ent)))
						{
							Parser().RaiseExc("TElXMLDOMDocumentType: entity value or external ID expected");
						}
						Parser().SkipBlank();
						// The NDATA notation name is stored as written and not checked against
						// Notations.
						if (Parser().CheckFor("NDATA"))
						{
							Parser().SkipBlank();
							if (!(Parser().GetNMtok(ref vstr)))
								Parser().RaiseExc("TElXMLDOMDocumentType: NDATA value expected");
							
							ent.fNotationName = vstr;
						}
					}
				}
				Parser().SkipBlank();
				// Every ENTITY form must end with '>' after optional blanks.
				Parser().ExpectString(">");
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref vstr);
				SBUtils.__Global.ReleaseString(ref tmp);
			}
		}
		
		//  <!ELEMENT Name S contentspec S? '>'
		protected internal void ParseElement()
		{
			// Checks ELEMENT syntax only: names, keywords and occurrence suffixes are read and
			// dropped, and no DOM node is created. Parameter entity references in the content spec
			// are expanded inline.
			string s;

			s = null;
			
			try
			{
				Parser().SkipBlank();
				if (!(Parser().GetNMtok(ref s)))
					Parser().RaiseExc("TElXMLDOMDocumentType: element name omitted");

				Parser().SkipBlank();
				while (Parser().CheckFor("%"))
					ParseParameterEntityReference();

				//   S ('EMPTY' | 'ANY' | Mixed | children) S?
				if (Parser().CheckFor("EMPTY"))
				{
				}
				else if (Parser().CheckFor("ANY"))
				{
				}
				else if (Parser().CheckFor("("))
				{
					//  S? '(' S? '#PCDATA' '|' QName ')*' |
					//  S? '(' S? '#PCDATA' S? ')' |
					//  S? choice S? cardmod?
					Parser().SkipBlank();
					// Mixed content: "(#PCDATA)", optionally followed by a suffix, or
					// "(#PCDATA|a|b)*". The loop is left only through ")*".
					if (Parser().CheckFor("#PCDATA"))
					{
						Parser().SkipBlank();
						if (!(Parser().CheckFor(")")))
						{
							do 
							{
								while (Parser().CheckFor("%"))
									ParseParameterEntityReference();
								
								Parser().SkipBlank();
								// A ")*" right after the previous name closes the list; anything
								// else must be '|' and another name.
								if (Parser().CheckFor(")*"))
									break;

								if (!(Parser().CheckFor("|")))
									Parser().RaiseExc("TElXMLDOMDocumentType: '|' expected");

								Parser().SkipBlank();
								while (Parser().CheckFor("%"))
									ParseParameterEntityReference();

								if (!(Parser().GetNMtok(ref s)))
									Parser().RaiseExc("TElXMLDOMDocumentType: name omitted");

								Parser().SkipBlank();
							} while (!(Parser().CheckFor(")*")));
						}
						else if (Parser().CheckFor("?"))
						{
						}
						else if (Parser().CheckFor("*"))
						{
						}
						else if (Parser().CheckFor("+"))
						{
						}
					}
					else
					{
						// Element content: gel reads the choice or sequence up to and including
						// ')', and then an optional ?, * or + is consumed and ignored.
						gel();

						if (Parser().CheckFor("?"))
						{
						}
						else if (Parser().CheckFor("*"))
						{
						}
						else if (Parser().CheckFor("+"))
						{
						}
					}
				}
				else
					Parser().RaiseExc("TElXMLDOMDocumentType: Invalid content specification");

				Parser().SkipBlank();
				Parser().ExpectString(">");
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
		}
		
		//  <!NOTATION Name S ExternalID '>'
		protected internal void ParseNotation()
		{
			// Reads `<!NOTATION name ExternalID>` and adds a notation node only after the closing
			// '>' has been matched. Unlike the DOCTYPE header, a PUBLIC notation may omit its
			// system literal.
			TElXMLDOMNotation notn;
			string nname, csystemid, cpublicid;

			nname = null;
			cpublicid = null;
			csystemid = null;
			
			try
			{
				Parser().SkipBlank();
				if (!(Parser().GetNMtok(ref nname)))
					Parser().RaiseExc("TElXMLDOMDocumentType: notation name expected");
				
				// ---
				// ExternalID ::= 'SYSTEM' S SystemLiteral | 'PUBLIC' S PubidLiteral S SystemLiteral
				cpublicid = System.String.Empty;
				csystemid = System.String.Empty;
				Parser().SkipBlank();
				if (Parser().CheckFor("SYSTEM"))
				{
					Parser().SkipBlank();
					if (!GetQuoted(ref csystemid, true))
						return;
				}
				else if (Parser().CheckFor("PUBLIC"))
				{

					Parser().SkipBlank();
					if (!GetQuoted(ref cpublicid, true))
						return;

					Parser().SkipBlank();
					// A '>' right after the public literal means there is no system literal, so
					// csystemid stays empty.
					if (!Parser().CheckFor(">", true))
						if (!GetQuoted(ref csystemid, true))
							return;
				}
				else
					Parser().RaiseExc("TElXMLDOMDocumentType: external or public ID expected");
				// ---
				
				Parser().SkipBlank();
				Parser().ExpectString(">");
				
				// Reading Notations creates the map on first use.
				notn = new TElXMLDOMNotation(OwnerDocument);
				notn.fNodeName = nname;
				notn.fPublicID = cpublicid;
				notn.fSystemID = csystemid;
				Notations.Add(notn);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref nname);
				SBUtils.__Global.ReleaseString(ref cpublicid);
				SBUtils.__Global.ReleaseString(ref csystemid);
			}
		}
		
		//  <!ATTLIST [ % ] Name S ((Atttype | enumAtttype) S [ '#IMPLIED' | '#REQUIRED' | ('#FIXED' S)? '"' value '"' ]))+ '>'
		protected internal void ParseAttlist()
		{
			// Called after "<!ATTLIST". Each attribute definition is read as name, type and
			// default until '>'. Only quoted defaults are kept, as (element, attribute, value)
			// entries in fDefAttrs; types and #REQUIRED/#IMPLIED are checked and dropped.
			string elemname, attname, attval;
			
			elemname = null;
			attname = null;
			attval = null;

			Parser().SkipBlank();
			if (!(Parser().GetNMtok(ref elemname)))
				Parser().RaiseExc("TElXMLDOMDocumentType: element name missed");

			Parser().SkipBlank();
			
			try
			{
				while (!(Parser().CheckFor(">")))
				{
					while (Parser().CheckFor("%"))
						ParseParameterEntityReference();

					if (!(Parser().GetNMtok(ref attname)))
						Parser().RaiseExc("TElXMLDOMDocumentType: attribute name missed");

					Parser().SkipBlank();
					// CheckFor matches a prefix of the remaining input, so in the type tests below
					// IDREFS is tried before IDREF and ID, and NMTOKENS before NMTOKEN. Otherwise
					// the shorter keyword would match first and leave the remaining letters
					// unread.
					while (Parser().CheckFor("%"))
						ParseParameterEntityReference();

					// attributes types
					// StringType ::= 'CDATA'
					if (Parser().CheckFor("CDATA"))
					{
					}
					// TokenizedType ::= ID|IDREF|IDREFS|ENTITY|ENTITIES|NMTOKEN|NMTOKENS
					else if (Parser().CheckFor("IDREFS"))
					{
					}
					else if (Parser().CheckFor("IDREF"))
					{
					}
					else if (Parser().CheckFor("ID"))
					{
					}
					else if (Parser().CheckFor("ENTITY"))
					{
					}
					else if (Parser().CheckFor("ENTITIES"))
					{
					}
					else if (Parser().CheckFor("NMTOKENS"))
					{
					}
					else if (Parser().CheckFor("NMTOKEN"))
					{
					}
					else if (Parser().CheckFor("NOTATION"))
					{
						// NOTATION type: a parenthesised list of names separated by '|', such as
						// "(gif|png)".
						Parser().SkipBlank();
						Parser().ExpectString("(");
						Parser().SkipBlank();
						if (!(Parser().GetNMtok(ref attval)))
							Parser().RaiseExc("TElXMLDOMDocumentType: name missed");

						Parser().SkipBlank();
						while (!(Parser().CheckFor(")")))
						{
							Parser().ExpectString("|");
							Parser().SkipBlank();
							if (!(Parser().GetNMtok(ref attval)))
								Parser().RaiseExc("TElXMLDOMDocumentType: name missed");

							Parser().SkipBlank();
						}
					}
					else if (Parser().CheckFor("("))
					{
						// Enumerated type such as "(yes|no)"; the values are read and discarded.
						Parser().SkipBlank();
						Parser().GetWhile(128);
						Parser().SkipBlank();
						while (!(Parser().CheckFor(")")))
						{
							Parser().ExpectString("|");
							Parser().SkipBlank();
							Parser().GetWhile(128);
							Parser().SkipBlank();
						}
					}
					else 
						Parser().RaiseExc("TElXMLDOMDocumentType: invalid tokenized type");

					// attributes default values
					// DefaultDecl ::= '#REQUIRED' | '#IMPLIED' | (('#FIXED' S)? AttValue)
					Parser().SkipBlank();
					while (Parser().CheckFor("%"))
						ParseParameterEntityReference();

					if (Parser().CheckFor("#REQUIRED"))
					{
					}
					else if (Parser().CheckFor("#IMPLIED"))
					{
					}
					else
					{
						if (Parser().CheckFor("#FIXED"))
							Parser().SkipBlank();

						// Last is the current character without consuming it; only a quote starts
						// a default literal, with or without #FIXED before it.
						if ((Parser().Last == '\'') || (Parser().Last == '\"'))
						{
							// Example: `<!ATTLIST p lang CDATA "en">` adds ("p", "lang", "en").
							// Entity references in the value are expanded by GetQuoted.
							if (!(GetQuoted(ref attval, true)))
								Parser().RaiseExc("TElXMLDOMDocumentType: default value missed");

							tRandomData2 ddat = new tRandomData2();
							ddat.s1 = elemname;
							ddat.s2 = attname;
							ddat.s3 = attval;
							fDefAttrs.Add(ddat);
						}
					}
					Parser().SkipBlank();
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref elemname);
				SBUtils.__Global.ReleaseString(ref attname);
				SBUtils.__Global.ReleaseString(ref attval);
			}
		}
		
		//  PEReference ::= '%' Name ';'
		protected internal void ParseParameterEntityReference()
		{
			// Called after '%' is consumed; reads the name and ';'. A non-empty value is pushed
			// onto the parser input, so parsing continues inside the entity text before resuming
			// after ';'. A name with no value is skipped silently.
			string pename;
			string pecont;
			
			pename = null;
			pecont = System.String.Empty;

			try
			{
				if (!(Parser().GetNMtok(ref pename)))
					Parser().RaiseExc("TElXMLDOMDocumentType: parameter-entity name expected");

				Parser().ExpectString(";");
				pecont = LookupEntityByRef(pename);
				if (((pecont != null) ? pecont.Length : 0) > 0)
				{
					// PushData is given the entity name; a false result is reported as recursive
					// use and raises.
					if (!(Parser().PushData(pecont, pename)))
						Parser().RaiseExc("TElXMLDOMDocumentType: parameter-entity name recursive use detected");
					
					Parser().SkipBlank();
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref pename);
				SBUtils.__Global.ReleaseString(ref pecont);
			}
		}
		
		/// <summary> Internal Subset may contain other Document Type Declarations we try to parse. </summary>
		protected internal void ParseInternalSubset(short Mode)
		{
			// Dispatches on each markup declaration until "]>" and raises at end of input.
			// SetInternalSubset and ResolveExternalDTD append "]>" to their text so this loop
			// finds its terminator.
			TElXMLDOMNode nd;
			string vname;
			
			nd = null;
			vname = null;
			
			try
			{
				while (true)
				{
					Parser().SkipBlank();
					if (Parser().sEOF())
						Parser().RaiseExc("TElXMLDOMDocumentType: premature end of stream");
					
					if (Parser().CheckFor("]>"))
					{
						// normal termination of internal subset
						break;
					}
					else if (Parser().CheckFor("<!ENTITY"))
					{
						ParseEntity();
					}
					else if (Parser().CheckFor("<!ELEMENT"))
					{
						ParseElement();
					}
					else if (Parser().CheckFor("<!NOTATION"))
					{
						ParseNotation();
					}
					else if (Parser().CheckFor("<!ATTLIST"))
					{
						ParseAttlist();
					}
					else if (Parser().CheckFor("%"))
					{
						// entity contains a complete production or subproduction
						if (!(Parser().GetNMtok(ref vname)))
							Parser().RaiseExc("TElXMLDOMDocumentType: parameter-entity name expected");

						// A top-level reference here is read but not pushed, unlike
						// ParseParameterEntityReference.
						Parser().ExpectString(";");
						// The contents of the entity when found is just thrown away.
					}
					else if (Parser().CheckFor("<?", true))
					{
						
						// The node only consumes the processing instruction from the stream and is
						// freed in the finally block, even when parsing fails, so nothing is kept.
						nd = fOwnerDocument.CreateProcessingInstruction(" ", "");
						try
						{
							if (!(nd.ParseFromStream(Mode, false)))
								Parser().RaiseExc("TElXMLDOMDocumentType: parsing error [0]");
						}
						finally
						{
							object TempObject = nd;
							SBUtils.__Global.FreeAndNil(ref TempObject);
							nd = (TElXMLDOMNode) TempObject;
						}
					}
					else if (Parser().CheckFor("<!--", true))
					{
						
						// Comments are handled the same way: parsed by a temporary node, then
						// freed.
						nd = fOwnerDocument.CreateComment("");
						try
						{
							if (!(nd.ParseFromStream(Mode, false)))
								Parser().RaiseExc("TElXMLDOMDocumentType: parsing error [1]");
						}
						finally
						{
							object TempObject2 = nd;
							SBUtils.__Global.FreeAndNil(ref TempObject2);
							nd = (TElXMLDOMNode) TempObject2;
						}
					}
					else if (Parser().CheckFor("<![", true))
					{
						// conditional sections are ignored, they are done on DTD customizing
						// and she also contains as a child either markup declaration or
						// conditional section
						Parser().UntilStringSkip("]>");
					}
					// here we also don't support internal and external entities references!
					else
						Parser().RaiseExc("TElXMLDOMDocumentType: invalid DTD node");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref vname);
			}
		}
		
		/// <summary> <p> Use it to set new internal subset. </p>
		/// 
		/// <p> This method can raise exception when argument does not look like a
		/// properly formed Document Type Definition.
		/// fInternalSubset field is updated inside only. </p> </summary>
		protected internal void SetInternalSubset(string Value)
		{
			// Clears fIntEnts, fDefAttrs and both maps first, so old declarations never mix with
			// new ones. Without an owner document the text is only stored and the lists stay
			// empty. Example: Value "<!ENTITY a 'b'>" is parsed as "<!ENTITY a 'b'>]>", and the
			// re-read stores "<!ENTITY a 'b'>" again.
			bool tmpParsF;
			TElXMLCodec tmp;
			TElXMLStringCodec nEnc;
			int i;

			TElXMLDOMDocumentType _t = this;

			_t.ClearIntEntities();
			_t.ClearDefAttributes();
			object TempObject = fEntities;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			fEntities = (TElXMLDOMNamedNodeMap) TempObject;
			TempObject = fNotations;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			fNotations = (TElXMLDOMNamedNodeMap) TempObject;

			if ((Value != null ? Value.Length : 0) == 0)
			{
				fInternalSubset = System.String.Empty;
				return ;
			}

			if (fOwnerDocument == null)
			{
				// we just save data and will parse it later
				fInternalSubset = Value;
				return ;
			}
			
			if (fOwnerDocument.fParser == null)
			{
				// Records that this call created the parser, so only that parser is freed
				// afterwards.
				tmpParsF = true;
				fOwnerDocument.fParser = new TElXMLParser(_t.OwnerDocument, false, "", true);
			}
			else
				tmpParsF = false;
			
			nEnc = new TElXMLStringCodec();
			nEnc.Data = Value + "]>";
			tmp = fOwnerDocument.fEnc;
			// Saves the position in the current stream before the codec is swapped.
			i = (int) _t.Parser().LastPos;
			fOwnerDocument.fEnc = nEnc;
			_t.Parser().fDocEnc = nEnc;
			try
			{
				_t.Parser().sPos = 0L;
				_t.Parser().NextChar();
				// Parses from the start of the string codec; afterwards the position is reset so
				// the text can be read again raw up to the appended "]>".
				_t.ParseInternalSubset(7);
				_t.Parser().sPos = 0L;
				_t.Parser().NextChar();

				fInternalSubset = _t.Parser().UntilString("]>", false);
			}
			finally
			{
				fOwnerDocument.fEnc = tmp;
				_t.Parser().fDocEnc = tmp;
				TempObject = nEnc;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				nEnc = (TElXMLStringCodec) TempObject;
				// The old position is restored only when there was a codec to return to.
				if (tmp != null)
				{
					_t.Parser().sPos = i;
					_t.Parser().NextChar();
				}
				if (tmpParsF)
				{
					TempObject = fOwnerDocument.fParser;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					fOwnerDocument.fParser = (TElXMLParser) TempObject;
				}
			}
		}
		
		/// <summary> Frees memory allocated for internal Entities. </summary>
		protected internal void ClearIntEntities()
		{
			int i;

			// Resetting fEntityChars here starts the entity character limit anew for each subset.
			for (i = 0; i < fIntEnts.Count; i++)
			{
				((tRandomData) (fIntEnts[i])).Free();
				fIntEnts[i] = null;
			}
			fIntEnts.Clear();
			fEntityChars = 0;
		}
		
		/// <summary> Frees memory allocated for internal default attributes. </summary>
		protected internal void ClearDefAttributes()
		{
			int i;

			// Frees each default-attribute entry before clearing the list.
			for (i = 0; i < fDefAttrs.Count; i++)
			{
				((tRandomData2) (fDefAttrs[i])).Free();
				fDefAttrs[i] = null;
			}
			fDefAttrs.Clear();
		}
		
		/// <summary>
		/// Creates the map on first read. Reading the Entities property therefore allocates one
		/// even for an empty doctype.
		/// </summary>
		protected internal TElXMLDOMNamedNodeMap GetEntities()
		{
			TElXMLDOMDocumentType _t = this;
			if (fEntities == null)
			{
				fEntities = new TElXMLDOMNamedNodeMap(_t.OwnerDocument, this);
			}
			
			TElXMLDOMNamedNodeMap Result = fEntities;
			return Result;
		}
		
		protected internal TElXMLDOMNamedNodeMap GetNotations()
		{
			TElXMLDOMDocumentType _t = this;
			if (fNotations == null)
			{
				fNotations = new TElXMLDOMNamedNodeMap(_t.OwnerDocument, this);
			}
			
			TElXMLDOMNamedNodeMap Result = fNotations;
			return Result;
		}
		
		public override void  Destroy()
		{
			// Frees the lists, maps and id strings before the base teardown.
			TElXMLDOMDocumentType _t = this;
			
			_t.ClearIntEntities();
			object TempObject = fIntEnts;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			fIntEnts = (ArrayList) TempObject;
			_t.ClearDefAttributes();
			TempObject = fDefAttrs;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			fDefAttrs = (ArrayList) TempObject;
			TempObject = fEntities;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			fEntities = (TElXMLDOMNamedNodeMap) TempObject;
			TempObject = fNotations;
			SBUtils.__Global.FreeAndNil(ref TempObject);
			fNotations = (TElXMLDOMNamedNodeMap) TempObject;
			SBUtils.__Global.ReleaseString(ref fNodeName);
			SBUtils.__Global.ReleaseString(ref fPublicID);
			SBUtils.__Global.ReleaseString(ref fSystemID);

			base.Destroy();
		}

		/// <summary>
		/// Copies each fIntEnts and fDefAttrs entry into a new object, and deep-clones entity and
		/// notation nodes into aCloneOwner whatever Deep is. The subset text is copied as written,
		/// not parsed again, and fEntityChars starts at zero in the clone.
		/// </summary>
		public override TElXMLDOMNode CloneNode(bool Deep, TElXMLDOMDocument aCloneOwner)
		{
			TElXMLDOMDocumentType clone = new TElXMLDOMDocumentType(aCloneOwner);
			tRandomData edat;
			tRandomData2 ddat;
			int i;

			clone.fNodeName = fNodeName;
			for (i = 0; i < fIntEnts.Count; i++)
			{
				edat = new tRandomData();
				edat.s1 = ((tRandomData) (fIntEnts[i])).s1;
				edat.s2 = ((tRandomData) (fIntEnts[i])).s2;
				clone.fIntEnts.Add(edat);
			}
			for (i = 0; i < fDefAttrs.Count; i++)
			{
				ddat = new tRandomData2();
				ddat.s1 = ((tRandomData2) (fDefAttrs[i])).s1;
				ddat.s2 = ((tRandomData2) (fDefAttrs[i])).s2;
				ddat.s3 = ((tRandomData2) (fDefAttrs[i])).s3;
				clone.fDefAttrs.Add(ddat);
			}
			if (fEntities != null)
			{
				for (i = 0; i < fEntities.Count; i++)
					clone.Entities.Add(fEntities.get_ItemDefault(i).CloneNode(true, aCloneOwner));
			}
			if (fNotations != null)
			{
				for (i = 0; i < fNotations.Count; i++)
					clone.Notations.Add(fNotations.get_ItemDefault(i).CloneNode(true, aCloneOwner));
			}
			clone.fPublicID = fPublicID;
			clone.fSystemID = fSystemID;
			clone.fInternalSubset = fInternalSubset;

			TElXMLDOMNode Result = clone;
			return Result;
		}

		/// <summary> Parses declarations of an external DTD given as text. </summary>
		public void ResolveExternalDTD(string Value)
		{
			// Works like SetInternalSubset but clears nothing, so the external declarations are
			// added to those already held, and the text is not stored. A leading `<?xml ... ?>`
			// declaration is skipped. fOwnerDocument must be set.
			bool tmpParsF;
			TElXMLCodec tmp;
			TElXMLStringCodec nEnc;
			int i;
			object TempObject;

			TElXMLDOMDocumentType _t = this;

			if (fOwnerDocument.fParser == null)
			{
				tmpParsF = true;
				fOwnerDocument.fParser = new TElXMLParser(_t.OwnerDocument, false, "", true);
			}
			else
				tmpParsF = false;

			nEnc = new TElXMLStringCodec();
			nEnc.Data = Value + "]>";
			tmp = fOwnerDocument.fEnc;
			i = (int) _t.Parser().LastPos;
			fOwnerDocument.fEnc = nEnc;
			_t.Parser().fDocEnc = nEnc;
			try
			{
				_t.Parser().sPos = 0L;
				_t.Parser().NextChar();
				if (_t.Parser().CheckFor("<?xml"))
					_t.Parser().UntilStringSkip("?>");

				_t.ParseInternalSubset(7);
			}
			finally
			{
				fOwnerDocument.fEnc = tmp;
				_t.Parser().fDocEnc = tmp;
				TempObject = nEnc;
				SBUtils.__Global.FreeAndNil(ref TempObject);
				nEnc = (TElXMLStringCodec) TempObject;
				if (tmp != null)
				{
					_t.Parser().sPos = i;
					_t.Parser().NextChar();
				}
				if (tmpParsF)
				{
					TempObject = fOwnerDocument.fParser;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					fOwnerDocument.fParser = (TElXMLParser) TempObject;
				}
			}
		}
		
		/// <summary> Name property accessor redeclared. </summary>
		public string Name
		{
			get
			{
				return GetLocalName();
			}
			
		}
		
		/// <summary> Entities property accessor redeclared. </summary>
		public TElXMLDOMNamedNodeMap Entities
		{
			get
			{
                TElXMLDOMDocumentType _t = this;
                return _t.GetEntities();
			}
			
		}
		
		/// <summary> Notations property accessor redeclared. </summary>
		public TElXMLDOMNamedNodeMap Notations
		{
			get
			{
                TElXMLDOMDocumentType _t = this;
                return _t.GetNotations();
			}
			
		}
		
		/// <summary> PublicID property accessor redeclared. </summary>
		public string PublicID
		{
			get
			{
				return fPublicID;
			}
			
		}
		
		/// <summary> SystemID property accessor redeclared. </summary>
		public string SystemID
		{
			get
			{
				return fSystemID;
			}
			
		}
		
		/// <summary> InternalSubset property accessor redeclared. </summary>
		public string InternalSubset
		{
			get
			{
				return fInternalSubset;
			}
			
		}
		
		/// <summary>external ID inside either general or parameter entity definition</summary>
		public bool gek(TElXMLDOMEntity Ent)
		{
			// Reads the ExternalID that follows an entity name and stores its ids on Ent. Raises
			// when neither SYSTEM nor PUBLIC follows.
			string vstr;

            TElXMLDOMDocumentType _t = this;

			//   S
			//	   ('SYSTEM' S SystemLiteral | 'PUBLIC' S PubidLiteral S SystemLiteral)
			bool Result = true;
			vstr = null;
			try
			{
				_t.Parser().SkipBlank();
				if (_t.Parser().CheckFor("SYSTEM"))
				{
					_t.Parser().SkipBlank();
					if (!(_t.GetQuoted(ref vstr, true)))
					{
						return Result;
					}
					Ent.fSystemID = vstr;
				}
				else if (_t.Parser().CheckFor("PUBLIC"))
				{
					_t.Parser().SkipBlank();
					if (!(_t.GetQuoted(ref vstr, true)))
					{
						return Result;
					}
					Ent.fPublicID = vstr;
					_t.Parser().SkipBlank();
					if (!(_t.GetQuoted(ref vstr, true)))
					{
						return Result;
					}
					Ent.fSystemID = vstr;
				}
				else
				{
					_t.Parser().RaiseExc("TElXMLDOMDocumentType: external or public ID expected");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref vstr);
			}
			return Result;
		}
		
		/// <summary>choice contained inside the element definition</summary>
		public void  gel()
		{
			// Reads a choice or sequence after its '(' was consumed. The first separator fixes k
			// as '|' or ','. Every later separator must repeat it. Example "(a,b,c)": gem reads a,
			// k becomes ',', gem reads b, "," is expected, gem reads c, and ')' ends the loop.
			TElXMLDOMDocumentType _t = this;
			gem();
			
			char k;
			k = (char) 0;
			// This check also consumes the closing ')'.
			while (!(_t.Parser().CheckFor(")")))
			{
				while (_t.Parser().CheckFor("%"))
					_t.ParseParameterEntityReference();
				
				_t.Parser().SkipBlank();
				if (_t.Parser().CheckFor(")"))
				{
					//   choice ::= cp ( S? '|' S? cp )* S? ')'
					break;
				}
				
				if (k == 0)
				{
					if (_t.Parser().Last == '|' || _t.Parser().Last == ',')
						k = _t.Parser().Last;
					else
						_t.Parser().RaiseExc("TElXMLDOMDocumentType: \"|\" or \",\" expected");
					
					// Last only shows the separator, so NextChar consumes it.
					_t.Parser().NextChar();
				}
				else
					_t.Parser().ExpectString(new System.String(k, 1));
				
				gem();
			}
		}
		
		/// <summary>content element inside the choice</summary>
		public void  gem()
		{
			// Reads one content particle: a nested group through gel or a single name, then an
			// optional suffix that is ignored. The trailing blanks are skipped so gel sees the
			// separator or ')' directly.
			TElXMLDOMDocumentType _t = this;
			
			string s;

			s = null;
			
			try
			{
				//   S? ( Name | choice ) ( '?' | '*' | '+' )? S?
				_t.Parser().SkipBlank();
				//   cp ::= Name | choice
				while (_t.Parser().CheckFor("%"))
					_t.ParseParameterEntityReference();
				
				if (_t.Parser().CheckFor("("))
				{
					gel();
				}
				else
				{
					if (!(_t.Parser().GetNMtok(ref s)))
						_t.Parser().RaiseExc("TElXMLDOMDocumentType: name omitted");
				}
				
				
				// suffix
				if (_t.Parser().CheckFor("?"))
				{
				}
				else if (_t.Parser().CheckFor("*"))
				{
				}
				else if (_t.Parser().CheckFor("+"))
				{
				}
				_t.Parser().SkipBlank();
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
			}
		}
	}
}
