#region Using

using System;

#endregion

// Moved, text unchanged, out of SBOpenPGPImpl.cs: the SAML attribute glue object (named sbx200in by its callers).
// It stands in namespace GlueObjects so that it builds beside the public wrapper SAMLAttribute.
namespace nsoftware.SecureBlackbox.GlueObjects
{
	public class SAMLAttribute : sbx200hl
	{
		protected internal int statementIndex;
		protected internal string friendlyName;
		protected internal string values;
		protected internal string nameFormat;
		protected internal string name;
		
		public override sbx200hl i()
		{
			sbx200hl result = new SAMLAttribute();
			return result;
		}
		
		/// <summary>
		/// Copies through the public properties, so StatementIndex travels with the copy even
		/// though LoadFrom never sets it.
		/// </summary>
		public override void  j(sbx200hl source)
		{
			if (!(source is SAMLAttribute))
			{
				sbx200jo.c();
			}
			statementIndex = ((SAMLAttribute) source).StatementIndex;
			friendlyName = ((SAMLAttribute) source).FriendlyName;
			values = ((SAMLAttribute) source).Values;
			nameFormat = ((SAMLAttribute) source).NameFormat;
			name = ((SAMLAttribute) source).Name;
		}
		
		/// <summary>
		/// Copies the name, name format, friendly name and every value of a SAML attribute element
		/// into this object; StatementIndex is not touched.
		/// </summary>
		public void  LoadFrom(SBXMLSAMLCore.TElSAMLAttributeElement element, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			if (!(element is SBXMLSAMLCore.TElSAMLAttributeElement))
			{
				sbx200jo.c();
			}
			// An encrypted attribute is decrypted in place with the given handler before its names
			// and values are read, so the element passed in is changed by this call.
			if (element is SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)
			{
				((SBXMLSAMLCore.TElSAMLEncryptedAttributeElement) element).EncryptedElement.Handler = (SBXMLSAMLCore.TElSAMLSecurityHandler) handler;
				((SBXMLSAMLCore.TElSAMLEncryptedAttributeElement) element).Decrypt();
			}
			friendlyName = element.FriendlyName;
			nameFormat = element.NameFormat;
			name = element.Name;
			// Values is rebuilt from scratch, so an element with no values leaves it empty rather
			// than keeping earlier content.
			values = sbx200jo.i();
			int i;
			SBXMLSAMLCore.TElSAMLAttributeValue attributeValue;
			for (i = 0; i <= element.ValueCount - 1; i++)
			{
				attributeValue = element[i];
				// Each value becomes one "ContentType=...;Value=...\r\n" line, the same layout
				// SaveTo parses back. A value or content type holding ';', '=' or a line break
				// will not round-trip.
				values = values + "ContentType=" + attributeValue.ContentType + ";Value=" + attributeValue.Value + "\r\n";
			}
		}
		
		/// <summary>
		/// Writes the names back and appends one element value per line of Values; values already
		/// on the element are kept, so saving twice adds them twice.
		/// </summary>
		public void  SaveTo(SBXMLSAMLCore.TElSAMLAttributeElement element, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			element.FriendlyName = friendlyName;
			element.NameFormat = nameFormat;
			element.Name = name;
			int i, valueIndex;
			// Each line of values must hold exactly two ';'-separated fields, each a key=value
			// pair whose key is "ContentType" or "Value" in any case, in either order. Example:
			// "ContentType=text;Value=abc" sets both on one new value. Any other shape throws.
			string[] lines = sbx200ss.b(values);
			if (lines != null)
			{
				for (i = 0; i < lines.Length; i++)
				{
					// The value slot is added before its line is parsed, so the catch below
					// removes it again; a bad line therefore leaves no half-filled value behind,
					// though values added for earlier lines stay on the element.
					valueIndex = element.AddValue();
					try
					{
						string[] fields = sbx200jo.a(lines[i], ';', true);
						if ((fields != null ? fields.Length : 0) != 2)
						{
							throw new sbx200n(0x100004, "Invalid value");
						}
						string[] pair = sbx200jo.a(fields[0], '=', true);
						if ((pair != null ? pair.Length : 0) != 2)
						{
							throw new sbx200n(0x100004, "Invalid value");
						}
						if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])))
						{
							element[valueIndex].ContentType = pair[1];
						}
						else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
						{
							element[valueIndex].Value = pair[1];
						}
						else
						{
							throw new sbx200n(0x100004, "Invalid value");
						}
						pair = sbx200jo.a(fields[1], '=', true);
						if ((pair != null ? pair.Length : 0) != 2)
						{
							throw new sbx200n(0x100004, "Invalid value");
						}
						if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])))
						{
							element[valueIndex].ContentType = pair[1];
						}
						else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
						{
							element[valueIndex].Value = pair[1];
						}
						else
						{
							throw new sbx200n(0x100004, "Invalid value");
						}
					}
					catch (System.Exception)
					{
						// The exception is rethrown after the cleanup, so the caller still sees
						// the parse failure for the offending line.
						element.RemoveValue(valueIndex);
						throw;
					}
				}
			}
		}
		
		public int GetStatementIndex()
		{
			int result = statementIndex;
			return result;
		}

        public void SetStatementIndex(int value)
		{
			statementIndex = value;
		}
		
		public string GetFriendlyName()
		{
			string result = friendlyName;
			return result;
		}

        public void SetFriendlyName(string value)
		{
			friendlyName = value;
		}
		
		public string GetValues()
		{
			string result = values;
			return result;
		}

        public void SetValues(string value)
		{
			values = value;
		}
		
		public string GetNameFormat()
		{
			string result = nameFormat;
			return result;
		}

        public void SetNameFormat(string value)
		{
			nameFormat = value;
		}
		
		public string GetName()
		{
			string result = name;
			return result;
		}

        public void SetName(string value)
		{
			name = value;
		}
		
		public SAMLAttribute()
		{
			// A StatementIndex of -1 means no parent statement has been assigned.
			statementIndex = - 1;
			friendlyName = "";
			values = "";
			nameFormat = "";
			name = "";
		}
		
		public override void  cj()
		{
			base.cj();
		}
		/// <summary>
		/// Allows to specify the index by which the parent statement can be accessed in the list of its siblings.
		/// </summary>
		public int StatementIndex
		{
			get
			{
				return GetStatementIndex();
			}
			set
			{
				SetStatementIndex(value);
			}			
		}
		public string FriendlyName
		{
			get
			{
				return GetFriendlyName();
			}
			
			set
			{
				SetFriendlyName(value);
			}
			
		}
		public string Values
		{
			get
			{
				return GetValues();
			}
			
			set
			{
				SetValues(value);
			}
			
		}
		public string NameFormat
		{
			get
			{
				return GetNameFormat();
			}
			
			set
			{
				SetNameFormat(value);
			}
			
		}
		public string Name
		{
			get
			{
				return GetName();
			}
			
			set
			{
				SetName(value);
			}
			
		}
	}
}
