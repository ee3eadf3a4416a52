/*
 * Keeps a list of server name entries, each a name type and a string, and encodes the host-name
 * entries as the body of a type 0 extension. The extension owns its TElSSLServerName objects: Add
 * creates them, Remove and Clear free them, and Assign and Destroy go through Clear, so an entry
 * must not be used after the call that drops it. GetExtensionData builds bytes only on the client
 * side; with Server set it returns an empty array.
 */
using System;
using System.Runtime.InteropServices;
using SBBaseClasses;
using SBUtils;
using SBLists;
using SBSSLCommon;

namespace SBSSLCommon {
public class TElServerNameSSLExtension : TElCustomSSLExtension {
    //-------------------------------------------------

    private ArrayList FNames;
    private int GetCount()
    {
        int result = FNames.Count;
        return result;
    }

    //-------------------------------------------------
    public TElSSLServerName GetName(int Index)
    {
        // The list holds only objects made by Add, so the cast finds the entry; an Index out of
        // range throws from the ArrayList.
        TElSSLServerName result = FNames[Index] as TElSSLServerName;
        return result;
    }

    //-------------------------------------------------
    protected override void SetExtensionType(int Value)
    {
        return;
    }

    //---------------------------------------------------------
    protected override int GetExtensionType()
    {
        int result = 0;
        return result;
    }

    //---------------------------------------------------------
    protected override byte[] GetExtensionData()
    {
        TElServerNameSSLExtension _ = this;
        int i, oldLen, len;
        byte[] buf = null;
        byte[] result;

        if (_.Server)
            result = SBUtils.__Global.EmptyArray();
        else
        {
            // Two bytes are reserved for the total list length, written after the loop.
            result = new byte[2];
            for (i = 0; i <= _.Count - 1; i++)
            {
                // Entries of other name types are skipped and add nothing.
                if (_[i].FNameType == TSBSSLServerNameType.ntHostName)
                {
                    buf = SBStrUtils.__Global.StrToUTF8(_[i].FName);
                    len = (buf != null ? buf.Length : 0);
                    oldLen = (result != null ? result.Length : 0);
                    // Each entry is a type byte, a two-byte big-endian length and the UTF-8 bytes:
                    // one name "a.b" gives {0, 6, T, 0, 3, 'a', '.', 'b'}, with T the host-name
                    // type value and 6 = 8 - 2. With no host names the result is {0, 0}.
                    SBUtils.__Global.SetLength(ref result, oldLen + len + 3);
                    result[oldLen] = (byte)(int)TSBSSLServerNameType.ntHostName;
                    result[oldLen + 1] = (byte)((len >> 8) & 255);
                    result[oldLen + 2] = (byte)(len & 255);
                    SBUtils.__Global.SBMove(buf, 0, result, oldLen + 3, len);
                }
            }
            len = (result != null ? result.Length : 0) - 2;
            result[0] = (byte)((len >> 8) & 255);
            result[1] = (byte)(len & 255);
        }

        SBUtils.__Global.ReleaseArray(ref buf);
        return result;
    }

    //---------------------------------------------------------
    protected override bool GetSupportedByTLS10()
    {
        bool result = true;
        return result;
    }

    //---------------------------------------------------------
    protected override bool GetSupportedByTLS13()
    {
        bool result = true;
        return result;
    }

    //---------------------------------------------------------
    protected override bool GetTLS13AllowedInHelloRetryRequest()
    {
        bool result = false;
        return result;
    }

    //---------------------------------------------------------
    protected override TSBSSLExtensionDisposition GetTLS13Disposition()
    {
        TSBSSLExtensionDisposition result = TSBSSLExtensionDisposition.tedClientHello;
        return result;
    }

    //---------------------------------------------------------
    protected override int GetTLS13SupportedDispositions()
    {
        int result = 5;
        return result;
    }

    public TElServerNameSSLExtension() : base()
    {
        FNames = new ArrayList();
    }

    public override void Destroy()
    {
        // Frees every entry before the list itself is released.
        Clear();

	    object __tmp_object = FNames;
	    SBUtils.__Global.FreeAndNil(ref __tmp_object);
	    FNames = (ArrayList)__tmp_object;

        base.Destroy();
    }

    public override void Assign(TElCustomSSLExtension Source)
    {
        TElServerNameSSLExtension _ = this;

        if (!(Source is TElServerNameSSLExtension))
            throw new EConvertError("Invalid object type");

        // base.Assign calls the Clear override, which frees this object's existing entries, so the
        // copies below replace them rather than adding to them.
        base.Assign(Source);

        int i, j;

        for (i = 0; i <= (Source as TElServerNameSSLExtension).Count - 1; i++)
        {
            // New entry objects are created and only the fields copied, so the two extensions do
            // not share entries.
            j = _.Add();
            _[j].FNameType = (Source as TElServerNameSSLExtension)[i].FNameType;
            _[j].FName = (Source as TElServerNameSSLExtension)[i].FName;
        }
    }

    //-------------------------------------------------
    public int Add()
    {
        // Returns the new entry's index; the caller fills in its type and name through the
        // indexer.
        int result = FNames.Add(new TElSSLServerName());
        return result;
    }

    //-------------------------------------------------
    public void Remove(int Index)
    {
        (FNames[Index] as TElSSLServerName).Free();
        // The entry was freed just before, so a caller must not keep using it.
        FNames.RemoveAt(Index);
    }

    //-------------------------------------------------
    public override void Clear()
    {
        int i;

        // base.Clear resets the type, raw bytes and retry flag before the entries are freed.
        base.Clear();

        for (i = 0; i <= FNames.Count - 1; i++)
        {
            (FNames[i] as TElSSLServerName).Free();
        }

        FNames.Clear();
    }

    //-------------------------------------------------
    [System.Runtime.CompilerServices.IndexerName("Names")]
    public TElSSLServerName this[int Index]
    {
        get { TElServerNameSSLExtension _ = this; return _.GetName(Index); }
    }

    //-------------------------------------------------
    public int Count
    {
        get { TElServerNameSSLExtension _ = this; return _.GetCount(); }
    }

}

/// <summary>
/// Holds one name and its type; the fields are internal so the extension can read and copy them
/// directly.
/// </summary>
public class TElSSLServerName : TSBDisposableBase {
    internal TSBSSLServerNameType FNameType;
    internal string FName;

    public override void Destroy()
    {
        FName = null;
        base.Destroy();
    }

    //---
    public TSBSSLServerNameType NameType
    {
        get { return FNameType; } 
        set { FNameType = value; } 
    }

    //---
    public string Name
    {
        get { return FName; } 
        set { FName = value; } 
    }
}
}
