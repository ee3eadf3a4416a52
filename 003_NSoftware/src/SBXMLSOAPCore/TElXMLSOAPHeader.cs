/*
 * Wraps a SOAP Header element and keeps one owned header block wrapper for each element child, in
 * document order. LoadFromXML binds the element and rebuilds the block list through ReloadBlocks,
 * which frees the old blocks first and then wraps every element child via LoadBlockFromXML. Blocks
 * are read by index through the Blocks indexer, and Clear and Destroy free them.
 */
using System;

using SBUtils;
using SBStrUtils;
using SBXMLDefs;
using SBXMLCore;
using SBXMLSOAPCore;

namespace SBXMLSOAPCore
{
    /*
     * TElXMLSOAPHeader class impl.
     * */
    public class TElXMLSOAPHeader : TElXMLSOAPElement
    {
        /// <summary>
        /// Owned block wrappers; ClearBlocks frees each one, and Destroy then frees the list
        /// itself.
        /// </summary>
        private SBLists.ArrayList FBlocks;

        /// <summary>
        /// Frees each block and nulls its slot before emptying the list, so no freed wrapper stays
        /// reachable through it.
        /// </summary>
        private void ClearBlocks()
        {
            for (int i = 0; i <= FBlocks.Count - 1; i++)
            {
                ((TElXMLSOAPHeaderBlock)FBlocks[i]).Free();
                FBlocks[i] = null;
            }
            FBlocks.Clear();
        }

        /// <summary>
        /// Accepts 0 to BlockCount - 1; any other index throws with the index in the message.
        /// </summary>
        private TElXMLSOAPHeaderBlock GetBlock(int Index)
        {
            TElXMLSOAPHeaderBlock Result;
            if ((Index >= 0) && (Index < FBlocks.Count))
                Result = (TElXMLSOAPHeaderBlock)FBlocks[Index];
            else
                throw new EElXMLSOAPError(724995, "Index out of bounds ({0}).", Index);
            return Result;
        }

        private int GetBlockCount()
        {
            int Result = FBlocks.Count;
            return Result;
        }

        public TElXMLSOAPHeader(short AVersion, string ANamespaceURI)
            : this(AVersion, ANamespaceURI, "Header")
        {
        }

        public TElXMLSOAPHeader(short AVersion, string ANamespaceURI, string AName)
            : base(AVersion, ANamespaceURI, AName)
        {
            FBlocks = new SBLists.ArrayList();
        }

        public TElXMLSOAPHeader(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
            : this(ParentElement, null, AVersion, ANamespaceURI, "Header")
        {
        }

        public TElXMLSOAPHeader(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
            : base(ParentElement, BeforeChild, AVersion, ANamespaceURI, AName)
        {
            FBlocks = new SBLists.ArrayList();
        }

        /// <summary>
        /// Clear empties the block list before the list itself is freed and set to null.
        /// </summary>
        public override void Destroy()
        {
            Clear();

            object o = FBlocks;
            SBUtils.__Global.FreeAndNil(ref o);
            FBlocks = (SBLists.ArrayList)o;

            base.Destroy();
        }

        public override void Clear()
        {
            TElXMLSOAPHeader _this = this;
            base.Clear();
            _this.ClearBlocks();
        }
        
        /// <summary>
        /// Blocks are cleared before the loaded check, so an unbound header is left with no blocks
        /// and then throws; text and comment children are skipped.
        /// </summary>
        public void ReloadBlocks()
        {
            TElXMLSOAPHeader _this = this;

            _this.ClearBlocks();
            if (FXMLElement == null)
                throw new EElXMLSOAPError(729103, __Global.SSOAPHeaderElementNotLoaded);

            for (TElXMLDOMNode cn = FXMLElement.FirstChild; cn != null; cn = cn.NextSibling)
                if (cn.NodeType == SBXMLDefs.TXMLNodeType.ntElementNode)
                    _this.LoadBlockFromXML((TElXMLDOMElement)cn);
        }
        
        /// <summary>
        /// Binding a header always rebuilds its blocks from the new element.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElXMLSOAPHeader _this = this;

            base.LoadFromXML(Element);
            _this.ReloadBlocks();
        }
        
        /// <summary>
        /// Public so a block can also be added for a single element; the new block uses the
        /// header's namespace, is appended to the end of the list and returned. If loading fails,
        /// it is freed and the exception rethrown, leaving the list unchanged.
        /// </summary>
        public TElXMLSOAPHeaderBlock LoadBlockFromXML(TElXMLDOMElement Element)
        {
            TElXMLSOAPHeaderBlock hb = new TElXMLSOAPHeaderBlock(FNamespaceURI);
            try
            {
                hb.LoadFromXML(Element);
                FBlocks.Add(hb);
            }
            catch
            {
                object o = hb;
                SBUtils.__Global.FreeAndNil(ref o);
                hb = (TElXMLSOAPHeaderBlock)o;
                throw;
            }
            return hb;
        }
        
        public int BlockCount
        {
            get
            {
                TElXMLSOAPHeader _this = this;
                return _this.GetBlockCount();
            }
        }

        /// <summary>
        /// IndexerName exposes this indexer as Blocks to languages with named indexed properties.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Blocks")]
        public TElXMLSOAPHeaderBlock this[int Index]
        {
            get
            {
                TElXMLSOAPHeader _this = this;
                return _this.GetBlock(Index);
            }
        }

        public override TElXMLSOAPElement.MetaClass GetMetaClass()
        {
            return TElXMLSOAPHeader.MetaClass.Instance;
        }

        /*
         * TElXMLSOAPHeader Meta Class Impl.
         * */

        public new class MetaClass : TElXMLSOAPElement.MetaClass
        {
            /// <summary>
            /// Singleton factory; the overrides let code holding only a TElXMLSOAPElement.MetaClass
            /// create headers.
            /// </summary>
            public static readonly new MetaClass Instance;

            protected MetaClass() { }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElXMLSOAPHeader);
            }

            public object @new(short AVersion, string ANamespaceURI)
            {
                return new TElXMLSOAPHeader(AVersion, ANamespaceURI);
            }

            public override object @new(short AVersion, string ANamespaceURI, string AName)
            {
                return new TElXMLSOAPHeader(AVersion, ANamespaceURI, AName);
            }

            public object @new(TElXMLDOMElement ParentElement, short AVersion, string ANamespaceURI)
            {
                return new TElXMLSOAPHeader(ParentElement, AVersion, ANamespaceURI);
            }

            public override object @new(TElXMLDOMElement ParentElement, TElXMLDOMElement BeforeChild, short AVersion, string ANamespaceURI, string AName)
            {
                return new TElXMLSOAPHeader(ParentElement, BeforeChild, AVersion, ANamespaceURI, AName);
            }
        } // MetaClass
    } // TElXMLSOAPHeader class impl.
}
