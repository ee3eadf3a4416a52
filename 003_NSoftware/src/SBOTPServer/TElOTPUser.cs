/*
 * Holds one one-time-password user (an ID, a key secret and a password length) and converts it to
 * and from XML. SaveToStream writes a USER root element that SaveToXML fills, and LoadFromStream
 * clears the fields, parses the stream and passes the first node to LoadFromXML. The XML methods
 * are virtual and protected internal, so subclasses can add their own elements. Clone needs
 * CreateInstance, which throws in this class, so only subclasses that override it can be cloned.
 * The nested MetaClass is a singleton that reports the type and creates plain instances.
 */
using System;
using System.Runtime.CompilerServices;
using SBHashFunction;
using SBMessageDigest;
using SBOTPCommon;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBXMLCore;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBBaseClasses.__Global;


namespace SBOTPServer
{
    [PopulateAsyncMethods(true)]
    public class TElOTPUser : TSBDisposableBase
    {
        /// <summary>
        /// The user ID, raw key secret bytes and password length; the server reads these fields
        /// directly when it validates passwords.
        /// </summary>
        protected internal string FUserID;
        protected internal byte[] FKeySecret;
        protected internal int FPasswordLen;

        /// <summary>
        /// Does nothing unless the node is named USER in any letter case; child elements are
        /// matched by upper-cased name, and unknown children are ignored.
        /// </summary>
        protected internal virtual void LoadFromXML(TElXMLDOMNode Node)
        {
            TElXMLDOMNode SubNode;
            if (!StringEquals(StringToUpper(Node.NodeName), "USER"))
            {
                return;
            }

            if (Node.HasChildNodes())
            {
                for (var index = 0; index <= Node.ChildNodes.Length - 1; index++)
                {
                    SubNode = Node.ChildNodes[index];
                    try
                    {
                        if (StringEquals(StringToUpper(SubNode.NodeName), "USERID"))
                        {
                            FUserID = (SubNode as TElXMLDOMElement).TextContent;
                        }
                        if (StringEquals(StringToUpper(SubNode.NodeName), "KEYSECRET"))
                        {
                            // The secret is Base64-decoded only when the Encoding attribute equals
                            // exactly "base64"; otherwise the text content is turned into bytes as
                            // it stands.
                            FKeySecret = (SubNode as TElXMLDOMElement).GetAttribute("Encoding") == "base64" ? SBEncoding.__Global.Base64Decode((SubNode as TElXMLDOMElement).TextContent) : BytesOfString((SubNode as TElXMLDOMElement).TextContent);
                        }
                        if (StringEquals(StringToUpper(SubNode.NodeName), "PASSWORDLEN"))
                        {
                            // Non-numeric text makes StrToInt throw, and that exception goes to
                            // the handler below.
                            FPasswordLen = StrToInt((SubNode as TElXMLDOMElement).TextContent);
                        }
                    }
                    catch (Exception E)
                    {
                        // An error in one child is rethrown only when DefaultExceptionHandler
                        // returns true; otherwise the loop goes on to the next child and keeps the
                        // fields already read.
                        if (DefaultExceptionHandler(E, InternalObjectID))
                        {
                            throw;
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Node must be an element, because the Type attribute is set on it; child names are
        /// written in mixed case, which LoadFromXML still matches after upper-casing.
        /// </summary>
        protected internal virtual void SaveToXML(TElXMLDOMNode Node)
        {
            TElXMLDOMNode SubNode;
            (Node as TElXMLDOMElement).SetAttribute("Type", TElOTPUser.GetName());
            SubNode = Node.AppendChild(Node.OwnerDocument.CreateElement("UserID"));
            (SubNode as TElXMLDOMElement).TextContent = FUserID;
            // The key is always written Base64-encoded and marked as such, so LoadFromXML takes
            // its decoding branch on reload.
            SubNode = Node.AppendChild(Node.OwnerDocument.CreateElement("KeySecret"));
            (SubNode as TElXMLDOMElement).SetAttribute("Encoding", "base64");
            (SubNode as TElXMLDOMElement).TextContent = SBEncoding.__Global.Base64Encode(FKeySecret);
            SubNode = Node.AppendChild(Node.OwnerDocument.CreateElement("PasswordLen"));
            (SubNode as TElXMLDOMElement).TextContent = IntToStr(FPasswordLen);

        }

        /// <summary>
        /// Returns the stored array itself, so a caller that changes its bytes changes this user's
        /// key.
        /// </summary>
        protected internal byte[] GetKeySecret()
        {
            byte[] result = FKeySecret;
            return result;
        }

        
        protected internal void SetKeySecret(byte[] Value)
        {
            FKeySecret = CloneArray(Value);
        }

        protected internal static string GetName()
        {
            return GetTypeName(MetaClass.Instance);
        }


        /// <summary>
        /// Starts with an empty ID, a zero password length and an empty key array.
        /// </summary>
        public TElOTPUser() : base()
        {

            FUserID = EmptyString;
            FPasswordLen = 0;
            FKeySecret = new byte[0];

        }
        
        public override void Destroy()
        {

            ReleaseArray(ref FKeySecret);

            base.Destroy();
        }
                
        /// <summary>
        /// Copies all three fields; the key is passed through CloneArray rather than assigned.
        /// </summary>
        public virtual void Assign(TElOTPUser Source)
        {
            FUserID = Source.FUserID;
            FPasswordLen = Source.FPasswordLen;
            FKeySecret = CloneArray(Source.FKeySecret);
        }
                
        public virtual void Clear()
        {
            FUserID = EmptyString;
            FKeySecret = EmptyArray();
            FPasswordLen = 0;
        }
                
        public virtual TElOTPUser Clone()
        {
            TElOTPUser result;
            result = CreateInstance();
            result.Assign(this);
            return result;
        }

        /// <summary>
        /// Subclasses must override this for Clone to work; in this class it always throws
        /// EElOTPError.
        /// </summary>
        public virtual TElOTPUser CreateInstance()
        {
            throw (new EElOTPError("Not implemented"));
        }
                
        public void LoadFromStream(System.IO.Stream Stream)
        {
            TElXMLDOMDocument Doc;
            // Cleared first so fields missing from the XML keep their cleared values instead of
            // old data.
            Clear();
            Doc = new TElXMLDOMDocument();
            try
            {
                Doc.LoadFromStream(Stream);
                // Only the document's first child node is read.
                LoadFromXML(Doc.ChildNodes[0]);
            }
            finally
            {
                object Obj = Doc;
                FreeAndNil(ref Obj);
                Doc = Obj as TElXMLDOMDocument;
            }
        }
                
        public void SaveToStream(System.IO.Stream Stream)
        {
            TElXMLDOMDocument Doc;
            Doc = new TElXMLDOMDocument();
            try
            {
                TElXMLDOMNode Node;
                // The root is named USER, the name LoadFromXML requires before it reads any
                // children.
                Node = Doc.AppendChild(Doc.CreateElement("USER"));
                SaveToXML(Node);
                Doc.SaveToStream(Stream);
            }
            finally
            {
                object Obj = Doc;
                FreeAndNil(ref Obj);
                Doc = Obj as TElXMLDOMDocument;
            }

        }

        public string UserID { 
            get => FUserID;
            set => FUserID = value; }
        public byte[] KeySecret { 
            get => GetKeySecret();
            set => SetKeySecret(value); }
        public int PasswordLen { 
            get => FPasswordLen; 
            set => FPasswordLen = value; }

        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
        
        protected internal static string GetTypeName(MetaClass MetaClassInstance)
        {
            string result = "OTPUser";
            return result;
        }

        public class MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public virtual Type ActualType()
            {
                return typeof(TElOTPUser);
            }
                    
            protected internal virtual string GetName()
            {
                return GetTypeName(this);
            }
                    
            public virtual object @new()
            {
                return new TElOTPUser();
            }

        }
    }
}
