using System;
using SBUtils;
using SBStringList;
using SBStrUtils;

namespace SBPDF
{

using SBPDFCore;
/// <summary>
///<para>Represents the Requirement Handler entry of a URBlock.</para>
/// </summary>
///<remarks><para>The Requirement Handler entry contains information about which method of <see cref="T:SBPDF.TElPDFRequirement">Requirement</see> will apply assessment. </para>
/// </remarks>
public class TElPDFRequirementHandler : SBBaseClasses.TSBDisposableBase
{
    
protected internal string FHandlerType;
    
protected internal string FScriptName;
    
///<summary>
///<para>Used to retrieve a string representing the type of the handler entry.  </para>
///</summary>
///<value><para>The type of handler entry.</para>
///</value>
public string HandlerType
{
get
{
	return FHandlerType;
}
}
    
///<summary>
///<para>Used to retrieve the name of the JavaScript which will apply assessment.  </para>
///</summary>
///<value><para>The name of the JavaScript which will apply assessment.</para>
///</value>
public string ScriptName
{
get
{
	return FScriptName;
}
}
    
///<summary>
///<para>Constructs an instance of <b>TElPDFRequirementHandler</b>.</para>
///</summary>
public TElPDFRequirementHandler()
{
    FHandlerType = SBStrUtils.__Global.EmptyString;
    FScriptName = SBStrUtils.__Global.EmptyString;
}
    
///<summary>
///<para>Frees the resources for <b>TElPDFRequirementHandler</b>.</para>
///</summary>
public override void Destroy()
{
    SBUtils.__Global.ReleaseString(ref FHandlerType);
    SBUtils.__Global.ReleaseString(ref FScriptName);
    base.Destroy();
}
}

/// <summary>
///<para>Represents the Requirement entry of a URBlock.</para>
/// </summary>
///<remarks><para>Arbitrary requirements that must be satisfied in order for a document to be considered valid. </para>
/// </remarks>
public class TElPDFRequirement : SBBaseClasses.TSBDisposableBase
{
    
protected internal string FReqType;
    
protected internal SBLists.ArrayList FReqHandlers;
    
protected internal int GetReqHandlerCount()
{
    int Result;
    Result = FReqHandlers.Count;
    return Result;
}
    
///<summary>
///<para>Used to retrieve a <see cref="T:SBPDF.TElPDFRequirementHandler">requirement handler</see> representing a JavaScript which will apply assessment.</para>
///</summary>
///<param name="Index"><para>The index of the Requirement Handler entry in Handlers array.   </para>
///</param>
public TElPDFRequirementHandler GetReqHandler(int Index)
{
    TElPDFRequirementHandler Result = FReqHandlers[Index] as TElPDFRequirementHandler;
	return Result;
}

///<summary>
///<para>Used to retrieve a string representing the type of the requirement.  </para>
///</summary>
///<value><para>The type of requirement.</para>
///</value>
public string RequirementType
{
get
{
	return FReqType;
}
}
    
///<summary>
///<para>Used to retrieve the number of the <see cref="T:SBPDF.TElPDFRequirementHandler">requirement handlers</see> in the <b>Handlers</b> array.  </para>
///</summary>
///<value><para>The number of Requirement Handlers in the <b>Handlers</b> array.</para>
///</value>
public int HandlerCount
{
get
{
	return GetReqHandlerCount();
}
}

    /// <summary>
    ///<para>Indexed property for Requirement Handlers.</para>
    /// </summary>
    ///<remarks><para>This property is not accessible at design time and in read and write mode.</para>
    /// </remarks>
[System.Runtime.CompilerServices.IndexerName("Handlers")]
public TElPDFRequirementHandler this[int Index]
{
get
{
	return GetReqHandler(Index);
}
}
    
///<summary>
///<para>Constructs an instance of <b>TElPDFRequirement</b>.</para>
///</summary>
public TElPDFRequirement()
{
    FReqHandlers = new SBLists.ArrayList();
    FReqType = SBStrUtils.__Global.EmptyString;
}
    
///<summary>
///<para>Frees the resources for <b>TElPDFRequirement</b>.</para>
///</summary>
public override void Destroy()
{
    // Each handler is owned by this list and is freed before the list itself. An empty list skips
    // the loop, because stop_8 is -1.
    int i;
    int stop_8;
    i = 0;
    stop_8 = FReqHandlers.Count - 1;
    if (i <= stop_8)
    {
        do
        {
            (FReqHandlers[i] as TElPDFRequirementHandler).Free();
            FReqHandlers[i] = null;
            ++i;
        } while (i != (stop_8 + 1));
    }
    object TempObject;
    TempObject = FReqHandlers;
    SBUtils.__Global.FreeAndNil(ref TempObject);
    FReqHandlers = (SBLists.ArrayList) TempObject;
    SBUtils.__Global.ReleaseString(ref FReqType);
    base.Destroy();
}
}

/// <summary>
///<para>Represents a specific reference to a digital signature.</para>
/// </summary>
public class TElPDFSigRefEntry : SBBaseClasses.TSBDisposableBase
{
    
protected internal short FDocMDPAccessPermissions;
    
protected internal TElPDFURProperties FProperties;
    
protected internal short FDigestMethod;
    
protected internal short FTransformMethod;
    
protected internal bool FValid;
    
protected internal TElPDFObject FData;
    
protected internal byte[] FDigestValue;
    
protected internal int FDigestOffset;
    
protected internal int FDigestSize;
    
protected internal int FP;
    
protected internal string FV;
    
protected internal short FAction;
    
protected internal TElStringList FFields;
    
/// <summary>
/// Builds a new SigRef dictionary for Doc. This is called for writing; reading goes through
/// LoadFromDictionary, which does not set FValid.
/// </summary>
protected internal TElPDFDictionary CreateDict(TElPDFDocument Doc)
{
    TElPDFDictionary Result;
    TElPDFIndirect Indirect;
    TElPDFIndirect DataIndirect;
    int ObjNum = 0;
    int GenNum = 0;
    TElPDFDictionary Dict;
    string DigestMethod;
    TElPDFArray Digest;
    TElPDFString DigestValue;
    
    Dict = Doc.GetDocumentCatalog();
    if (Dict != null)
    {
        if (Dict.Parent is TElPDFIndirect)
        {
            Indirect = Dict.Parent as TElPDFIndirect;
        }
        else
        {
            Indirect = null;
        }
    }
    else
    {
        Indirect = null;
    }
    // Data points to the indirect object that holds FData. If FData is not held by one, or if
    // FData is null, the document catalog is used instead. When neither exists, the Data entry is
    // left out.
    if (FData != null)
    {
        if (FData.Parent is TElPDFIndirect)
        {
            DataIndirect = FData.Parent as TElPDFIndirect;
        }
        else
        {
            DataIndirect = null;
        }
        if (DataIndirect == null)
        {
            DataIndirect = Indirect;
        }
    }
    else
    {
        DataIndirect = Indirect;
    }
    Result = new TElPDFDictionary(Doc.PDFFile);
    SBPDFCore.__Global.AddNameObjectToDictionary(Result, "Type", "SigRef");
    // Only the codes 1 to 5 are written. Any other code leaves out the TransformMethod entry, but
    // the digest entries are still added.
    if (FTransformMethod == (short) (1))
    {
        SBPDFCore.__Global.AddNameObjectToDictionary(Result, "TransformMethod", "DocMDP");
        Dict = new TElPDFDictionary(Doc.PDFFile);
        SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Type", "TransformParams");
        SBPDFCore.__Global.AddIntObjectToDictionary(Dict, "P", FP);
        // An empty or null V falls back to "1.2", so the V entry is always written.
        if ((FV == null ? 0 : FV.Length) > 0)
        {
            SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "V", FV);
        }
        else
        {
            SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "V", "1.2");
        }
        Dict.Render = true;
        Result.Add(SBUtils.__Global.BytesOfString("TransformParams"), Dict);
    }
    else
    {
        if (FTransformMethod == (short) (3))
        {
            SBPDFCore.__Global.AddNameObjectToDictionary(Result, "TransformMethod", "FieldMDP");
            Dict = new TElPDFDictionary(Doc.PDFFile);
            SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Type", "TransformParams");
            if ((FV == null ? 0 : FV.Length) > 0)
            {
                SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "V", FV);
            }
            else
            {
                SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "V", "1.2");
            }
            __Global.AddFieldMDPActionToDictionary(Dict, FAction);
            __Global.AddFieldMDPFieldsToDictionary(Doc, Dict, FFields);
            Dict.Render = true;
            // FieldMDP parameters go into their own indirect object and are referred to by
            // reference. DocMDP parameters stay inline in the dictionary.
            Doc.CreateIndirectObject(Dict, ref ObjNum, ref GenNum);
            Result.Add(SBUtils.__Global.BytesOfString("TransformParams"), Doc.CreateReference(ObjNum, GenNum));
        }
        else
        {
            if (FTransformMethod == (short) (2))
            {
                SBPDFCore.__Global.AddNameObjectToDictionary(Result, "TransformMethod", "UR");
            }
            else
            {
                if (FTransformMethod == (short) (5))
                {
                    SBPDFCore.__Global.AddNameObjectToDictionary(Result, "TransformMethod", "UR3");
                }
                else
                {
                    if (FTransformMethod == (short) (4))
                    {
                        SBPDFCore.__Global.AddNameObjectToDictionary(Result, "TransformMethod", "Identity");
                    }
                }
            }
        }
    }
    Digest = new TElPDFArray(Doc.PDFFile);
    SBPDFCore.__Global.AddIntObjectToArray(Digest, 0);
    SBPDFCore.__Global.AddIntObjectToArray(Digest, 0);
    // The two zeros are written as placeholders for offset and length; the trailing spaces reserve
    // room in the output so larger numbers can be written in place later without shifting the
    // bytes that follow.
    Digest.After = SBUtils.__Global.BytesOfString("                    ");
    Digest.Render = true;
    Result.Add(SBUtils.__Global.BytesOfString("DigestLocation"), Digest);
    DigestValue = new TElPDFString(Doc.PDFFile);
    DigestValue.Encoding = SBPDFCore.TPDFStringEncoding.seHexadecimal;
    if (FDigestMethod == (short) (1))
    {
        // A hex string of 32 characters reserves 16 bytes, the MD5 digest size, so the real digest
        // can be patched in after the document is written without changing its length.
        DigestValue.Str = "                                ";
        DigestMethod = "MD5";
    }
    else
    {
        // Any method other than MD5 gets 40 hex characters, 20 bytes, the SHA1 digest size; for
        // example, 255 is written as SHA1 here.
        DigestValue.Str = "                                        ";
        DigestMethod = "SHA1";
    }

    Result.Add(SBUtils.__Global.BytesOfString("DigestValue"), DigestValue);
    SBPDFCore.__Global.AddNameObjectToDictionary(Result, "DigestMethod", DigestMethod);
    SBUtils.__Global.ReleaseString(ref DigestMethod);
    if (DataIndirect != null)
    {
        SBPDFCore.__Global.AddReferenceToDictionary(Result, "Data", Doc.CreateReference(DataIndirect.ObjNumber, DataIndirect.GenNumber));
    }
    Result.Render = true;

	return Result;
}
    
/// <summary>
/// Reads a SigRef dictionary into this entry. Unknown TransformMethod, DigestMethod or Action names
/// map to 255. Any fields that are not present keep their earlier values, except FData, which is
/// reset.
/// </summary>
protected internal void LoadFromDictionary(TElPDFDictionary Dict)
{
    string DigestMethod = null, TransformMethod = null;
    TElPDFObject Obj;
    string AssmtAction = null;
    TElPDFArray Arr;
    TElPDFDictionary TransformDict;
    int I;
    try {
    // The last argument differs from the one for DigestMethod. A missing TransformMethod gives "",
    // which matches no name and so becomes 255.
    TransformMethod = SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "TransformMethod", "", true);
    if (SBUtils.__Global.CompareStr(TransformMethod, "DocMDP") == 0)
    {
        FTransformMethod = (short) (1);
    }
    else
    {
        if (SBUtils.__Global.CompareStr(TransformMethod, "FieldMDP") == 0)
        {
            FTransformMethod = (short) (3);
        }
        else
        {
            if (SBUtils.__Global.CompareStr(TransformMethod, "UR") == 0)
            {
                FTransformMethod = (short) (2);
            }
            else
            {
                if (SBUtils.__Global.CompareStr(TransformMethod, "UR3") == 0)
                {
                    FTransformMethod = (short) (5);
                }
                else
                {
                    if (SBUtils.__Global.CompareStr(TransformMethod, "Identity") == 0)
                    {
                        FTransformMethod = (short) (4);
                    }
                    else
                    {
                        FTransformMethod = (short) (255);
                    }
                }
            }
        }
    }
    // A missing DigestMethod defaults to MD5, which is the same as the constructor's default.
    DigestMethod = SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "DigestMethod", "MD5", false);
    if (SBUtils.__Global.CompareStr(DigestMethod, "MD5") == 0)
    {
        this.DigestMethod = (short) (1);
    }
    else
    {
        if (SBUtils.__Global.CompareStr(DigestMethod, "SHA1") == 0)
        {
            this.DigestMethod = (short) (2);
        }
        else
        {
            this.DigestMethod = (short) (255);
        }
    }
    // FDigestValue is replaced rather than appended to.
    FDigestValue = SBPDFCore.__Global.GetStringObjectFromDictionary(Dict, "DigestValue", false);
    Obj = Dict.GetItemByName("Data");
    if (Obj is TElPDFRef && (Obj as TElPDFRef).Obj != null)
    {
        FData = (Obj as TElPDFRef).Obj.Obj;
    }
    else
    {
        FData = null;
    }
    // Only DocMDP and FieldMDP entries read DigestLocation. Both values must be present as a
    // two-element array; otherwise offset and size keep their earlier values.
    if (FTransformMethod == (short) (1) || FTransformMethod == (short) (3))
    {
        Obj = Dict.GetItemByName("DigestLocation");
        if (Obj is TElPDFRef && (Obj as TElPDFRef).Obj != null)
        {
            Obj = (Obj as TElPDFRef).Obj.Obj;
        }
        if (Obj is TElPDFArray && (Obj as TElPDFArray).Count == 2)
        {
            Arr = Obj as TElPDFArray;
            Obj = Arr[0];
            if (Obj is TElPDFReal)
            {
                FDigestOffset = (int) ((Obj as TElPDFReal).IntValue);
            }
            Obj = Arr[1];
            if (Obj is TElPDFReal)
            {
                FDigestSize = (int) ((Obj as TElPDFReal).IntValue);
            }
        }
    }
    // TransformParams may be inline or indirect, so a reference is resolved first. Anything that
    // is not a dictionary leaves TransformDict null.
    Obj = Dict.GetItemByName("TransformParams");
    if (Obj is TElPDFRef && (Obj as TElPDFRef).Obj != null)
    {
        Obj = (Obj as TElPDFRef).Obj.Obj;
    }
    if (Obj is TElPDFDictionary)
    {
        TransformDict = Obj as TElPDFDictionary;
    }
    else
    {
        TransformDict = null;
    }
    if (FTransformMethod == (short) (1))
    {
        // TransformDict may be null at this point. In that case P defaults to 2 and V to "1.2",
        // which match the constructor's P and the writer's fallback V.
        FP = SBPDFCore.__Global.GetIntObjectFromDictionary(TransformDict, "P", 2, false);
        FV = SBPDFCore.__Global.GetNameObjectFromDictionary(TransformDict, "V", "1.2", false);
    }
    else
    {
        if (FTransformMethod == (short) (3))
        {
            AssmtAction = SBPDFCore.__Global.GetNameObjectFromDictionary(TransformDict, "Action", "", true);
            if (SBUtils.__Global.CompareStr(AssmtAction, "All") == 0)
            {
                FAction = (short) (1);
            }
            else
            {
                if (SBUtils.__Global.CompareStr(AssmtAction, "Include") == 0)
                {
                    FAction = (short) (2);
                }
                else
                {
                    if (SBUtils.__Global.CompareStr(AssmtAction, "Exclude") == 0)
                    {
                        FAction = (short) (3);
                    }
                    else
                    {
                        FAction = (short) (255);
                    }
                }
            }
            // TransformDict is used here without a null check, so a FieldMDP entry is expected to
            // have a TransformParams dictionary.
            Obj = TransformDict.GetItemByName("Fields");
            if (Obj is TElPDFRef && (Obj as TElPDFRef).Obj != null)
            {
                Obj = (Obj as TElPDFRef).Obj.Obj;
            }
            if (Obj is TElPDFArray)
            {
                Arr = Obj as TElPDFArray;
                {
                    int stop_9 = (int) (Arr.Count - 1);
                    I = 0;
                    if (I <= stop_9)
                    {
                        do
                        {
                            Obj = Arr[I];
                            // Entries that are not strings are skipped. Field names are appended
                            // to FFields, which is not cleared first, so loading twice into one
                            // entry gives duplicate names.
                            if (Obj is TElPDFString)
                            {
                                FFields.Add((Obj as TElPDFString).Str);
                            }
                            ++I;
                        } while (I != (stop_9 + 1));
                    }
                }
            }
        }
    }
	} finally {SBUtils.__Global.ReleaseString(ref TransformMethod);SBUtils.__Global.ReleaseString(ref DigestMethod);SBUtils.__Global.ReleaseString(ref AssmtAction);}
}
    
///<summary>
///<para>Used to retrieve a  <see cref="T:SBPDF.TElPDFURProperties">wrapper</see> object that allows simple manipulation of the properties of the Usage Rights dictionary if the transformation method is UR3.</para>
///</summary>
///<value><para>A <see cref="T:SBPDF.TElPDFURProperties">wrapper object</see> for manipulating UR3 access rights.</para>
///</value>
protected internal TElPDFURProperties GetURProperties()
{
    TElPDFURProperties Result;
    if (FProperties == null)
    {
        FProperties = new TElPDFURProperties();
    }
    Result = FProperties;
    return Result;
}
    
///<summary>
///<para>Constructs an instance of <b>TElPDFSigRefEntry</b>.</para>
///</summary>
public TElPDFSigRefEntry()
{
    // The defaults describe a DocMDP entry with MD5, P = 2, empty V and an undefined FieldMDP
    // action (255).
    FFields = new TElStringList();
    FP = 2;
    FDocMDPAccessPermissions = 0;
    FProperties = null;
    FDigestMethod = (short) (1);
    FTransformMethod = (short) (1);
    FValid = false;
    FData = null;
    SBUtils.__Global.SetLength(ref FDigestValue, 0);
    FDigestOffset = 0;
    FDigestSize = 0;
    FV = SBStrUtils.__Global.EmptyString;
    FAction = (short) (255);
}
    
///<summary>
///<para>Frees the resources for <b>TElPDFSigRefEntry</b>.</para>
///</summary>
public override void Destroy()
{
    object TempObject;
    TempObject = FFields;
    SBUtils.__Global.FreeAndNil(ref TempObject);
    FFields = (TElStringList) TempObject;
    TempObject = FProperties;
    SBUtils.__Global.FreeAndNil(ref TempObject);
    FProperties = (TElPDFURProperties) TempObject;
    SBUtils.__Global.ReleaseArray(ref FDigestValue);
    SBUtils.__Global.ReleaseString(ref FV);
    base.Destroy();
}

///<summary>
///<para>Determines whether the signature reference is valid.</para>
///</summary>
///<value><para>A Boolean value indicating whether the signature reference is valid.</para>
///</value>
public bool Valid
{
get
{
	return FValid;
}
}

///<summary>
///<para>Used to retrieve an access permissions identifier for a document-modifying signature.</para>
///</summary>
///<value><para>An access permissions identifier.</para>
///</value>
public short DocMDPAccessPermissions
{
get
{
	return FDocMDPAccessPermissions;
}
set
{
	FDocMDPAccessPermissions = value;
}
}
public short FieldMDPAction
{
get
{
	return FAction;
}
set
{
	FAction = value;
}
}
public TElStringList FieldMDPFields
{
get
{
	return FFields;
}
}

///<summary>
///<para>Used to set the identifier of the digest method to use.</para>
///</summary>
///<value><para>The identifier of the digest method.</para>
///</value>
public short DigestMethod
{
get
{
	return FDigestMethod;
}
set
{
	FDigestMethod = value;
}
}

///<summary>
///<para>Used to set the identifier of the transformation method to apply.</para>
///</summary>
///<value><para>A transformation method identifier.</para>
///</value>
public short TransformMethod
{
get
{
	return FTransformMethod;
}
set
{
	FTransformMethod = value;
}
}

///<summary>
///<para>Used to retrieve a wrapper object for manipulating UR3 access rights.</para>
///</summary>
///<value><para>A wrapper object for manipulating UR3 access rights.</para>
///</value>
public TElPDFURProperties URProperties
{
get
{
	return GetURProperties();
}
}
}

/// <summary>
///<para>Contains information about the software used to build the document.  </para>
/// </summary>
///<remarks><para>The information is intended to represent a software version responsible for a current form of the document (filters, pubSec) and for the screen appearance.
///	The detailed information, including the version name, the revision number (strictly increasing), and the release version number, includes within itself such declarative information as the module name, version number, build date, and revision number as well.  This class is described in Section 12.8.1 of ISO 32000-1. </para>
/// </remarks>
public class TElPDFBuildProperties : SBBaseClasses.TSBDisposableBase
{
    
protected internal TElPDFApplicationBuildData FApplication;
    
protected internal TElPDFBuildData FFilter;
    
protected internal TElPDFBuildData FPubSec;
    
protected internal TElPDFSigQBuildData FSigQ;
    
/// <summary>
/// Only sub-dictionaries that have data are written, so an empty property set produces an empty
/// dictionary.
/// </summary>
protected internal TElPDFDictionary CreateDict(TElPDFDocument Doc)
{
    TElPDFDictionary Result;
    Result = new TElPDFDictionary(Doc.PDFFile);
    if (!FFilter.IsEmpty())
    {
        Result.Add("Filter", FFilter.CreateDict(Doc));
    }
    if (!FPubSec.IsEmpty())
    {
        Result.Add("PubSec", FPubSec.CreateDict(Doc));
    }
    if (!FApplication.IsEmpty())
    {
        Result.Add("App", FApplication.CreateDict(Doc));
    }
    if (!FSigQ.IsEmpty())
    {
        Result.Add("SigQ", FSigQ.CreateDict(Doc));
    }
    Result.Render = true;
	return Result;
}
    
/// <summary>
/// All four parts are cleared first, so a null or partial Dict never leaves stale values. Entries
/// that are missing or not dictionaries stay cleared.
/// </summary>
protected internal void LoadFromDict(TElPDFDictionary Dict)
{
    TElPDFObject Obj;
    FApplication.Clear();
    FFilter.Clear();
    FPubSec.Clear();
    FSigQ.Clear();
    if (Dict == null)
    {
        return;
    }
    Obj = Dict.GetItemByName("App");
    if (Obj is TElPDFDictionary)
    {
        FApplication.LoadFromDict(Obj as TElPDFDictionary);
    }
    
    Obj = Dict.GetItemByName("Filter");
    if (Obj is TElPDFDictionary)
    {
        FFilter.LoadFromDict(Obj as TElPDFDictionary);
    }

    Obj = Dict.GetItemByName("PubSec");
    if (Obj is TElPDFDictionary)
    {
        FPubSec.LoadFromDict(Obj as TElPDFDictionary);
    }

    Obj = Dict.GetItemByName("SigQ");
    if (Obj is TElPDFDictionary)
    {
        FSigQ.LoadFromDict(Obj as TElPDFDictionary);
    }
}
    
/// <summary>
/// Empty only when all four parts are empty.
/// </summary>
protected internal bool IsEmpty()
{
    bool Result;
    Result = FApplication.IsEmpty() && FFilter.IsEmpty() && FPubSec.IsEmpty() && FSigQ.IsEmpty();
	return Result;
}
    
///<summary>
///<para>Constructs an instance of <b>TElPDFBuildProperties</b>.</para>
///</summary>
public TElPDFBuildProperties()
{
    FApplication = new TElPDFApplicationBuildData();
    FFilter = new TElPDFBuildData();
    FPubSec = new TElPDFBuildData();
    FSigQ = new TElPDFSigQBuildData();
}
    
///<summary>
///<para>Frees the resources for <b>TElPDFBuildProperties</b>.</para>
///</summary>
public override void Destroy()
{
    object TempObject;
    TempObject = FApplication;
    SBUtils.__Global.FreeAndNil(ref TempObject);
    FApplication = (TElPDFApplicationBuildData) TempObject;
    TempObject = FFilter;
    SBUtils.__Global.FreeAndNil(ref TempObject);
    FFilter = (TElPDFBuildData) TempObject;
    TempObject = FPubSec;
    SBUtils.__Global.FreeAndNil(ref TempObject);
    FPubSec = (TElPDFBuildData) TempObject;
    TempObject = FSigQ;
    SBUtils.__Global.FreeAndNil(ref TempObject);
    FSigQ = (TElPDFSigQBuildData) TempObject;
    base.Destroy();
}
    
///<summary>
///<para>Sets application properties.</para>
///</summary>
///<param name="Name"><para>Version name, related to the R field. </para>
///</param>
///<param name="RevisionNumber"><para>Strictly increasing revision number of the version. </para>
///</param>
///<param name="RevisionNumberEx"><para>The release version number.</para>
///</param>
///<param name="OS"><para>The name of the prerequisite software.  </para>
///</param>
public void SetApplicationProperties(string Name, int RevisionNumber, string RevisionNumberEx, string OS)
{
    FApplication.ModuleName = Name;
    FApplication.RevisionNumber = RevisionNumber;
    FApplication.RevisionNumberEx = RevisionNumberEx;
    // Each call adds one more OS name instead of replacing the earlier ones, so calling it
    // repeatedly builds up the list.
    FApplication.OSes.Add(OS);
}
    
///<summary>
///<para>Sets Filter properties.</para>
///</summary>
///<param name="Name"><para>The module name, related to the N contents field </para>
///</param>
///<param name="BuildDate"><para>Build date of the module, related to the D contents field</para>
///</param>
///<param name="RevisionNumber"><para>Strictly increasing revision number, related to the R field</para>
///</param>
public void SetFilterProperties(string Name, System.DateTime BuildDate, int RevisionNumber)
{
    FFilter.ModuleName = Name;
    FFilter.BuildDate = BuildDate;
    FFilter.RevisionNumber = RevisionNumber;
}
    
///<summary>
///<para>Sets Filter properties.</para>
///</summary>
///<param name="Name"><para>The module name, related to the N contents field </para>
///</param>
///<param name="RevisionNumber"><para>Strictly increasing revision number, related to the R field</para>
///</param>
public void SetFilterProperties(string Name, int RevisionNumber)
{
    // BuildDate is left as it is, so a date set earlier through the other overload is kept.
    FFilter.ModuleName = Name;
    FFilter.RevisionNumber = RevisionNumber;
}
    
///<summary>
///<para>Sets PubSec properties.</para>
///</summary>
///<param name="BuildDate"><para>The corresponding module build date</para>
///</param>
///<param name="RevisionNumber"><para>The corresponding strictly increasing revision number</para>
///</param>
public void SetPubSecProperties(System.DateTime BuildDate, int RevisionNumber)
{
    FPubSec.BuildDate = BuildDate;
    FPubSec.RevisionNumber = RevisionNumber;
}
    
///<summary>
///<para>Sets SigQ properties.</para>
///</summary>
///<param name="RevisionNumber"><para>The corresponding strictly increasing revision number</para>
///</param>
///<param name="Preview"><para>If it's set to True, the SigQ dictionary is only a preview of a SigQ document.</para>
///</param>
public void SetSigQProperties(int RevisionNumber, bool Preview)
{
    FSigQ.RevisionNumber = RevisionNumber;
    FSigQ.Preview = Preview;
}

///<summary>
///<para>Used to retrieve the build information about the software application used to generate the document.  </para>
///</summary>
///<value><para>The build information about the software application used to generate the document.</para>
///</value>
public TElPDFApplicationBuildData Application
{
get
{
	return FApplication;
}
}
public TElPDFBuildData Filter
{
get
{
	return FFilter;
}
}
public TElPDFBuildData PubSec
{
get
{
	return FPubSec;
}
}
public TElPDFSigQBuildData SigQ
{
get
{
	return FSigQ;
}
}
}
}
