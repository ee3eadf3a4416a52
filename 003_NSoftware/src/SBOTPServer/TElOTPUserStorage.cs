/*
 * Holds the users a server checks passwords against, as a list that owns its entries. Entries come
 * in either through Add, which stores a clone of the caller's user, or through LoadFromStream,
 * which builds users of the type named in each XML element. Remove and Clear free the users they
 * take out, and Destroy runs Clear before freeing the list and the factory. SaveToStream and
 * LoadFromStream convert the whole list to and from an XML document of USER elements, in list
 * order.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBLists;
using SBOTPCommon;
using SBTypes;
using SBUtils;
using SBXMLCore;
using SBBaseClasses;
using SBStrUtils;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBOTPServer
{
    [PopulateAsyncMethods(true)]
    public class TElOTPUserStorage : TSBControlBase
    {
        private ArrayList FList;
        /// <summary>
        /// Creates user objects from the Type attribute read by LoadFromStream.
        /// </summary>
        private TElOTPUserFactory FOTPUserFactory;


        protected internal int GetCount()
        {

            try
            {
                return FList.Count;
            }
            finally
            {
            }

        }

        /// <summary>
        /// An index at or past Count gives null instead of an exception, so callers must check for
        /// null.
        /// </summary>
        public TElOTPUser GetUser(int Index)
        {
            try
            {
                if (Index < FList.Count)
                {
                    return FList[Index] as TElOTPUser;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
            }

        }

        public TElOTPUserStorage() : base()
        {
            
            FList = new ArrayList();
            FOTPUserFactory = new TElOTPUserFactory();
        }

        /// <summary>
        /// Clear runs first because it needs the list to reach and free each user; only then are
        /// the list and factory released.
        /// </summary>
        public override void Destroy()
        {

            Clear();
            object Obj = FList;
            FreeAndNil(ref Obj);
            FList = Obj as ArrayList;
            Obj = FOTPUserFactory;
            FreeAndNil(ref Obj);
            FOTPUserFactory = Obj as TElOTPUserFactory;
            base.Destroy();
        }

        /// <summary>
        /// A null user is ignored. Because a clone is stored, later changes to the caller's object
        /// do not reach the storage, and the caller still owns its own object.
        /// </summary>
        public void Add(TElOTPUser User)
        {
            if (User == null)
            {
                return;
            }

            FList.Add(User.Clone());
        }

        /// <summary>
        /// An index at or past Count does nothing. Otherwise the user is removed from the list
        /// before being freed, and every later entry moves down by one.
        /// </summary>
        public void Remove(int Index)
        {
            TElOTPUser User;
            if (Index < FList.Count)
            {
                User = FList[Index] as TElOTPUser;
                FList.RemoveAt(Index);
                if (User != null)
                {
                    object Obj = User;
                    FreeAndNil(ref Obj);
                }
            }

        }

        /// <summary>
        /// Takes entries from the front one at a time and frees each; the loop ends when the list
        /// is empty.
        /// </summary>
        public void Clear()
        {
            TElOTPUser User;
            while (FList.Count > 0)
            {
                User = FList[0] as TElOTPUser;
                FList.RemoveAt(0);
                if (User != null)
                {
                    object Obj = User;
                    FreeAndNil(ref Obj);
                }
            }

        }

        /// <summary>
        /// Scans from index 0 and returns the first matching position, or -1 when no entry matches.
        /// </summary>
        public int IndexOf(TElOTPUser User)
        {
            int I;
            int result = -1;
            string Id = User.FUserID;
            string Name = TElOTPUser.GetName();
            for (var index = 0; index <= Count - 1; index++)
            {
                I = index;
                if (((FList[I] as TElOTPUser).FUserID == Id) && (TElOTPUser.GetName() == Name))
                {
                    result = I;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Each user writes itself into its own USER element. The document is freed in the finally
        /// block even if saving or writing throws.
        /// </summary>
        public void SaveToStream(System.IO.Stream Stream)
        {
            int I;
            TElXMLDOMDocument Doc;
            Doc = new TElXMLDOMDocument();
            try
            {
                TElXMLDOMNode Node;
                for (var index = 0; index <= FList.Count - 1; index++)
                {
                    I = index;
                    Node = Doc.AppendChild(Doc.CreateElement("USER"));
                    (FList[I] as TElOTPUser).SaveToXML(Node);
                }
                Doc.SaveToStream(Stream);
            }
            finally
            {
                object Obj = Doc;
                FreeAndNil(ref Obj);
                Doc = Obj as TElXMLDOMDocument;
            }
        }

        /// <summary>
        /// Users already in the list are kept, and loaded users are added after them. An element
        /// counts when its name, upper-cased, equals USER, so letter case does not matter. When the
        /// factory returns null for a Type value, that element is skipped.
        /// </summary>
        public void LoadFromStream(System.IO.Stream Stream)
        {
            int I;
            string OTPUserType;
            TElXMLDOMDocument Doc;
            Doc = new TElXMLDOMDocument();
            try
            {
                Doc.LoadFromStream(Stream);
                TElXMLDOMNode Node;
                TElOTPUser User;
                for (var index = 0; index <= Doc.ChildNodes.Length - 1; index++)
                {
                    I = index;
                    Node = Doc.ChildNodes[I];
                    if (StringEquals(StringToUpper(Node.NodeName), "USER"))
                    {
                        OTPUserType = (Node as TElXMLDOMElement).GetAttribute("Type");
                        User = FOTPUserFactory.CreateInstance(OTPUserType);
                        if (User != null)
                        {
                            User.LoadFromXML(Node);
                            // Stored as created, not cloned, because the storage already owns this
                            // new object.
                            FList.Add(User);
                        }
                    }

                }
            }
            finally
            {
                object Obj = Doc;
                FreeAndNil(ref Obj);
                Doc = Obj as TElXMLDOMDocument;
            }
        }

        /// <summary>
        /// Exposes the indexer under the name Users; it returns null for indexes at or past Count.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Users")]
        public TElOTPUser this[int Index] => GetUser(Index);

        public int Count => GetCount();
    }
}
