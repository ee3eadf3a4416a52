/*
 * Declares shared MIME types used across parsing. Two structs, one for parse state and one for a
 * name/value parameter, release their string fields in Dispose through ReleaseString. A MIME
 * exception family is defined, in which the part-handler exception derives from the general MIME
 * exception. TElXmlPart is a message part that labels itself text/xml, forwards parsing and
 * assembling to its base class, and reports itself as text but neither plain nor HTML. It plugs
 * into part creation through a nested singleton MetaClass. Small internal static holder classes
 * each wrap one static Value field.
 */
namespace SBMIME
{
    using SBBaseClasses;
    using SBConstants;
    using SBLists;
    using SBMIMEInterfaces;
    using SBStrUtils;
    using SBUtils;

    /// <summary>
    /// Mutable struct: a copy carries its own field values, so Dispose on a copy releases only that
    /// copy's strings.
    /// </summary>
    public struct TElParseContext : System.IDisposable
    {
        public TElParseState State;

        public string Source;

        public int SouceOffset;

        public int Offset;

        public int Length;

        public string tmpStr;

        public int FirstBodyIndex;   
        
        /// <summary>
        /// Only the two string fields are released; State and the integer fields keep their values.
        /// </summary>
        public void Dispose()
        {
            SBUtils.__Global.ReleaseString(ref Source);
            SBUtils.__Global.ReleaseString(ref tmpStr);
        }
    }
}

namespace SBMIME
{
    using SBSystem;
    using SBUtils;

    /// <summary>
    /// Has no members of its own; it derives from __Global, so __Global's static members are also
    /// reachable through the name Unit.
    /// </summary>
    public class Unit : __Global
    {
    }
}

namespace SBMIME
{
    using SBBaseClasses;

    /// <summary>
    /// Mutable struct holding a parameter as a name/value pair; Dispose releases both strings
    /// through ReleaseString.
    /// </summary>
    public struct TElFieldParam : System.IDisposable
    {
        public string Name;

        public string Value;   
        
        public void Dispose()
        {
            SBUtils.__Global.ReleaseString(ref Name);
            SBUtils.__Global.ReleaseString(ref Value);
        }
    }
   
    /// <summary>
    /// Derives from ElMimeException, so a catch of ElMimeException also catches it; every
    /// constructor forwards its arguments unchanged.
    /// </summary>
    public class ElMimePartHandlerException : ElMimeException
    {
        public ElMimePartHandlerException(string AMessage) : 
                base(AMessage)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessage) : 
                base(AErrorCode, AMessage)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessage) : 
                base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessage, System.Exception InnerException) : 
                base(AErrorCode, AMessage, InnerException)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
                base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, string Param1) : 
                base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
    
    /// <summary>
    /// Derives directly from ESecureBlackboxError and is unrelated to EElMIMEError, so a catch of
    /// one does not catch the other.
    /// </summary>
    public class ElMimeException : ESecureBlackboxError
    {
        public ElMimeException(string AMessage) : 
                base(AMessage)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessage) : 
                base(AErrorCode, AMessage)
        {
        }
        
        public ElMimeException(int AErrorCode, int ASupplErrorCode, string AMessage) : 
                base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessage, System.Exception InnerException) : 
                base(AErrorCode, AMessage, InnerException)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
                base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessageFormat, string Param1) : 
                base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public ElMimeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        
        public ElMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public ElMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public ElMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public ElMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
    
    public class TElXmlPart : TElMessagePart
    {
        /// <summary>
        /// Both constructors set the content type and subtype on the new part, so every TElXmlPart
        /// starts as text/xml.
        /// </summary>
        public TElXmlPart()
        {
            TElXmlPart mimepart = this;
            mimepart.SetContentType("text", true);
            mimepart.SetContentSubtype("xml", true);
        }

        public TElXmlPart(TElMessage AMessage, TElMessagePart AParent = null) : 
                base(
                AMessage, 
                AParent)
        {
            TElXmlPart mimepart = this;
            mimepart.SetContentType("text", true);
            mimepart.SetContentSubtype("xml", true);
        }
        
        /// <summary>
        /// Adds nothing to the base assembly and returns its result unchanged.
        /// </summary>
        public override int Assemble(System.IO.Stream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, bool bAssembleSource)
        {
            int ret = base.Assemble(Destination, Charset, HeaderEncoding, BodyEncoding, AttachEncoding, bAssembleSource);

            return ret;
        }   
        
        /// <summary>
        /// The clone shares fMessage and fParent. If CopyParam fails, the new part is released
        /// through FreeAndNil and whatever that leaves in ret is returned.
        /// </summary>
        public override TElMessagePart Clone()
        {
            TElXmlPart self = this;
            TElMessagePart ret = new TElXmlPart(fMessage, fParent);
            if (!self.CopyParam(ret))
            {
                object tobj_ret = ret;
                SBUtils.__Global.FreeAndNil(ref tobj_ret);
                ret = (TElMessagePart)tobj_ret;
            }
            return ret;
        }   

        /// <summary>
        /// Counts as text, yet IsTextPlain and IsTextHtml return false, so code branching on those
        /// two skips XML parts.
        /// </summary>
        public override bool IsText()
        {
            bool ret = true;
            return ret;
        }
                    
        public override bool IsTextPlain()
        {
            bool ret = false;
            return ret;
        }
                    
        public override bool IsTextHtml()
        {
            bool ret = false;
            return ret;
        }   

        /// <summary>
        /// This and the other media-type checks below return false, so only IsText answers true.
        /// </summary>
        public override bool IsMessage()
        {
            bool ret = false;
            return ret;
        }
        
        public override bool IsImage()
        {
            bool ret = false;
            return ret;
        }
        
        public override bool IsAudio()
        {
            bool ret = false;
            return ret;
        }       
        
        public override bool IsVideo()
        {
            bool ret = false;
            return ret;
        }       
        
        public override bool IsMultipart()
        {
            bool ret = false;
            return ret;
        }   
        
        /// <summary>
        /// Parsing is left entirely to the base class, with the same arguments and result.
        /// </summary>
        public override int Parse(TElMessageHeader Header, System.IO.Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers)
        {
            int ret = base.Parse(Header, Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);

            return ret;
        }   
        
        public new class MetaClass : TElMessagePart.MetaClass
        {   
            public static readonly MetaClass Instance;
            
            protected MetaClass()
            {
            }
            
            static MetaClass()
            {
                Instance = new MetaClass();
            }
            
            public override System.Type ActualType()
            {
                return typeof(TElXmlPart);
            }
            
            public override object @new()
            {
                return new TElXmlPart();
            }
            
            public override object @new(TElMessage AMessage, TElMessagePart AParent)
            {
                return new TElXmlPart(AMessage, AParent);
            }
        }
        
        /// <summary>
        /// Every TElXmlPart returns the same shared MetaClass instance.
        /// </summary>
        public override TElMessagePart.MetaClass GetMetaClass()
        {
            return TElXmlPart.MetaClass.Instance;
        }
    }

    /// <summary>
    /// Each holder below wraps one mutable static field shared across the program; numeric fields
    /// start at 0.
    /// </summary>
    internal static class ELMIMERESULT
    {
        public static int Value;
    }

    internal static class TElMessageParsingOption
    {
        public static short Value;
    }

    internal static class TElMessageParsingOptions
    {
        public static short Value;
    }

    internal static class TElMessageExtendedOption
    {
        public static short Value;
    }

    internal static class TElMessageExtendedOptions
    {
        public static short Value;
    }

    /// <summary>
    /// Value starts as null until a metaclass is assigned.
    /// </summary>
    internal static class TElMessagePartClass
    {
        public static TElMessagePart.MetaClass Value;
    }

    internal static class TElMessagePartHandlerClass
    {
        public static TElMessagePartHandler.MetaClass Value;
    }
}
