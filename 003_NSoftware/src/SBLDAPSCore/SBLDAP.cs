/*
 * Turns LDAP filter strings into ASN.1 tag trees, peeks at raw response bytes to find their
 * operation type, and wraps decoded responses and an outgoing simple bind request as
 * TElLDAPMessage subclasses. PutFilterList walks a parenthesised filter, using FindRightParen to
 * find each group's end and the character-class helpers to classify its first character. Leaf
 * items go to PutSimpleFilter, which hands wildcard values to PutSubstringFilter and SplitValue.
 * '&', '|' and '!' groups add a constructed tag and recurse into it. The response classes first
 * call LoadFromBuffer and then read the FCode and FOpTag it leaves behind; each Destroy frees the
 * objects the class owns before calling base.Destroy.
 */
using System;
using SBUtils;
using SBASN1Tree;
using SBStringList;

namespace SBLDAPSCore
{

    #region Rubbish For C# Port
    public partial class __Global
    {
        #region Constants

        public const TSBLDAPScope scBase      		= TSBLDAPScope.scBase; // The base object
        public const TSBLDAPScope scOneLevel    	= TSBLDAPScope.scOneLevel; // The level of objects subordinate to the base
        public const TSBLDAPScope scSubTree		    = TSBLDAPScope.scSubTree; // All objects subordinate to the base in any level
        
        public const TSBLDAPModifyOperation moNone      = TSBLDAPModifyOperation.moNone; // The attribute modification operation wasn't yet intiated
        public const TSBLDAPModifyOperation moAdd       = TSBLDAPModifyOperation.moAdd; // The attribute modification operation is - add
        public const TSBLDAPModifyOperation moDelete    = TSBLDAPModifyOperation.moDelete; // The attribute modification operation is - delete
        public const TSBLDAPModifyOperation moReplace   = TSBLDAPModifyOperation.moReplace; // The attribute modification operation is - replace


		public const string SInternalError = "Internal error: %s";
		public const string SServerError = "Server returned error %d";
		public const string SWrongResponse = "Wrong server response message";
		public const string SNotImplemented = "Not implemented";
		public const string SWrongParameter = "Invalid function parameter";
		public const string SInvalidFilterString = "Invalid filter string";
		public const string SInvalidFilterSequence = "Invalid filters sequence";
		public const string SInvalidLdapUrl = "Invalid LDAP URL %s";
		public const string SBindError = "Bind operation failed";
        public const string SSASLError = "SASL error";
        public const string SWrongMessageError = "Wrong message content";
        public const string SCustomFilter = "---";

	    /// <summary>
	    /// Request and response codes are the full BER identifier bytes of the LDAP protocol
	    /// operations, not bare tag numbers. For example, 96 (0x60) is application-constructed 0
	    /// and 66 (0x42) is application-primitive 2. Filter codes are context tags: 160 (0xA0) is
	    /// constructed [0], while 135 (0x87) for present and 128..130 for substring parts are
	    /// primitive. The three substring codes share values with the three extensible-match part
	    /// codes.
	    /// </summary>
	    public const int
            SB_LDAP_VERSION = 3,
		    SB_LDAP_UNKNOWN = -1,
		    SB_LDAP_REQ_BIND = 96,
		    SB_LDAP_REQ_UNBIND = 66,
		    SB_LDAP_REQ_SEARCH = 99,
		    SB_LDAP_REQ_MODIFY = 102,
		    SB_LDAP_REQ_ADD = 104,
		    SB_LDAP_REQ_DELETE = 74,
		    SB_LDAP_REQ_MODDN = 108,
		    SB_LDAP_REQ_MODRDN = SB_LDAP_REQ_MODDN,
		    SB_LDAP_REQ_RENAME = SB_LDAP_REQ_MODDN,
		    SB_LDAP_REQ_COMPARE = 110,
		    SB_LDAP_REQ_ABANDON = 80,
		    SB_LDAP_REQ_EXTENDED = 119,

		    SB_LDAP_RES_BIND = 97,
		    SB_LDAP_RES_SEARCH_ENTRY = 100,
		    SB_LDAP_RES_SEARCH_REFERENCE = 115,
		    SB_LDAP_RES_SEARCH_RESULT = 101,
		    SB_LDAP_RES_MODIFY = 103,
		    SB_LDAP_RES_ADD = 105,
		    SB_LDAP_RES_DELETE = 107,
		    SB_LDAP_RES_MODDN = 109,
		    SB_LDAP_RES_MODRDN = SB_LDAP_RES_MODDN,
		    SB_LDAP_RES_RENAME = SB_LDAP_RES_MODDN,
		    SB_LDAP_RES_COMPARE = 111,
		    SB_LDAP_RES_EXTENDED = 120,
		    SB_LDAP_RES_INTERMEDIATE = 121,

		    LDAP_FILTER_AND = 160,
		    LDAP_FILTER_OR = 161,
		    LDAP_FILTER_NOT = 162,
		    LDAP_FILTER_EQUALITY = 163,
		    LDAP_FILTER_SUBSTRINGS = 164,
		    LDAP_FILTER_GE = 165,
		    LDAP_FILTER_LE = 166,
		    LDAP_FILTER_PRESENT = 135,
		    LDAP_FILTER_APPROX = 168,

		    LDAP_FILTER_EXT = 169,
		    LDAP_FILTER_EXT_OID = 129,
		    LDAP_FILTER_EXT_TYPE = 130,
		    LDAP_FILTER_EXT_VALUE = 131,
		    LDAP_FILTER_EXT_DNATTRS = 132,

		    LDAP_SUBSTRING_INITIAL = 128,
		    LDAP_SUBSTRING_ANY = 129,
		    LDAP_SUBSTRING_FINAL = 130;

	    /// <summary>
	    /// Codes 0..80 follow the LDAP resultCode numbering. In this file, 81..86 are raised
	    /// through EElLDAPSClientError for failures detected locally. The SB_LDAP_SOURCE_* values
	    /// form a separate numbering and reuse 1..10.
	    /// </summary>
	    public const int
		    SB_LDAP_RESULT_SUCCESS = 0,
		    SB_LDAP_RESULT_OPERATIONS_ERROR = 1,
		    SB_LDAP_RESULT_PROTOCOL_ERROR = 2,
		    SB_LDAP_RESULT_TIME_LIMIT = 3,
		    SB_LDAP_RESULT_SIZE_LIMIT = 4,
		    SB_LDAP_RESULT_COMPARE_FALSE = 5,
		    SB_LDAP_RESULT_COMPARE_TRUE = 6,
		    SB_LDAP_RESULT_AUTH_METHOD_NOT_SUPPORTED = 7,
		    SB_LDAP_RESULT_STRONGER_AUTH_REQUIRED = 8,
            SB_LDAP_RESULT_REFERRAL = 10,
		    SB_LDAP_RESULT_ADMIN_LIMIT = 11,
		    SB_LDAP_RESULT_UNAVALIABLE_CRITICAL_EXTENSION = 12,
		    SB_LDAP_RESULT_CONFIDENTIALITY_REQUIRED = 13,
		    SB_LDAP_RESULT_SASL_BIND_IN_PROGRESS = 14,
            SB_LDAP_RESULT_NO_SUCH_ATTRIBUTE = 16,
		    SB_LDAP_RESULT_UNDEFINED_ATTRIBUTE_TYPE = 17,
		    SB_LDAP_RESULT_INAPPROPRIATE_MATCHING = 18,
		    SB_LDAP_RESULT_CONSTRAINT_VIOLATION = 19,
		    SB_LDAP_RESULT_ATTRIBUTE_OR_VALUE_EXISTS = 20,
		    SB_LDAP_RESULT_INVALID_ATTRIBUTE_SYNTAX = 21,

		    SB_LDAP_RESULT_NO_SUCH_OBJECT = 32,
		    SB_LDAP_RESULT_ALIAS_PROBLEM = 33,
		    SB_LDAP_RESULT_INVALID_DN_SYNTAX = 34,
		    SB_LDAP_RESULT_ALIAS_DEREFERENCING_PROBLEM = 36,

		    SB_LDAP_RESULT_INAPPROPRIATE_AUTHENTICATION = 48,
		    SB_LDAP_RESULT_INVALID_CREDENTIALS = 49,
		    SB_LDAP_RESULT_INSUFFICIENT_ACCESS_RIGHTS = 50,
		    SB_LDAP_RESULT_BUSY = 51,
		    SB_LDAP_RESULT_UNAVAILABLE = 52,
		    SB_LDAP_RESULT_UNWILLING_TO_PERFORM = 53,
		    SB_LDAP_RESULT_LOOP_DETECT = 54,

		    SB_LDAP_RESULT_NAMING_VIOLATION = 64,
		    SB_LDAP_RESULT_OBJECT_CLASS_VIOLATION = 65,
		    SB_LDAP_RESULT_NOT_ALLOWED_ON_NON_LEAF = 66,
		    SB_LDAP_RESULT_NOT_ALLOWED_ON_RDN = 67,
		    SB_LDAP_RESULT_ENTRY_ALREADY_EXISTS = 68,
		    SB_LDAP_RESULT_OBJECT_CLASS_MODS_PROHIBITED = 69,
		    SB_LDAP_RESULT_AFFECTS_MULTIPLE_DSAS = 71,

		    SB_LDAP_RESULT_OTHER = 80,
		    SB_LDAP_ERROR_INTERNAL = 81,
		    SB_LDAP_ERROR_WRONG_MESSAGE = 82,
		    SB_LDAP_ERROR_WRONG_RESPONSE = 83,
		    SB_LDAP_ERROR_WRONG_LDAP_URL = 84,
		    SB_LDAP_ERROR_SERVER_ERROR = 85,
            SB_LDAP_ERROR_AUTH_ERROR = 86,
		    SB_LDAP_SOURCE_BIND = 1,
		    SB_LDAP_SOURCE_SEARCH = 2,
		    SB_LDAP_SOURCE_SEARCH_FILTER = 3,
		    SB_LDAP_SOURCE_FILTER_SEQUENCE = 4,
		    SB_LDAP_SOURCE_GET_RESPONSE = 5,
		    SB_LDAP_SOURCE_SASL = 6,
		    SB_LDAP_SOURCE_DELETE = 8,
            SB_LDAP_SOURCE_ADD = 9,
            SB_LDAP_SOURCE_MODIFY = 10;


        #endregion
        /// <summary>
        /// Builds a partial attribute holding a single value. The text is turned into bytes with
        /// BytesOfString, whereas filter and bind values in this file go through StrToUTF8.
        /// </summary>
        public static TElLDAPPartialAttribute AttrFromString(string Type_, string Value, TSBLDAPModifyOperation Operation = TSBLDAPModifyOperation.moNone)
        {
            TElLDAPPartialAttribute result = new TElLDAPPartialAttribute(Type_, Operation);
            result.Add(SBUtils.__Global.BytesOfString(Value));
            return result;
        }

        /// <summary>
        /// Same as AttrFromString, but the byte array is added as given, with no conversion.
        /// </summary>
        public static TElLDAPPartialAttribute AttrFromBuffer(string Type_, byte[] Value, TSBLDAPModifyOperation Operation = TSBLDAPModifyOperation.moNone)
        {
            TElLDAPPartialAttribute result = new TElLDAPPartialAttribute(Type_, Operation);
            result.Add(Value);
            return result;
        }

        /// <summary>
        /// Parses one "type op value" item without its parentheses and appends the matching filter
        /// tag to Tag. The character just before the first '=' selects the operator. For
        /// "cn&gt;=5", '=' is at index 3 and s[2] is '&gt;', so Type_ is "cn", Value is "5" and a
        /// GE tag is built. For "cn=5", the type keeps all characters up to '=' and the value
        /// decides between present, equality and substrings.
        /// </summary>
        public static void PutSimpleFilter(ref TElASN1ConstrainedTag Tag, string s)
        {
            TElASN1ConstrainedTag ContentTag;
            TElASN1SimpleTag ElementTag;
            int TagId;
            string Type_, Value;

            // Only the first '=' counts, so any later '=' characters stay inside Value.
            int TagId_p = s.IndexOf('=');
            if (TagId_p < 0)
                throw new EElLDAPSFilterError(SInvalidFilterString);
            else
                TagId = TagId_p;

            Value = SBStrUtils.__Global.StringSubstring(s, TagId + 1, s.Length - TagId - 1);
            // From here TagId_p indexes the character before '='. When it is an operator
            // character, that character is left out of Type_.
            TagId_p = TagId_p-1;
            if (s[TagId_p] == '<' || s[TagId_p] == '>' || s[TagId_p] == '~' || s[TagId_p] == ':')
                Type_ = SBStrUtils.__Global.StringSubstring(s, 0, TagId_p - 0);
            else
                Type_ = SBStrUtils.__Global.StringSubstring(s, 0, (TagId_p - 0) + 1);

            // An item with nothing on one side of the operator, such as "cn=", is rejected before
            // any tag is added.
            if ((Type_ == "") || (Value == ""))
				throw new EElLDAPSFilterError(SInvalidFilterString);

            switch (s[TagId_p])
		    {
			    case '<' :                              { TagId = LDAP_FILTER_LE; break; }
			    case '>' :                              { TagId = LDAP_FILTER_GE; break; }
			    case '~' :                              { TagId = LDAP_FILTER_APPROX; break; }
			    // Extensible-match items, where ':' precedes '=', are refused rather than encoded.
			    case ':' :                              { throw new EElLDAPSFilterError(SNotImplemented); }
			    default:
				    {
					    // A value of exactly "*" means presence. This is encoded as one primitive
					    // tag 135 whose content is just the attribute name, with no value child.
					    if (Value == "*")
					    {
						    TagId = LDAP_FILTER_PRESENT;

						    try
						    {
							    ElementTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
							    ElementTag.TagId = (byte)TagId;
							    ElementTag.Content = SBUtils.__Global.BytesOfString(Type_);
						    }
						    catch (Exception E)
						    {
							    // When DefaultExceptionHandler returns true the original exception
							    // propagates. Otherwise it is wrapped in EElLDAPSFilterError with
							    // the message appended.
							    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								    throw;
							    else
								    throw new EElLDAPSFilterError(SInternalError + E.Message);
						    }
					    }
					    else if (Value.IndexOf('*') == -1)
						    TagId = LDAP_FILTER_EQUALITY;
					    else
					    {
						    // PutSubstringFilter adds the whole substrings tag itself. TagId stays
						    // LDAP_FILTER_SUBSTRINGS, so the block below does not add a second
						    // tag.
						    TagId = LDAP_FILTER_SUBSTRINGS;
						    PutSubstringFilter(ref Tag, TagId, Type_, Value);
					    }

                        break;
				    }
		    }

            // The four comparison kinds share one layout: a constructed tag with two OCTET STRING
            // (tag 4) children, attribute name first and assertion value second. The name goes
            // through BytesOfString and the value through StrToUTF8.
            if (TagId==LDAP_FILTER_LE || TagId==LDAP_FILTER_GE || TagId==LDAP_FILTER_APPROX || TagId==LDAP_FILTER_EQUALITY)
		    {
			    try
			    {
				    ContentTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				    ContentTag.TagId = (byte)TagId;

				    ElementTag = (TElASN1SimpleTag)ContentTag.GetField(ContentTag.AddField(false));
				    ElementTag.TagId = 4;
				    ElementTag.Content = SBUtils.__Global.BytesOfString(Type_);

				    ElementTag = (TElASN1SimpleTag)ContentTag.GetField(ContentTag.AddField(false));
				    ElementTag.TagId = 4;
				    ElementTag.Content = SBStrUtils.__Global.StrToUTF8(Value);
			    }
			    catch (Exception E)
			    {
				    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					    throw;
				    else
					    throw new EElLDAPSFilterError(SInternalError + E.Message);
			    }
		    }

		    Type_ = "";
		    Value = "";
        }

        /// <summary>
        /// Appends a constructed TagId tag holding the attribute name and a SEQUENCE (48) of
        /// substring parts taken from Value. Non-'*' tokens become parts: the first token is
        /// INITIAL, the last is FINAL and any token between is ANY. For example, "ab*cd*ef" splits
        /// to ab,*,cd,*,ef and yields initial "ab", any "cd" and final "ef". "*ab" yields only
        /// final "ab". "ab*" yields only initial "ab".
        /// </summary>
        public static void PutSubstringFilter(ref TElASN1ConstrainedTag Tag, int TagId, string Type_, string Value)
        {
            TElASN1ConstrainedTag FilterTag, FilterSeqTag;
            TElASN1SimpleTag ElementTag;
            TElStringList List = null;
            int I;
            string Last;

            try
            {
                FilterTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                FilterTag.TagId = (byte)TagId;

                ElementTag = (TElASN1SimpleTag)FilterTag.GetField(FilterTag.AddField(false));
                ElementTag.TagId = 4;
                ElementTag.Content = SBUtils.__Global.BytesOfString(Type_);

                FilterSeqTag = (TElASN1ConstrainedTag)FilterTag.GetField(FilterTag.AddField(true));
                FilterSeqTag.TagId = 48;

                try
                {
                    List = new TElStringList();
				    SplitValue(ref List, Value);
                    Last = "";

                    for (I = 0; I <= (List.Count - 1); I ++)
                    {
					    // A single '*' only separates parts and adds nothing. Two '*' tokens in a
					    // row add an empty ANY part, so "a**b" yields initial "a", an empty any,
					    // and final "b".
					    if (List[I] == "*")
					    {
						    if (Last == "*")
						    {
							    ElementTag = (TElASN1SimpleTag)FilterSeqTag.GetField(FilterSeqTag.AddField(false));
							    ElementTag.TagId = LDAP_SUBSTRING_ANY;
							    ElementTag.Content = SBUtils.__Global.EmptyArray();
						    }
					    }
					    else
					    {
						    ElementTag = (TElASN1SimpleTag)FilterSeqTag.GetField(FilterSeqTag.AddField(false));
						    // Position is judged by token index in List, with '*' tokens counted.
						    // A text token at index 0 can only be preceded by nothing, and a text
						    // token at the last index can only be followed by nothing.
						    if (I == 0)
							    ElementTag.TagId = LDAP_SUBSTRING_INITIAL;
						    else if (I < List.Count - 1)
							    ElementTag.TagId = LDAP_SUBSTRING_ANY;
						    else
							    ElementTag.TagId = LDAP_SUBSTRING_FINAL;

						    ElementTag.Content = SBStrUtils.__Global.StrToUTF8(List[I]);
					    }

					    Last = List[I];
                    }
                }
                finally
                {
                    // FreeAndNil takes an object by reference, so the list goes through an
                    // object-typed temporary and is copied back.
                    object tempObject = List;
                    SBUtils.__Global.FreeAndNil(ref tempObject);
                    List = (TElStringList)tempObject;
                    Last = "";
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                    throw;
                else
                    throw new EElLDAPSFilterError(SInternalError + E.Message);
            }

        }

        /// <summary>
        /// Appends tokens of s to List without clearing it first. Each '*' becomes its own "*"
        /// entry, and each run of other characters becomes one entry. For example, "a*bc*" gives
        /// "a", "*", "bc", "*". An empty s adds nothing.
        /// </summary>
        public static void SplitValue(ref TElStringList List, string s)
        {
            int I;
            string Buf = "";

            // The loop counts from 1 and indexes with I - 1, so every character from s[0] to the
            // last one is visited.
            for (I = 1; I <= s.Length; I ++)
				if (s[I - 1] == '*')
				{
					if (Buf != "")
					{
						List.Add(Buf);
						Buf = "";
					}
					List.Add("*");
				}
				else
					Buf = Buf + s[I - 1];

            // Flushes the trailing run of text, which no '*' has closed.
            if (Buf != "")
                List.Add(Buf);

            Buf = "";
        }

        /// <summary>
        /// Scans s for parenthesised groups and appends one tag per group to Tag. Characters
        /// outside groups are skipped one at a time. A group starting with a letter or digit is a
        /// leaf for PutSimpleFilter. A group starting with '&amp;', '|' or '!' gets a constructed
        /// tag, and its remaining text, a list of groups, is parsed into that tag. For example,
        /// "(&amp;(cn=a)(sn=b))" gives an AND tag with two equality children.
        /// </summary>
        public static void PutFilterList(ref TElASN1ConstrainedTag Tag, string s)
        {
            TElASN1ConstrainedTag NewTag;
            int Index, TagLen, TagId;
            string Filter = null;

	        Index = 0;
            while (Index < s.Length)
            {
                if (s[Index] == '(')
                {
                    // FindRightParen returns the index of the matching ')'. Subtracting Index + 1
                    // turns this into the length of the text between the parentheses.
                    TagLen = FindRightParen(s, Index + 1);
                    TagLen = TagLen - Index - 1;
                    Filter = SBStrUtils.__Global.StringSubstring(s, Index + 1, TagLen);
                    // This moves Index onto the closing ')'. The next pass then steps past it in
                    // the else branch.
                    Index += TagLen + 1;

                    // A leaf must begin with an ASCII letter or digit. Anything else that is not
                    // one of the three operator characters raises SInvalidFilterString.
                    switch (IsAlnum(Filter[0]))
                    {
                        case true:
                            PutSimpleFilter(ref Tag, Filter);
                            break;
                        case false:
                            #region switch (Filter[0])
                            switch (Filter[0])
                            {
                                case '&':
                                    TagId = LDAP_FILTER_AND;
                    break;
                                case '|':
                                    TagId = LDAP_FILTER_OR;
                    break;
                                case '!':
                                    TagId = LDAP_FILTER_NOT;
                    break;
                                default:
					                throw new EElLDAPSFilterError(SInvalidFilterString);
                            }
                            #endregion

                            try
                            {
                                NewTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                                NewTag.TagId = (byte)TagId;
                            }
                            catch (Exception E)
			                {
				                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					                throw;
				                else
					                throw new EElLDAPSFilterError(SInternalError + E.Message);
			                }

                            // Drops the operator character so the recursive call sees only the
                            // nested groups, such as "(cn=a)(sn=b)".
                            Filter = Filter.Remove(0, 1);

				            PutFilterList(ref NewTag, Filter);
                            break;
                    }
                }
                else
                    Index = Index + 1;
            }

	        SBUtils.__Global.ReleaseString(ref Filter);
        }

        /// <summary>
        /// Compares the low byte of c with 48..57, the codes of '0'..'9'. The other class tests
        /// below work the same way with their own code ranges.
        /// </summary>
        public static bool IsDigit(char c)
        {
            bool result = ((byte)c >= 48) && ((byte)c <= 57);
            return result;
        }

        public static bool IsHexLower(char c)
        {
            bool result = ((byte)c >= 97) && ((byte)c <= 102);
            return result;
        }

        public static bool IsHexUpper(char c)
        {
            bool result = ((byte)c >= 65) && ((byte)c <= 70);
            return result;
        }

        public static bool IsHex(char c)
        {
            bool result = IsDigit(c) || IsHexLower(c) || IsHexUpper(c);
	        return result;
        }

        public static bool IsLower(char c)
        {
            bool result = ((byte)c >= 97) && ((byte)c <= 122);
	        return result;
        }

        public static bool IsUpper(char c)
        {
            bool result = ((byte)c >= 65) && ((byte)c <= 90);
	        return result;
        }

        public static bool IsAlpha(char c)
        {
            bool result = IsLower(c) || IsUpper(c);
	        return result;
        }

        public static bool IsAlnum(char c)
        {
            bool result = IsAlpha(c) || IsDigit(c);
	        return result;
        }

        public static bool IsLdh(char c)
        {
            bool result = IsAlnum(c) || c == '-';
	        return result;
        }

        /// <summary>
        /// Only space, CR and LF count; tab does not.
        /// </summary>
        public static bool IsSpace(char c)
        {
            bool result = (c == ' ') || (c == '\r') || (c == '\n');
	        return result;
        }

        /// <summary>
        /// Returns the value 0..15 of a hex digit, or -1 for any other character. For example, 'c'
        /// gives 99 + 10 - 97 = 12.
        /// </summary>
        public static int Hex2Value(char c)
        {
            int result = 0;
	        if (IsDigit(c))
		        result = c - '0';
	        else if (IsHexUpper(c))
		        result = c + 10 - 'A';
	        else if (IsHexLower(c))
		        result = c + 10 - 'a';
	        else
		        result = -1;

	        return result;
        }

        /// <summary>
        /// Checks that Buf starts a BER SEQUENCE, whose byte 0 equals '0' (0x30), and returns how
        /// many bytes its length field takes, including byte 1. A short-form length below 0x80
        /// gives 1. Long forms 0x81..0x84 give 2..5; for example, 0x82 means the 0x82 byte plus two
        /// length bytes, which is 3. Lengths with more than four length bytes are rejected.
        /// </summary>
        public static int GetMessageLenSize(ref byte[] Buf, int Size)
        {
            int result = -1;
	        if (Size < 2 || Buf[0] != '0' || Buf[1] > 0x84)
		        throw new EElLDAPSClientError(SB_LDAP_ERROR_WRONG_MESSAGE, SWrongMessageError);

	        switch (Buf[1])
	        {
		        default:
			        {
				        result = 1;
				        break;
			        }
		        case 0x81:
			        {
				        result = 2;
				        break;
			        }
		        case 0x82:
			        {
				        result = 3;
				        break;
			        }
		        case 0x83:
			        {
				        result = 4;
				        break;
			        }
		        case 0x84:
			        {
				        result = 5;
				        break;

			        }
	        }

	        return result;
        }


        /// <summary>
        /// Reads the protocol-operation tag byte of an LDAP message without decoding it. Pos first
        /// lands on the length byte of the messageID INTEGER, then jumps past that integer onto the
        /// operation tag. For example, in 30 0C 02 01 05 61, the length size is 1, Pos is 3, Buf[3]
        /// is 1, Pos becomes 5, and Buf[5] is 0x61 (97, bind response). The messageID length is
        /// taken as a single short-form byte.
        /// </summary>
        public static int GetMessageType(ref byte[] Buf, int Size)
        {
            int result, Pos;
	        Pos = 2 + GetMessageLenSize(ref Buf, Size);
	        if (Size < Pos)
		        throw new EElLDAPSClientError(SB_LDAP_ERROR_WRONG_MESSAGE, SWrongMessageError);

	        result = Buf[Pos];
	        Pos = Pos + result + 1;
	        if (Size < Pos)
		        throw new EElLDAPSClientError(SB_LDAP_ERROR_WRONG_MESSAGE, SWrongMessageError);

	        result = Buf[Pos];

	        return result;
        }

        /// <summary>
        /// Which steps run depends on two global flags: resizing to an empty array and/or setting
        /// the caller's reference to null. With neither flag set, the array is left as it is. Only
        /// the caller's reference changes here; the attribute objects are not freed.
        /// </summary>
        public static void ReleaseAttributes(ref TElLDAPPartialAttribute[] aAttrs)
        {
	        if (aAttrs != null)
	        {
		        if ((SBUtils.__Global.DisposeArraysOnRelease) && (SBUtils.__Global.UseArrayResize))
                    Array.Resize(ref aAttrs, 0);

                if (SBUtils.__Global.NullizeArraysOnRelease)
			        aAttrs = null;
	        }
        }

        #region " Private support routines"

        /// <summary>
        /// Offset points just past an opening '(', so depth starts at 1. The result is the index of
        /// the ')' that brings depth to zero; for s = "(a(b))" with Offset 1, that is 5.
        /// Parentheses inside values are counted like any others. Running off the end without a
        /// match raises SInvalidFilterString.
        /// </summary>
        internal static int FindRightParen(string s, int Offset)
	    {
		    int I;
		    int Depth = 1;
            for (I = Offset; I <= (s.Length - 1); I++)
		    {
			    if (s[I] == '(')
				    Depth = Depth + 1;
			    else if (s[I] == ')')
				    Depth = Depth - 1;

			    if (Depth == 0)
                {
				    return I;
                }
		    }

		    throw new EElLDAPSFilterError(SInvalidFilterString);
	    }
        #endregion


        public __Global()
		{
		}
    }
    #endregion

    #region " TElLDAPBindResponseMessage "

    /// <summary>
    /// Decodes a bind response. Its LDAPResult fields are kept in FLDAPResult, and the optional
    /// server SASL credentials are kept as a string.
    /// </summary>
    internal class TElLDAPBindResponseMessage : TElLDAPMessage
    {
        /// <summary>
        /// Built in the constructor and freed in Destroy. All result getters below read through it.
        /// </summary>
        TElLDAPResult FLDAPResult;
        string FServerSaslCreds;

        private int GetResultCode()
        {
            int result = FLDAPResult.ResultCode;
            return result;
        }
        private string GetMatchedDN()
        {
            string result = FLDAPResult.MatchedDN;
            return result;
        }
        private string GetDiagnosticMessage()
        {
            string result = FLDAPResult.DiagnosticMessage;
            return result;
        }
        private TElStringList GetReferal()
        {
            TElStringList result = FLDAPResult.Referal;
            return result;
        }
        private bool GetHasReferal()
        {
            bool result = FLDAPResult.HasReferal;
            return result;
        }
        private bool GetSuccess()             
        {
            bool result = FLDAPResult.Success;
            return result;
        }

        /// <summary>
        /// Rejects any message whose operation code is not 97. FOpTag is then read as a constructed
        /// tag, both for the LDAPResult and for the credentials field.
        /// </summary>
        public TElLDAPBindResponseMessage(ref byte[] Buf, int StartIndex, int Size)
        {
	        LoadFromBuffer(ref Buf, StartIndex, Size);

	        if (FCode != __Global.SB_LDAP_RES_BIND)
                throw new EElLDAPSClientError(__Global.SB_LDAP_ERROR_WRONG_MESSAGE, __Global.SWrongMessageError);

            TElASN1ConstrainedTag tag = (TElASN1ConstrainedTag)FOpTag;

            FLDAPResult = new TElLDAPResult(ref tag);
	        int pos;
	        // The credentials field follows resultCode, matchedDN and diagnosticMessage at index
	        // 3. It moves to index 4 when a referral field sits before it.
	        if (FLDAPResult.HasReferal)
		        pos = 4;
	        else
		        pos = 3;

	        try
	        {
                TElASN1ConstrainedTag tag2 = (TElASN1ConstrainedTag)FOpTag;
                TElASN1SimpleTag tag1 = (TElASN1SimpleTag)tag2.GetField(pos);
		        // The credentials tag is context-primitive [7], which is byte 135 and the same
		        // value as LDAP_FILTER_PRESENT. Any other tag at that position leaves
		        // FServerSaslCreds unset.
		        if ((tag1 != null) && (tag1.CheckType(__Global.LDAP_FILTER_PRESENT, false)))
			        FServerSaslCreds = SBUtils.__Global.StringOfBytes(tag1.Content);
	        }
	        catch (Exception E)
	        {
		        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) 
                    throw;
		        else 
                    throw new EElLDAPSClientError(__Global.SB_LDAP_ERROR_INTERNAL, __Global.SInternalError, E.Message);
	        }
        }

        /// <summary>
        /// Frees the owned result object before base.Destroy, and leaves the field null.
        /// </summary>
        public override void Destroy()
        {
            object tempObject = FLDAPResult;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FLDAPResult = (TElLDAPResult)tempObject;
            base.Destroy();
        }

        public int ResultCode { get { return GetResultCode(); } }
        public string MatchedDN { get { return GetMatchedDN(); } }
        public string DiagnosticMessage { get { return GetDiagnosticMessage(); } }
        public TElStringList Referal { get { return GetReferal(); } }
        public bool HasReferal { get { return GetHasReferal(); } }
        public bool Success { get { return GetSuccess(); } }
        public string ServerSaslCreds { get { return FServerSaslCreds; } }
    }
    #endregion

    #region " TElLDAPResultMessage "

    /// <summary>
    /// Wraps any response whose operation body is a plain LDAPResult. No check on FCode is made, so
    /// the caller must choose this class only for such messages.
    /// </summary>
    public class TElLDAPResultMessage : TElLDAPMessage
    {
        #region PrivateVariable
        TElLDAPResult FLDAPResult;
        #endregion

        #region priv.Methods
        private int GetResultCode()
        {
            int result = FLDAPResult.ResultCode;
            return result;
        }
        private string GetMatchedDN()
        {
            string result = FLDAPResult.MatchedDN;
            return result;
        }
        private string GetDiagnosticMessage()
        {
            string result = FLDAPResult.DiagnosticMessage;
            return result;
        }
        private TElStringList GetReferal()
        {
            TElStringList result = FLDAPResult.Referal;
            return result;
        }
        private bool GetHasReferal()
        {
            bool result = FLDAPResult.HasReferal;
            return result;
        }
        private bool GetSuccess()
        {
            bool result = FLDAPResult.Success;
            return result;
        }
        #endregion
        #region Templates
        /// <summary>
        /// LoadFromBuffer must run first, because TElLDAPResult is built from the FOpTag it fills
        /// in.
        /// </summary>
        public TElLDAPResultMessage(ref byte[] Buf, int StartIndex, int Size)
        {
            LoadFromBuffer(ref Buf, StartIndex, Size);

            TElASN1ConstrainedTag tag = (TElASN1ConstrainedTag)FOpTag;
            FLDAPResult = new TElLDAPResult(ref tag);
        }
        #endregion

        #region Destructor

        public override void Destroy()
        {
            object tempObject = FLDAPResult;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FLDAPResult = (TElLDAPResult)tempObject;
            base.Destroy();
        }
        #endregion

        #region Properties
        public int ResultCode
        {
            get { return GetResultCode(); }
        }

        public string MatchedDN
        {
            get { return GetMatchedDN(); }
        }

        public string DiagnosticMessage
        {
            get { return GetDiagnosticMessage(); }
        }

        public TElStringList Referal
        {
            get { return GetReferal(); }
        }

        public bool HasReferal
        {
              get { return GetHasReferal(); }
        }

        public bool Success
        {
            get { return GetSuccess(); }
        }
        #endregion
    }
    #endregion

    #region " TElLDAPSearchReferenceMessage "

    /// <summary>
    /// Decodes a search result reference into a list of URI strings, one for each child of the
    /// operation tag, in order. An operation tag with no children gives an empty list.
    /// </summary>
    public class TElLDAPSearchReferenceMessage : TElLDAPMessage
    {
        #region PrivateVariable
        TElStringList FURIs;
        #endregion

        #region publ.Methods
        public TElLDAPSearchReferenceMessage(ref byte[] Buf, int StartIndex, int Size)
        {
	        LoadFromBuffer(ref Buf, StartIndex, Size);
	        // Only code 115 is accepted; any other message raises SB_LDAP_ERROR_WRONG_MESSAGE.
	        if (FCode != __Global.SB_LDAP_RES_SEARCH_REFERENCE)
                throw new EElLDAPSClientError(__Global.SB_LDAP_ERROR_WRONG_MESSAGE, __Global.SWrongMessageError);

	        try
	        {
                FURIs = new TElStringList();
                TElASN1ConstrainedTag tg = (TElASN1ConstrainedTag)FOpTag;

                TElASN1SimpleTag tag;
                int i;
                for (i = 0; i <= (tg.Count - 1); i++)
		        {
                    // Each child is cast to a simple tag and its content is turned into a string
                    // with StringOfBytes.
                    tag = (TElASN1SimpleTag)tg.GetField(i);
                    FURIs.Add(SBUtils.__Global.StringOfBytes(tag.Content));
		        }
            }
	        catch (Exception E)
	        {
		        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) 
                    throw;
		        else 
                    throw new EElLDAPSClientError(__Global.SB_LDAP_ERROR_INTERNAL, __Global.SInternalError, E.Message);
	        }
        }
        #endregion

        #region Destructor
        public override void Destroy()
        {
            object tempObject = FURIs;
            SBUtils.__Global.FreeAndNil(ref tempObject);
            FURIs = (TElStringList)tempObject;
            base.Destroy();
        }
        #endregion

        #region Properties
        public TElStringList URIs
        {
            get { return FURIs; }
        }
        #endregion
    }
    #endregion

    #region " TElLDAPSimpleBindMessage "

    /// <summary>
    /// Builds a simple bind request. The base constructor gets the message ID and code 96, and the
    /// operation tag is appended to FRootTag.
    /// </summary>
    internal class TElLDAPSimpleBindMessage : TElLDAPMessage
    {
        
        #region publ.Methods
        public TElLDAPSimpleBindMessage(int MessageID, string LDAPDN, string Password)
            : base(MessageID, __Global.SB_LDAP_REQ_BIND)
        {
	        try
	        {
                // The operation tag must be appended to FRootTag before its fields, so that it
                // follows whatever the base constructor already put there.
                FOpTag = FRootTag.GetField(FRootTag.AddField(true));

                TElASN1SimpleTag tag;
                TElASN1ConstrainedTag tag2 = (TElASN1ConstrainedTag)FOpTag;

                tag2.TagId = (byte)__Global.SB_LDAP_REQ_BIND;

		        tag = (TElASN1SimpleTag)tag2.GetField(tag2.AddField(false));
                tag.TagId = 2;

                // The first child is an INTEGER (tag 2) carrying SB_LDAP_VERSION, which is 3.
                SBASN1Tree.__Global.ASN1WriteInteger(tag, __Global.SB_LDAP_VERSION);

                tag = (TElASN1SimpleTag)tag2.GetField(tag2.AddField(false));
                tag.TagId = 4;
                // The bind name is an OCTET STRING (tag 4) with UTF-8 content.
                tag.Content = SBStrUtils.__Global.StrToUTF8(LDAPDN);

		        tag = (TElASN1SimpleTag)tag2.GetField(tag2.AddField(false));
		        // Tag 128 is context-primitive [0], the simple-authentication choice. Its content
		        // is the UTF-8 bytes of the password.
		        tag.TagId = 128;
		        tag.Content = SBStrUtils.__Global.StrToUTF8(Password);
	        }
	        catch (Exception E)
	        {
		        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) 
                    throw;
		        else 
                    throw new EElLDAPSClientError(__Global.SB_LDAP_ERROR_INTERNAL, __Global.SInternalError, E.Message);
	        }
        }
        #endregion

        #region Destructor
        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion


    }
    #endregion
}
