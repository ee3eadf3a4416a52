using System;
using System.IO;
using SBUtils;
using SBRDN;
using SBBaseClasses;
using SBLists;
using SBStringList;
using SBConstants;
namespace SBDCEnc{
  #region Exceptions


/// <summary>
/// The class for DC encoding exceptions.
/// </summary>
public class EElDCEncodingError : ESecureBlackboxError {
    public EElDCEncodingError(string AMessage) : base(AMessage) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
    }

    public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
    }

    public EElDCEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
    }

    public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
    }

    public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
    }

    public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }

    public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }

    public EElDCEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
    }
}


  #endregion


  #region Encodings


// ###########################################################
/// <summary>
/// The prototype for all DC encodings.
/// It will only call methods that should be overriden in the descendants.
/// </summary>
public class TElDCEncoding : TSBDisposableBase {
    public TElDCEncoding() : base() {
    }

    /// <summary>
    /// This function shall save DC node tree to the specified stream.
    /// </summary>
    /// <param name="Root">DC node tree to save.</param>
    /// <param name="Stream">Output stream.</param>
    public virtual void Encode(TElDCNode Root, System.IO.Stream Stream) {
        throw new EElDCEncodingError("Method not implemented. Use derived classes.");
    }

    /// <summary>
    /// This function shall load DC node tree from the specified stream.
    /// </summary>
    /// <param name="Root">DC node tree to load into.</param>
    /// <param name="Stream">Input stream.</param>
    /// <param name="Count">Count of bytes to load. May be -1, in which case all bytes till the end of the stream will be loaded.</param>
    public virtual void Decode(TElDCNode Root, System.IO.Stream Stream, int Count) {
        throw new EElDCEncodingError("Method not implemented. Use derived classes.");
    }

    /// <summary>
    /// Implemented in TElDCEncoding and overridden in TElDCXMLEncoding and TElDCJSONEncoding.
    /// </summary>
    public virtual string GetName() {
        string Result = "";
        Result = "Base";
        return Result;
    }

    /// <summary>
    /// This function shall return human readable encoding description.
    /// </summary>
    public virtual string GetDescription() {
        string Result = "";
        Result = "A prototype class for all DC encodings. Please do not use this class explicitly, use descendant classes instead.";
        return Result;
    }

} // TElDCEncoding


// ###########################################################
public class TElDCNode: TSBDisposableBase {

    protected SBLists.ArrayList FNodes;
    protected string FName;
    protected string FValue;
    protected SBStringList.TElStringList FParams;

    public TElDCNode() : base() {
        FName = SBStrUtils.__Global.EmptyString;
        FNodes = new SBLists.ArrayList();
        FParams = new SBStringList.TElStringList();
        FValue = SBStrUtils.__Global.EmptyString;
    }

    protected int GetNodeCount() {
        int Result = 0;
        Result = FNodes.Count;
        return Result;
    }

    protected TElDCEncoding GetDefaultEncoding() {
        TElDCEncoding Result = null;
        Result = __Global.GetDefaultDCEncoding();
        return Result;
    }

    /// <summary>
    /// Children are freed through Clear before the list itself is freed, because the list does not
    /// free its items.
    /// </summary>
    public override void Destroy()
    {
        SBUtils.__Global.ReleaseString(ref FName);
        SBUtils.__Global.ReleaseString(ref FValue);
        this.Clear();
        object NodesObj = FNodes;
        SBUtils.__Global.FreeAndNil(ref NodesObj);
        FNodes = null;
        object ParamsObj = FParams;
        SBUtils.__Global.FreeAndNil(ref ParamsObj);
        FParams = null;
        base.Destroy();
    }


    /// <summary>
    /// Throws on an out-of-range Index; there is no bounds check here.
    /// </summary>
    protected TElDCNode GetNode(int Index) {
        TElDCNode Result = null;
        Result = FNodes[Index] as TElDCNode;
        return Result;
    }

    /// <summary>
    /// Adds the new node to the list of child nodes.<br/>
    /// </summary>
    /// <returns>
    /// Index of the newly added node<br/>
    /// </returns>
    public int AddNode() {
        int Result = 0;
        Result = FNodes.Add(new TElDCNode());
        return Result;
    }

    /// <summary>
    /// Adds the new node to the list of child nodes.<br/>
    /// </summary>
    /// <remarks>
    /// Node::Name is set to "Name",  Node::Value is set to "Value".<br/>
    /// </remarks>
    public int AddNode(string Name, string Value) {
        int Result = 0;
        Result = this.AddNode();
        this[Result].Name = Name;
        this[Result].Value = Value;
        return Result;
    }

    /// <summary>
    /// Adds the new node to the list of child nodes.<br/>
    /// </summary>
    /// <remarks>
    /// Node::Name is set to "Name",  Node::Value is the string represented value.<br/>
    /// </remarks>
    /// <param name="Name">
    /// Node name.<br/>
    /// </param>
    /// <param name="Value">
    /// Integer value for the node.<br/>
    /// </param>
    public int AddNode(string Name, int Value) {
        int Result = 0;
        Result = this.AddNode();
        this[Result].Name = Name;
        this[Result].Value = SBStrUtils.__Global.IntToStr(Value);
        return Result;
    }

    /// <summary>
    /// Adds the new node to the list of child nodes.<br/>
    /// </summary>
    /// <remarks>
    /// Node::Name is set to "Name",  Node::Value is the string represented value.<br/>
    /// </remarks>
    /// <param name="Name">
    /// Node name.<br/>
    /// </param>
    /// <param name="Value">
    /// Boolean value for the node.<br/>
    /// </param>
    public int AddNode(string Name, bool Value) {
        int Result = 0;
        Result = this.AddNode();
        this[Result].Name = Name;
        // Stored as the strings from BooleanStrings so that StrToBoolean can read it back
        // case-insensitively.
        this[Result].Value = __Global.BooleanToStr(Value);
        return Result;
    }

    /// <summary>
    /// Adds the new node to the list of child nodes.<br/>
    /// </summary>
    /// <remarks>
    /// Node::Name is set to "Name".<br/>
    /// </remarks>
    public int AddNode(string Name, TElRelativeDistinguishedName Value, string ElemName) {
        int Result = 0;
        int i = 0;
        int idx = 0;
        TElDCNode pn = null;
        Result = this.AddNode();
        TElDCNode Added = this[Result];
        Added.Name = Name;
        for (i = 0; i <= Value.Count - 1; i++) {
            idx = Added.AddNode();
            pn = Added[idx];
            pn.Name = ElemName;
            pn.Params.Add("oid=" + SBUtils.__Global.BinaryToString(Value.get_OIDs(i)));
            pn.Params.Add("tag=" + SBStrUtils.__Global.IntToStr((int)(Value.get_Tags(i))));
            pn.Value = SBUtils.__Global.BinaryToString(Value[i]);
        } 
        return Result;
    }

    /// <summary>
    /// Adds the new node to the list of child nodes.<br/>
    /// </summary>
    /// <remarks>
    /// Node::Name is set to "Name".<br/>
    /// </remarks>
    public int AddNode(string Name, TElStringList Value, string ElemName) {
        int Result = 0;
        int i = 0;
        int idx = 0;
        TElDCNode ln = null;
        Result = this.AddNode();
        TElDCNode Added = this[Result];
        Added.Name = Name;
        for (i = 0; i <= Value.Count - 1; i++) {
            idx = Added.AddNode();
            ln = Added[idx];
            ln.Name = ElemName;
            ln.Value = Value[i];
        } 
        return Result;
    }

    /// <summary>
    /// Frees the child and then removes it, so indexes of later children shift down by one.
    /// </summary>
    public void RemoveNode(int Index) {
        (FNodes[Index] as TElDCNode).Free();
        FNodes.RemoveAt(Index);
    }

    public void Clear() {
        int i = 0;
        for (i = 0; i <= FNodes.Count - 1; i++) {
            (FNodes[i] as TElDCNode).Free();
        } 
        FNodes.Clear();
    }

    /// <summary>
    /// Returns the value of the first direct child named Name; duplicate names after it are
    /// ignored. The name comparison is case-sensitive.
    /// </summary>
    public string ReadString(string Name, string Default, bool RaiseExceptionIfNotFound) {
        string Result = "";
        int i = 0;
        bool Found = false;
        Found = false;
        for (i = 0; i <= this.NodeCount - 1; i++) {
            if ((this[i].Name == Name)) {
                Result = this[i].Value;
                Found = true;
                break;
            }
        } 
        if ((!Found)) {
            if (RaiseExceptionIfNotFound) {
                throw new EElDCEncodingError("Required node not found");
            }
            else {
                Result = Default;
            }
        } 
        return Result;
    }

    public int ReadInteger(string Name, int Default, bool RaiseExceptionIfNotFound) {
        int Result = 0;
        // Default goes through IntToStr and StrToInt, so a missing node returns Default. A present
        // but non-numeric value fails inside StrToInt.
        Result = SBStrUtils.__Global.StrToInt(this.ReadString(Name, SBStrUtils.__Global.IntToStr(Default), RaiseExceptionIfNotFound));
        return Result;
    }

    public bool ReadBoolean(string Name, bool Default, bool RaiseExceptionIfNotFound) {
        bool Result = false;
        // A present value that is neither "true" nor "false" in any case raises EElDCEncodingError
        // even when a Default is given.
        Result = __Global.StrToBoolean(this.ReadString(Name, __Global.BooleanToStr(Default), RaiseExceptionIfNotFound));
        return Result;
    }

    /// <summary>
    /// Appends entries to Rdn and does not clear it first. A missing "oid" parameter gives an empty
    /// OID, and a missing or non-numeric tag gives 0.
    /// </summary>
    public void ReadRDN(string Name, TElRelativeDistinguishedName Rdn, bool RaiseExceptionIfNotFound) {
        int i = 0;
        int j = 0;
        int k = 0;
        byte[] oid = null;
        byte[] val = null;
        bool Found = false;
        string ss = "";
        string n = "";
        string v = "";
        TElDCNode pn = null;
        val = SBUtils.__Global.EmptyArray();
        oid = SBUtils.__Global.EmptyArray();
        Found = false;
        for (i = 0; i <= this.NodeCount - 1; i++) {
            if ((this[i].Name == Name)) {
                for (j = 0; j <= this[i].NodeCount - 1; j++) {
                    oid = SBUtils.__Global.EmptyArray();
                    ss = "";
                    pn = this[i][j];
                    for (k = 0; k <= pn.Params.Count - 1; k++) {
                        SBStrUtils.__Global.StringSplitPV(pn.Params[k], out n, out v);
                        if ((n == "oid")) {
                            oid = SBEncoding.__Global.Base16DecodeString(v);
                        }
                        else if ((n == "tag")) {
                            ss = v;
                        }
                    } 
                    val = SBEncoding.__Global.Base16DecodeString(pn.Value);
                    // The tag is truncated to a byte, so for example "300" becomes 44.
                    Rdn.Add(oid, val, (byte)(SBStrUtils.__Global.StrToIntDef(ss, 0)));
                } 
                Found = true;
                break;
            }
        } 
        if ((!Found)) {
            if (RaiseExceptionIfNotFound) {
                throw new EElDCEncodingError("Required node not found");
            }
        } 
    }

    /// <summary>
    /// Appends the values of the first matching node's children to Lst and does not clear Lst
    /// first.
    /// </summary>
    public void ReadStringList(string Name, TElStringList Lst, bool RaiseExceptionIfNotFound) {
        int i = 0;
        int j = 0;
        bool Found = false;
        Found = false;
        for (i = 0; i <= this.NodeCount - 1; i++) {
            if ((this[i].Name == Name)) {
                for (j = 0; j <= this[i].NodeCount - 1; j++) {
                    Lst.Add(this[i][j].Value);
                } 
                Found = true;
                break;
            }
        } 
        if ((!Found)) {
            if (RaiseExceptionIfNotFound) {
                throw new EElDCEncodingError("Required node not found");
            }
        } 
    }

    /// <summary>
    /// A null Encoding falls back to the process-wide default set by SetDefaultDCEncoding; it
    /// throws if none is set.
    /// </summary>
    public void LoadFromStream(System.IO.Stream Stream, int Count, TElDCEncoding Encoding) {
        if ((Encoding == null))
            Encoding = this.GetDefaultEncoding();
        if ((Encoding == null))
            throw new EElDCEncodingError("Encoding object not found");
        Encoding.Decode(this, Stream, Count);
    }

    public void SaveToStream(System.IO.Stream Stream, TElDCEncoding Encoding) {
        if ((Encoding == null))
            Encoding = this.GetDefaultEncoding();
        if ((Encoding == null))
            throw new EElDCEncodingError("Encoding object not found");
        Encoding.Encode(this, Stream);
    }
	[System.Runtime.CompilerServices.IndexerName("Nodes")]
    public TElDCNode this[int Index]
    {
        get
        {
            return GetNode(Index);
        }
    }
	
    public int NodeCount
    {
        get
        {
            return GetNodeCount();
        }
    }
	

    public string Name
    {
        get
        {
            return FName;
        }
        set
        {
            FName = value;
        }
    }

    public string Value
    {
        get
        {
            return FValue;
        }
        set
        {
            FValue = value;
        }
    }

    public SBStringList.TElStringList Params
    {
        get
        {
            return FParams;
        }
    }
} // TElDCNode
  #endregion
// ###########################################################
public class __Global
{
    internal const string SNotImplementedUseDerivedClasses = "Method not implemented. Use derived classes.";
    internal const string SBadBooleanValue = "Bad boolean value";
    internal const string SRequiredNodeNotFound = "Required node not found";
    internal const string SEncodingObjectNotFound = "Encoding object not found";

    /// <summary>
    /// Process-wide default encoding. It is shared by all nodes and is not synchronized.
    /// </summary>
    internal static TElDCEncoding G_DCDefaultEncoding = null;

    public static void SetDefaultDCEncoding(TElDCEncoding Value)
    {
        G_DCDefaultEncoding = Value;
    }

    public static TElDCEncoding GetDefaultDCEncoding()
    {
        TElDCEncoding Result = default(TElDCEncoding);
        Result = G_DCDefaultEncoding;
        return Result;
    }

    /// <summary>
    /// Converts boolean value to string.<br/>
    /// </summary>
    /// <remarks>
    /// For true, "True" is returned; for False - "False".<br/>
    /// </remarks>
    internal static string BooleanToStr(bool V)
    {
        string Result = "";
        // Index 1 holds the true string and index 0 the false string.
        Result = SBConstants.__Global.BooleanStrings[V ? (1) : (0)];
        return Result;
    }

    /// <summary>
    /// Converts string to boolean value.<br/>
    /// </summary>
    /// <remarks>
    /// For "False", False is returned; for "True", True is returned (case-insensitive).<br/>
    /// If the value is different from these, EElDCEncodingError is raised.<br/>
    /// </remarks>
    /// <exception cref=" EElDCEncodingError">
    /// If the value is different from "False" or "True".<br/>
    /// </exception>
    internal static bool StrToBoolean(string S)
    {
        bool Result = false;
        string s = "";
        // Comparison is case-insensitive, so "TRUE" and "True" both parse. Surrounding whitespace
        // is not trimmed and makes the value invalid.
        s = SBStrUtils.__Global.LowerCase(S);

        if ((s == "true"))
        {
            Result = true;
        }
        else if ((s == "false"))
        {
            Result = false;
        }
        else
        {
            throw new EElDCEncodingError(SBadBooleanValue);
        }

        return Result;
    }
}

public class Unit : __Global
{
}
}
