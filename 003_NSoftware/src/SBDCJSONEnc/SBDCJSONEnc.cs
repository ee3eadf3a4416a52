/*
 * Converts a DC node tree to a JSON object and back. Encode hands the root to SaveNode, which adds
 * it under its own name and recurses into children; the JSON text is then written to the stream as
 * bytes. Decode reads the bytes, parses them and passes the first top-level object to LoadNode,
 * which rebuilds the child nodes recursively. Both methods free their temporary JSON object in a
 * finally block. A single shared encoder instance is created on first request by DCJSONEncoding.
 */
using System;
using SBUtils;
using SBDCEnc;
using SBRDN;
using SBStringList;
using SBConstants;
using SBJSON;
using System.IO;
namespace SBDCJSONEnc{
/// <summary>
/// JSON encoding for SB DC trees.<br/>
/// </summary>
public class TElDCJSONEncoding : TElDCEncoding {

    /// <summary>
    /// Adds Node to Elem under Node.Name. A node that has a value or no children becomes a string,
    /// or an object holding "value" plus its params. Any other node becomes an object of its
    /// children. Siblings that share a name are collected into one JSON array.
    /// </summary>
    protected void SaveNode(TElJsonObject Elem, TElDCNode Node) {
        int i = 0;
        TElJsonEntity v = null;
        TElJsonObject o = null;
        TElJsonArray a = null;
        string pn = "";
        string pv = "";
        string ss = "";
        v = Elem.GetValueIfExists(Node.Name);
        // A second node with a name already in Elem turns the existing entry into an array. For
        // example, two children named "item" with values "A" and "B" first give "item":"A", then
        // ["{value:A}"] after the wrap, and finally [{"value":"A"},{"value":"B"}] after the append
        // below.
        if (((v as TElJsonValue) != null) || ((v as TElJsonObject) != null)) {
            a = new TElJsonArray();
            if ((v as TElJsonValue) != null) {
                o = new TElJsonObject();
                o.SetStringValue("value", (v as TElJsonValue).AsString);
                a.Append(o);
            }
            else {
                a.Append(v.Clone());
            }

            // The old entry is removed before the array is stored under the same name. The array
            // is then re-read so the branches below append to it rather than overwrite it.
            Elem.Remove(Node.Name);
            Elem.SetArray(Node.Name, a);
            v = Elem.GetValueIfExists(Node.Name);
        } 
        // An empty-valued node with no children still counts as a leaf here, so it is written as
        // an empty string instead of an empty object.
        if (((Node.Value != null) && ((Node.Value).Length > 0)) || (Node.NodeCount == 0)) {
            if ((Node.Params.Count > 0) || ((v as TElJsonArray) != null)) {
                o = new TElJsonObject();
                o.SetStringValue("value", Node.Value);
                for (i = 0; i <= Node.Params.Count - 1; i++) {
                    ss = Node.Params[i];
                    // Each param is split at "=" into a name and a value, and stored as a sibling
                    // key of "value". A "tag=4" param, for example, becomes "tag":"4".
                    SBStrUtils.__Global.StringSplitPV(ss, out pn, out pv);
                    o.SetStringValue(pn, pv);
                } 
                if ((v as TElJsonArray) != null) {
                    (v as TElJsonArray).Append(o);
                }
                else {
                    Elem.SetObject(Node.Name, o);
                }
            }
            else {
                Elem.SetStringValue(Node.Name, Node.Value);
            }
        }
        else {
            // For a node with children, each child is written into a fresh object by recursion, so
            // grandchildren nest the same way.
            o = new TElJsonObject();
            for (i = 0; i <= Node.NodeCount - 1; i++) {
                this.SaveNode(o, Node[i]);
            } 
            if ((v as TElJsonArray) != null) {
                (v as TElJsonArray).Append(o);
            }
            else {
                Elem.SetObject(Node.Name, o);
            }
        }
    }

    /// <summary>
    /// Rebuilds Node from Elem, reversing SaveNode. If Elem has a plain "value" entry, the node is
    /// a leaf: the other plain entries become "name=value" params, and nested objects or arrays in
    /// it are ignored. Otherwise every entry becomes a child node.
    /// </summary>
    protected void LoadNode(TElJsonObject Elem, TElDCNode Node) {
        int i = 0;
        int j = 0;
        int k = 0;
        int idx = 0;
        TElJsonEntity e = null;
        TElJsonArray a = null;
        TElDCNode cn = null;
        idx = Elem.IndexOf("value");
        if ((idx >= 0) && (Elem.ValueAtIndex(idx) as TElJsonValue) != null) {
            Node.Value = (Elem.ValueAtIndex(idx) as TElJsonValue).AsString;
            for (i = 0; i <= Elem.Count - 1; i++) {
                if (((i != idx) && ((Elem.ValueAtIndex(i) as TElJsonValue) != null))) {
                    Node.Params.Add(Elem.NameAtIndex(i) + "=" + (Elem.ValueAtIndex(i) as TElJsonValue).Value);
                }
            } 
        }
        else {
            for (i = 0; i <= Elem.Count - 1; i++) {
                e = Elem.ValueAtIndex(i);
                if ((e as TElJsonValue) != null) {
                    j = Node.AddNode();
                    cn = Node[j];
                    cn.Name = Elem.NameAtIndex(i);
                    cn.Value = (e as TElJsonValue).AsString;
                }

                else if ((e as TElJsonObject) != null) {
                    j = Node.AddNode();
                    cn = Node[j];
                    cn.Name = Elem.NameAtIndex(i);
                    this.LoadNode(e as TElJsonObject, cn);
                }

                else if ((e as TElJsonArray) != null) {
                    // Each array element becomes its own child node with the array's name, which
                    // restores siblings that SaveNode grouped together. Elements are read through
                    // GetObject, matching the object-wrapped form that SaveNode writes.
                    a = e as TElJsonArray;
                    for (k = 0; k <= a.Length - 1; k++) {
                        j = Node.AddNode();
                        cn = Node[j];
                        cn.Name = Elem.NameAtIndex(i);
                        this.LoadNode(a.GetObject(k), cn);
                    } 
                }
            } 
        }
    }

    /// <summary>
    /// This function saves DC node tree to the specified stream as JSON.
    /// </summary>
    /// <param name="Root">DC node tree to save.</param>
    /// <param name="Stream">Output stream.</param>
    public override void Encode(TElDCNode Root, System.IO.Stream Stream) {
        TElJsonObject jn = null;
        byte[] b = null;
        jn = new TElJsonObject();
        try {
            this.SaveNode(jn, Root);
            b = SBUtils.__Global.BytesOfString(jn.Text);
            SBStreams.__Global.StreamWrite(Stream, b);
        }
        finally {
            object JsonObj = jn;
            SBUtils.__Global.FreeAndNil(ref JsonObj);
            jn = null;
        }
    }

    /// <summary>
    /// This function loads DC node tree from the specified stream.<br/>
    /// </summary>
    /// <param name="Root">
    /// DC node tree to load into.<br/>
    /// </param>
    /// <param name="Stream">
    /// Input stream.<br/>
    /// </param>
    /// <param name="Count">
    /// Count of bytes to load. May be -1, in which case all bytes till the<br/>
    /// end of the stream will be loaded.<br/>
    /// </param>
    public override void Decode(TElDCNode Root, System.IO.Stream Stream, int Count) {
        TElJsonObject jn = null;
        jn = new TElJsonObject();
        try {
            byte[] b = null;
            // A positive Count reads up to that many bytes and trims the buffer if the stream ends
            // early. Zero or a negative Count, such as -1, reads to the end of the stream.
            if (Count > 0) {
                b = new byte[Count];
                int r = SBStreams.__Global.StreamRead(Stream, ref b, 0, Count);
                if (r < Count) {
                    Array.Resize(ref b, r);
                }
            }
            else {
                b = SBStreams.__Global.StreamReadAll(Stream);
            }
            jn.Text = SBUtils.__Global.StringOfBytes(b);
            // Only a first top-level entry that is an object is loaded, and its key becomes the
            // root's name. If the entry is a plain string, Root is left unchanged.
            if ((jn.Count > 0) && ((jn.ValueAtIndex(0) as TElJsonObject) != null)) {
                Root.Name = jn.NameAtIndex(0);
                this.LoadNode(jn.ValueAtIndex(0) as TElJsonObject, Root);
            }
        }
        finally {
            object JsonObj = jn;
            SBUtils.__Global.FreeAndNil(ref JsonObj);
            jn = null;
        }
    }

    /// <summary>
    /// Returns the encoding name - "JSON".<br/>
    /// </summary>
    public override string GetName() {
        string Result = "";
        Result = "JSON";
        return Result;
    }

    /// <summary>
    /// Returns "JSON DC encoding".<br/>
    /// </summary>
    public override string GetDescription() {
        string Result = "";
        Result = "JSON DC encoding";
        return Result;
    }
} // TElDCJSONEncoding
    

public class __Global
{
    internal static TElDCEncoding G_DCJSONEncoding = null;

    /// <summary>
    /// Creates the shared encoder on its first call and registers it as a global object. Later
    /// calls return that same instance.
    /// </summary>
    public static TElDCEncoding DCJSONEncoding()
    {
        TElDCEncoding Result = default(TElDCEncoding);

        if ((G_DCJSONEncoding == null))
        {
            G_DCJSONEncoding = new TElDCJSONEncoding();
            SBUtils.__Global.RegisterGlobalObject(G_DCJSONEncoding);
        }

        Result = G_DCJSONEncoding;
        return Result;
    }
}

public class Unit : __Global
{
}
}
