using System;



using System.Collections.Generic;

using System.Security.Cryptography;

using System.Security.Cryptography.X509Certificates;



using System.Linq;

using System.Net.Security;

using System.IO;



#pragma warning disable CS0109



namespace SBASN1Tree

{
    using SBBaseClasses;
    using SBASN1;

    // TElASN1TagPath

    public class TElASN1TagPath : TSBDisposableBase
    {

        protected internal SBLists.ArrayList FElements;

        protected internal bool FOwned;

        protected internal TSBASN1TagPathHandler FHandler;



    #region Internal methods
    #if !SB_NO_METHODS

        protected internal TElASN1TagPathElement GetElement(int Index)
        {

            TElASN1TagPathElement result;

            result = (FElements[Index] as TElASN1TagPathElement);

            return result;

        }


        protected internal int GetElementCount()        
        {

            int result;

            result = FElements.Count;

            return result;

        }
    #endif
    #endregion



        public TElASN1TagPath()

        {

            FElements = new SBLists.ArrayList();

            FOwned = false;

            FHandler = null;

        }

        

        public override void Destroy()

        {

            Reset();
            object TempObj = FElements;

            SBUtils.__Global.FreeAndNil(ref TempObj);
            FElements = (SBLists.ArrayList)TempObj;

            base.Destroy();

        }



    #region Public methods
    #if !SB_NO_METHODS

        public void InitFromString(string S)
        {

            string[] T;

            TElASN1TagPathElement Element;

            int i;

    

            T = SBStrUtils.__Global.StringSplit(S, ':');



            if (T != null)
            for (i = 0; i < T.Length; i++)
            {

                Element = new TElASN1TagPathElement();
                try
                {

                    Element.InitFromString(T[i]);

                    FElements.Add(Element);

                }
                catch (Exception)
                {
                    object TempObj = Element;

                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    Element = (TElASN1TagPathElement)TempObj;

                    throw;

                }

            }

        }


        public void Reset()
        {

            Clear();
        }


        // Creates an independent copy of another path.

        public void Assign(TElASN1TagPath Source)
        {

            int i;

            TElASN1TagPathElement Element;
            Reset();

            for (i = 0; i <= Source.FElements.Count - 1; i++)
            {

                Element = new TElASN1TagPathElement();
                Element.Assign(Source[i]);

                FElements.Add(Element);

            }

        }



        // Adds an empty element to the path and returns its index.

        public int AddElement()
        {

            int result;

            result = FElements.Add(new TElASN1TagPathElement());

            return result;

        }


        public int AddElement(int TagID, bool Constrained, int MinIndex, 
            int MaxIndex)
        {

            int result;

            result = FElements.Add(new TElASN1TagPathElement());

            (FElements[result] as TElASN1TagPathElement).FMinIndex = MinIndex;

            (FElements[result] as TElASN1TagPathElement).FMaxIndex = MaxIndex;

            (FElements[result] as TElASN1TagPathElement).FTagID = TagID;

            (FElements[result] as TElASN1TagPathElement).FTagConstrained = Constrained;

            return result;

        }


        public void RemoveElement(int Index)
        {

            (FElements[Index] as TElASN1TagPathElement).Free();

            FElements.RemoveAt(Index);

        }


        public void Clear()
        {

            int i;

            for (i = 0; i <= FElements.Count - 1; i++)
                (FElements[i] as TElASN1TagPathElement).Free();

            FElements.Clear();

        }


        // Saves the path to string

        public string SaveToString()
        {

            string result;

            int i;

    

            result = "";

            if (ElementCount == 0)
                return result;



            for (i = 0; i <= ElementCount - 2; i++)
                result += this[i].SaveToString() + ":";



            result += this[ElementCount-1].SaveToString();



            return result;

        }


        // Returns True if the specified tag matches this path

        public bool TagMatches(TElASN1TagInfo Tag)
        {

            bool result;

            int i;

    

            result = false;

            if (Tag.Depth != ElementCount)
                return result;



            for (i = ElementCount - 1; i >= 0; i--)
            {

                if (this[i].TagMatches(Tag))
                    Tag = Tag.Parent;

                else

                    return result;

            }



            result = true;

            return result;

        }

    #endif
    #endregion









        // Specifies the path's elements

    #region Public properties
    #if !SB_NO_PROPERTIES

        [System.Runtime.CompilerServices.IndexerName("Elements")]
        public TElASN1TagPathElement this[int Index] { 
        
            get { return GetElement(Index); } 
        }

        public int ElementCount
        {

            get { return GetElementCount(); }

        }
    
    #endif
    #endregion



    }

    // TElASN1TagPathElement

    public class TElASN1TagPathElement : TSBDisposableBase
    {

        protected internal int FMinIndex;

        protected internal int FMaxIndex;

        protected internal int FTagID;

        protected internal bool FTagConstrained;





        public TElASN1TagPathElement()

        {

            FMinIndex = 0;

            FMaxIndex = Int32.MaxValue;

            FTagID = -1;

            FTagConstrained = false;

        }

        

        public override void  Destroy()

        {

            base.Destroy();

        }



    #region Public methods
    #if !SB_NO_METHODS

        public void Reset()
        {

            FMinIndex = 0;

            FMaxIndex = Int32.MaxValue;

            FTagID = -1;

            FTagConstrained = false;

        }



        // Initializes a path element from its string

        public void InitFromString(string S)
        {

            string[] T;

    

            T = SBStrUtils.__Global.StringSplit(S, ',');

            if ((T != null ? T.Length : 0) != 4)
                throw new EElASN1PathError(524, 
                    "Unsupported path format");



            for (int i =0; i < T.Length; i++)
                T[i] = SBStrUtils.__Global.StringTrim(T[i]);



            if (T[0] == "*")
                FTagID = -1;

            else
            {
                FTagID = SBStrUtils.__Global.StrToIntDef(T[0], -1);

                if (FTagID == -1)
                    FTagID = SBASN1Tree.__Global.GetTagByDisplayName(T[0]);

                if (FTagID == -1)
                    throw new EElASN1PathError(524, 
                        "Unsupported path format");
            }



            if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(T[1]), "false"))
                FTagConstrained = false;

            else
                if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.StringToLower(T[1]), "true"))
                FTagConstrained = true;

            else
                throw new EElASN1PathError(524, 
                    "Unsupported path format");



            FMinIndex = SBStrUtils.__Global.StrToIntDef(T[2], 0);

            FMaxIndex = SBStrUtils.__Global.StrToIntDef(T[3], 0);

        }



        // Creates an independent copy of another path element.

        public void Assign(TElASN1TagPathElement Source)
        {

            Reset();

            FMinIndex = Source.MinIndex;

            FMaxIndex = Source.MaxIndex;

            FTagID = Source.FTagID;

            FTagConstrained = Source.FTagConstrained;

        }



        // Saves the path element to a string

        public string SaveToString()
        {

            string result;

    

            result = SBASN1Tree.__Global.GetTagDisplayName(TagID) + "," +
                SBUtils.__Global.SBBoolToStr(TagConstrained) +
                "," + SBStrUtils.__Global.IntToStr(FMinIndex) + "," +
                SBStrUtils.__Global.IntToStr(FMaxIndex);

            return result;

        }

        
        // Returns True if the specified tag can be matched by this path element.

        public bool TagMatches(TElASN1TagInfo Tag)
        {

            bool result;

    

            result = false;



            if (Tag.Index < FMinIndex || Tag.Index > FMaxIndex)
                return result;



            if ((TagID == Tag.TagID || TagID == -1) 
                                && TagConstrained == Tag.Constrained)
                result = true;



            return result;

        }



        // Returns True if this path element is equal to the specified one.

        public bool Equals(int TagID, bool Constrained, int MinIndex,
            int MaxIndex)
        {

            bool result;

    

            result = FTagID == TagID &&
                FTagConstrained == Constrained &&
                FMinIndex == MinIndex &&
                FMaxIndex == MaxIndex;



            return result;

        }

    #endif
    #endregion

        // Specifies the element's ID

    #region Public properties
    #if !SB_NO_PROPERTIES

        public int TagID { 
            get { return FTagID; } 
        }

        public bool TagConstrained
        {

            get { return FTagConstrained; }

        }



        // Specifies the minimal matching element's index

        public int MinIndex
        {

            get { return FMinIndex; }

            set { FMinIndex = value; }

        }



        // Specifies the maximal matching element's index

        public int MaxIndex
        {

            get { return FMaxIndex; }

            set { FMaxIndex = value; }

        }
    #endif
    #endregion
    }



    // TElASN1SmartStreamProcessor

    public class TElASN1SmartStreamProcessor : TSBDisposableBase
    {

        protected SBLists.ArrayList FPaths;

        protected bool FTolerateUnknownPaths;

        protected object FUserData;

        protected TSBASN1TagPathHandler FOnKnownPath;

        protected TSBASN1TagPathHandler FOnUnknownPath;




    #region Protected methods
    #if !SB_NO_METHODS

        protected TElASN1TagPath GetPath(int Index)
        {

            return (FPaths[Index] as TElASN1TagPath);

        }

        

        protected int GetPathCount()
        {

            return FPaths.Count;

        }



        protected void HandleASN1SPTagBegin(object Sender, TElASN1TagInfo TagInfo, ref bool Skip)
        {

            int i;

            TElASN1TagPath Path;

            TSBASN1TagPathAction Action;

    

            Path = null;

            for (i = 0; i <= FPaths.Count - 1; i++)
                if ((FPaths[i] as TElASN1TagPath).TagMatches(TagInfo))
                {

                    Path = (FPaths[i] as TElASN1TagPath);

                    break;

                }



            Action = TSBASN1TagPathAction.tpaContinue;
            if (Path == null)
            {

                if (FOnUnknownPath != null)
                    FOnUnknownPath(this, null, TagInfo, ref Action);



                if (!FTolerateUnknownPaths)
                    throw new EElASN1PathError(522, "Unknown/disallowed ASN.1 path");

            }

            else
            {

                if (FOnKnownPath != null)
                    FOnKnownPath(this, Path, TagInfo, ref Action);



                if (Path.FHandler != null)
                    Path.FHandler(this, Path, TagInfo, ref Action);

            }



            if (Action == TSBASN1TagPathAction.tpaSkip)
                Skip = true;

            else
                if (Action == TSBASN1TagPathAction.tpaAbort)
                throw new EElASN1Error(523, "Processing terminated");

            else
                Skip = false;

        }


        protected void HandleASN1SPTagEnd(object Sender, TElASN1TagInfo TagInfo)
        {

        }


        protected void HandleASN1SPTagData(object Sender, TElASN1TagInfo TagInfo,
            byte[] Buffer, int StartIndex, int Count, ref bool  SkipRest)
        {

        }

      

        protected TElASN1StreamProcessor CreateAndSetupStreamProcessor()
        {

            TElASN1StreamProcessor result;

    

            result = new TElASN1StreamProcessor();

            result.OnTagBegin += HandleASN1SPTagBegin;

            result.OnTagEnd += HandleASN1SPTagEnd;

            result.OnTagData += HandleASN1SPTagData;



            return result;

        }
    #endif
    #endregion



    #region Public methods


        public TElASN1SmartStreamProcessor()
        {

            FPaths = new SBLists.ArrayList();

            FTolerateUnknownPaths = false;

            FUserData = null;

        }

        

        public override void  Destroy()
        {

            Reset();
            object TempObj = FPaths;

            SBUtils.__Global.FreeAndNil(ref TempObj);
            FPaths = (SBLists.ArrayList)TempObj;

            base.Destroy();

        }

    #if !SB_NO_METHODS

        public void Reset()
        {

            ClearKnownPaths();
            FTolerateUnknownPaths = false;

        }



        public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count)
        {

            TElASN1StreamProcessor Proc;
            Proc = CreateAndSetupStreamProcessor();
            try
            {

                return Proc.ProcessBuffer(Buffer, StartIndex, Count, true);

            }
            finally
            {Proc.Free(); }

        }



        public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count, bool SingleTag)
        {

            TElASN1StreamProcessor Proc;
            Proc = CreateAndSetupStreamProcessor();
            try
            {

                return Proc.ProcessBuffer(Buffer, StartIndex, Count, SingleTag);

            }
            finally
            {Proc.Free(); }

        }



        public long ProcessStream(Stream Stream, long Count)
        {

            long result;

    

            result = ProcessStream(Stream, Count, false);

            return result;

        }



        public long ProcessStream(Stream Stream, long Count, bool SingleTag)
        {

            TElASN1StreamProcessor Proc;
            Proc = CreateAndSetupStreamProcessor();
            try
            {

                return Proc.ProcessStream(Stream, Count, true, SingleTag);

            }
            finally
            {Proc.Free(); }

        }



        public int AddKnownPath(TElASN1TagPath Path, TSBASN1TagPathHandler Handler,
            bool TransferOwnership, bool CreateCopy)
        {

            TElASN1TagPath PathCopy;

            if (CreateCopy)
            {

                PathCopy = new TElASN1TagPath();
                PathCopy.Assign(Path);

                PathCopy.FOwned = true;

            }

            else
            {

                PathCopy = Path;

                PathCopy.FOwned = TransferOwnership;

            }



            PathCopy.FHandler = Handler;

            int result = FPaths.Add(PathCopy);

            return result;

        }


        public int AddKnownPath(string Path, TSBASN1TagPathHandler Handler)
        {

            TElASN1TagPath PathCopy;

    

            PathCopy = new TElASN1TagPath();

            PathCopy.InitFromString(Path);



            PathCopy.FHandler = Handler;

            PathCopy.FOwned = true;

            int result = FPaths.Add(PathCopy);

            return result;

        }


        public int AddKnownPath(string Path)
        {

            TElASN1TagPath PathCopy;

    

            PathCopy = new TElASN1TagPath();

            PathCopy.InitFromString(Path);



            PathCopy.FHandler = null;

            PathCopy.FOwned = true;

            int result = FPaths.Add(PathCopy);

            return result;

        }


        public void RemoveKnownPath(int Index)
        {

            TElASN1TagPath Path;

    

            Path = (FPaths[Index] as TElASN1TagPath);

            FPaths.RemoveAt(Index);



            if (Path.FOwned)
            {
                object TempObj = Path;

                SBUtils.__Global.FreeAndNil(ref TempObj);
                Path = (TElASN1TagPath)TempObj;

            }

        }


        public void ClearKnownPaths()
        {

            int i;

            TElASN1TagPath Path;

    

            for (i = 0; i <= FPaths.Count - 1; i++)
            {

                Path = (FPaths[i] as TElASN1TagPath);

                if (Path.FOwned)
                {
                    object TempObj = Path;

                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    Path = (TElASN1TagPath)TempObj;

                }

            }



            FPaths.Clear();

        }
    #endif
    #endregion









    #region Public properties
    #if !SB_NO_PROPERTIES

        [System.Runtime.CompilerServices.IndexerName("Paths")]
        public TElASN1TagPath this[int Index]
        {

            get { return GetPath(Index); }

        }



        public int PathCount
        {

            get { return GetPathCount(); }

        }



        // Specifies whether this parser should tolerate unknown paths during parsing.

        public bool TolerateUnknownPaths
        {

            get { return FTolerateUnknownPaths; }

            set { FTolerateUnknownPaths = value; }

        }



        // Specifies user-defined data.

        public object UserData
        {

            get { return FUserData; }

            set { FUserData = value; }

        }


        public event TSBASN1TagPathHandler OnKnownPath
        {
          add { FOnKnownPath = (TSBASN1TagPathHandler)Delegate.Combine(FOnKnownPath, value); }
          remove { FOnKnownPath = (TSBASN1TagPathHandler)Delegate.Remove(FOnKnownPath, value); }
        }

        
  
        public event TSBASN1TagPathHandler OnUnknownPath
        {
          add { FOnUnknownPath = (TSBASN1TagPathHandler)Delegate.Combine(FOnUnknownPath, value); }
          remove { FOnUnknownPath = (TSBASN1TagPathHandler)Delegate.Remove(FOnUnknownPath, value); }
        }
    #endif
    #endregion



    }

}
