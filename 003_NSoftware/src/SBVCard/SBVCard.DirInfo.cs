/*
 * Reads and writes vCard and vCalendar text as a tree of named sections, each holding properties
 * grouped by name. LoadFromStream decodes UTF-8 lines, joins continuation lines, splits each line
 * at its first colon, and uses BEGIN and END lines to open and close nested sections; every other
 * line becomes a property with optional semicolon attributes. Save walks the tree recursively,
 * writing BEGIN, the properties, the child sections, then END, and can be limited by the Include
 * list of "C:" section paths and "P:" property paths. The string, file and ToString wrappers all
 * go through LoadFromStream or SaveToStream. Subclasses override the header/footer and version
 * hooks and set the root section name.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBLists;
using SBBaseClasses;
using SBDictionary;
using SBDumper;
using SBStrUtils;
using SBStringList;
using SBUtils;

namespace SBVCard
{
    
    
    /// <summary>
    /// A class representing vCard/vCalendar item.
    /// </summary>
    public class TElDirInfo : TSBDisposableBase
    {
        
        /// <summary>
        /// Link to the enclosing section, or null for the root; GetFullPathEx walks it upward, and
        /// the parser's END handling uses it to move back out of a section.
        /// </summary>
        protected TElDirInfo FParent;
        
        /// <summary>
        /// Child sections in document order. Destroy frees every entry, so the list owns whatever
        /// is added to it.
        /// </summary>
        protected ArrayList FChildren;
        
        /// <summary>
        /// Maps a property name to the list of all properties with that name. GetPropertyNames and
        /// GetPropertyNamesEx both read the keys by index, so their arrays line up entry for entry.
        /// </summary>
        protected TElDictionary FMap;
        
        protected string FName;
        
        /// <summary>
        /// Filter used by Save. When it is empty, everything is written; otherwise entries are full
        /// section paths ("C:/...") and property paths ("P:/.../NAME").
        /// </summary>
        protected TElStringList FInclude;
        
        /// <summary>
        /// Set to true by the constructor. While it is set, Save gives this object a generated UID
        /// when it has no single UID value.
        /// </summary>
        protected bool FGenerateUID;
        
        /// <summary>
        /// Splits colon-separated name and value.
        /// </summary>
        protected string[] Split(string S)
        {
            TElDirInfo LObj = this;
            if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElDirInfo", "Split", "S: " + S);
            }
            string[] Result = default(string[]);
            // Only the first colon separates name from value, so "a:b:c" gives ["a", "b:c"]. A
            // colon at position 0 or no colon at all (an empty line included) gives an empty
            // array, which LoadFromStream rejects.
            int P = SBStrUtils.__Global.StringIndexOf(S, ':');
            if ((P > 0))
            {
                SBUtils.__Global.SetLength(ref Result, 2);
                Result[0] = SBStrUtils.__Global.StringSubstring(S, 0, P - 0);
                Result[1] = SBStrUtils.__Global.StringSubstring(S, P + 1);
            }
            else
            {
                SBUtils.__Global.SetLength(ref Result, 0);
            }
            return Result;
        }
        
        /// <summary>
        /// Saves an item to string list
        /// </summary>
        protected void Save(TElDirInfo Di, TElStringList SL)
        {
            TElDirInfo LObj = this;
            if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElDirInfo", "Save", "Di Name: " + Di.Name);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElDirInfo", "Save", "Di FullPath: " + Di.FullPath);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElDirInfo", "Save", "Di FullPathEx: " + Di.FullPathEx);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElDirInfo", "Save", "Di PropertyCount: " + SBStrUtils.__Global.IntToStr(Di.PropertyCount));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElDirInfo", "Save", "Di SectionCount: " + SBStrUtils.__Global.IntToStr(Di.SectionCount));
            }
            // The check and the write go to this object, not to Di. Once a GUID is stored,
            // GetPropertyValue no longer returns empty, so the recursive calls for child sections
            // do not add another. Saving therefore can change the object's own properties.
            if ((FGenerateUID && SBStrUtils.__Global.StringEquals(LObj.GetPropertyValue("UID"), SBStrUtils.__Global.EmptyString)))
            {
                LObj.SetPropertyValue("UID", SBUtils.__Global.GenerateGUID());
            }
            SL.Add("BEGIN:" + Di.Name);
            // properties
            string[] ps = Di.GetPropertyNames();
            string[] pns = Di.GetPropertyNamesEx();
            string url = Di.FullPath;
            string purl = "P:" + Di.FullPathEx + "/";
            // skip is true when this section's own "C:" path is listed but no Include entry starts
            // with its "P:<path>/" prefix. Then every property of the section is written. For
            // example, Include ["C:/VCARD"] writes all properties, while adding "P:/VCARD/FN"
            // limits output to FN.
            bool skip = ((FInclude.IndexOf(url) >= 0) && !TElDirInfo.inq(purl, FInclude));
            if ((ps != null))
            {
                int c_t2 = (ps.Length - 1);
                for (int i = 0; (i <= c_t2); i++)
                {
                    // pns[i] is the "P:" path of ps[i], because both arrays come from the same
                    // FMap index order. Each property in the named list becomes one
                    // "FullName:Value" line.
                    if ((((FInclude.Count == 0) || (FInclude.IndexOf(pns[i]) >= 0)) || skip))
                    {
                        TElDirInfoPropertiesList propl = Di[ps[i]];
                        int c_t2_t0 = (propl.SubPropertyCount - 1);
                        for (int j = 0; (j <= c_t2_t0); j++)
                        {
                            TElDirInfoProperty prop = propl[j];
                            SL.Add(prop.FullName + ":" + prop.Value);
                        }
                    }
                }
            }
            // sections
            int c_t2_t1 = (Di.SectionCount - 1);
            // The root passed to Save is always written. A child section is written only when the
            // filter is empty or lists its "C:" path. A nested section is reached only if every
            // section above it was written too.
            for (int i = 0; (i <= c_t2_t1); i++)
            {
                url = Di.get_Sections(i).FullPath;
                if (((FInclude.Count == 0) || (FInclude.IndexOf(url) >= 0)))
                {
                    LObj.Save(Di.get_Sections(i), SL);
                }
            }
            // END is written after all the children, so BEGIN/END pairs nest the same way as the
            // tree.
            SL.Add("END:" + Di.Name);
        }
        
        protected string GetFullPath()
        {
            TElDirInfo LObj = this;
            // The "C:" prefix keeps section paths apart from the "P:" property paths in the
            // Include list.
            string Result = "C:" + LObj.GetFullPathEx();
            return Result;
        }
        
        protected string GetFullPathEx()
        {
            string Result = SBStrUtils.__Global.EmptyString;
            TElDirInfo Ptr;
            // Walks from this section up to the root, putting "/Name" in front at each step and
            // skipping null or empty names. For example, a VEVENT child of a VCALENDAR root gives
            // "/VCALENDAR/VEVENT".
            for (Ptr = this; (Ptr != null); Ptr = Ptr.Parent)
            {
                string c_t0 = Ptr.Name;
                int c_t1;
                if ((c_t0 != null))
                {
                    c_t1 = c_t0.Length;
                }
                else
                {
                    c_t1 = 0;
                }
                if ((c_t1 > 0))
                {
                    Result = "/" + Ptr.Name + Result;
                }
            }
            return Result;
        }
        
        protected string[] GetPropertyNamesEx()
        {
            TElDirInfo LObj = this;
            string[] Result = default(string[]);
            int I;
            string FUL;
            SBUtils.__Global.SetLength(ref Result, FMap.Count);
            FUL = LObj.GetFullPathEx();
            int c_t2 = (FMap.Count - 1);
            I = 0;
            if ((I <= c_t2))
            {
                c_t2++;
                do
                {
                    // Builds "P:" + section path + "/" + key, for example "P:/VCARD/FN" for the FN
                    // property of a VCARD root.
                    Result[I] = "P:" + FUL + "/" + FMap.get_StringKeys(I);
                    I++;
                }
                while ((I != c_t2));
            }
            SBUtils.__Global.ReleaseString(ref FUL);
            return Result;
        }
        
        protected virtual bool DoCheckHeaderAndFooter(string Header, string Footer)
        {
            // The base hook accepts nothing, so LoadFromStream on a plain TElDirInfo always throws
            // a format error; subclasses supply the real check.
            bool Result = false;
            return Result;
        }
        
        protected virtual bool DoCheckVersion(string Version)
        {
            // The base hook rejects every version; subclasses list the versions they accept.
            bool Result = false;
            return Result;
        }
        
        protected TElDirInfoPropertiesList GetProperty(string Index)
        {
            TElDirInfoPropertiesList Result;
            // Returns null when no property with this exact name exists.
            Result = FMap.GetItem(Index) as TElDirInfoPropertiesList;
            return Result;
        }
        
        protected int GetPropertyCount()
        {
            int Result;
            Result = FMap.Count;
            return Result;
        }
        
        protected TElDirInfo GetSection(int Index)
        {
            TElDirInfo Result;
            // An index out of range returns null instead of throwing.
            if (((Index >= 0) && (Index < FChildren.Count)))
            {
                Result = FChildren[Index] as TElDirInfo;
            }
            else
            {
                Result = null;
            }
            return Result;
        }
        
        protected int GetSectionCount()
        {
            int Result;
            Result = FChildren.Count;
            return Result;
        }
        
        /// <summary>
        /// A new item has no name and no parent, and it generates a UID on save by default.
        /// </summary>
        public TElDirInfo()
        {
            FChildren = new ArrayList();
            FMap = new TElDictionary();
            FInclude = new TElStringList();
            FName = SBStrUtils.__Global.EmptyString;
            FParent = null;
            FGenerateUID = true;
        }
        
        public override void Destroy()
        {
            int I;
            // Every child section is freed before the lists, then the filter list, the children
            // list and the property map are released.
            int c_t2 = (FChildren.Count - 1);
            I = 0;
            if ((I <= c_t2))
            {
                c_t2++;
                do
                {
                    ((TElDirInfo)(FChildren[I])).Free();
                    I++;
                }
                while ((I != c_t2));
            }
            object Temp0 = FInclude;
            SBUtils.__Global.FreeAndNil(ref Temp0);
            FInclude = (TElStringList)(Temp0);
            Temp0 = FChildren;
            SBUtils.__Global.FreeAndNil(ref Temp0);
            FChildren = (ArrayList)(Temp0);
            Temp0 = FMap;
            SBUtils.__Global.FreeAndNil(ref Temp0);
            FMap = (TElDictionary)(Temp0);
            base.Destroy();
        }
        
        /// <summary>
        /// Loads vCard/vCalendar item context from string.
        /// </summary>
        public void LoadFromString(string S)
        {
            TElDirInfo LObj = this;
            MemoryStream Stream = new MemoryStream();
            try
            {
                // The text is turned into UTF-8 bytes because LoadFromStream decodes the stream as
                // UTF-8. A null conversion result writes nothing, and the empty stream then fails
                // the two-line check.
                byte[] Buf = SBStrUtils.__Global.StrToUTF8(S);
                Stream.Write(Buf, 0, ((Buf != null) ? Buf.Length : 0));
                // Rewinding is needed; without it LoadFromStream would start reading at the end of
                // the data it just wrote.
                Stream.Position = 0;
                SBUtils.__Global.ReleaseArray(ref Buf);
                LObj.LoadFromStream(Stream);
            }
            finally
            {
                object Temp0 = Stream;
                SBUtils.__Global.FreeAndNil(ref Temp0);
                Stream = (MemoryStream)(Temp0);
            }
        }
        
        /// <summary>
        /// Saves vCard/vCalendar item context to string.
        /// </summary>
        public string SaveToString()
        {
            TElDirInfo LObj = this;
            MemoryStream Stream;
            byte[] Buf = null;
            Stream = new MemoryStream();
            try
            {
                LObj.SaveToStream(Stream);
                Stream.Position = 0;
                // The buffer is sized to the whole stream after rewinding, so the result is the
                // full UTF-8 output of Save. The return value is computed before the finally block
                // frees the stream.
                SBUtils.__Global.SetLength(ref Buf, (int)(Stream.Length));
                Stream.Read(Buf, 0, ((Buf != null) ? Buf.Length : 0));
                return SBStrUtils.__Global.UTF8ToStr(Buf);
            }
            finally
            {
                object Temp0 = Stream;
                SBUtils.__Global.FreeAndNil(ref Temp0);
                Stream = (MemoryStream)(Temp0);
            }
        }
        
        /// <summary>
        /// Loads item context fron stream.
        /// </summary>
        public void LoadFromStream(Stream Stream)
        {
            TElDirInfo LObj = this;
            TElStringList SL;
            string W;
            string[] SV;
            string[] A;
            TElDirInfoProperty Prop;
            TElDirInfoAttribute Attr;
            TElDirInfoPropertiesList PropL;
            int I;
            int Na;
            TElDirInfo ParS = null;
            TElDirInfo Cur = null;
            bool root = true;
            SL = new TElStringList();
            try
            {
                // The whole input is read as UTF-8 lines before parsing. The header and footer
                // checks use the raw first and last lines, before continuation lines are joined.
                SL.LoadFromStream(Stream, System.Text.Encoding.UTF8);
                // At least two lines are required, and the subclass must accept the exact first
                // and last lines. Otherwise a format error is thrown before anything is parsed.
                if (((SL.Count < 2) || !LObj.DoCheckHeaderAndFooter(SL[0], SL[SL.Count - 1])))
                {
                    throw new EElVCardCalError((int)0x2, "Wrong vCard format");
                }
                
                I = 0;
                // Each pass builds one logical line. Following lines that start with a space are
                // continuations: the leading space is dropped and the rest is appended, so
                // "NOTE:Hel" followed by " lo" becomes "NOTE:Hello". Tabs are not treated as
                // continuations.
                while (I <= (SL.Count - 1))
                {
                    W = SL[I];
                    ++I;
                    while (((I <= (SL.Count - 1)) && (((SL[I] != null) && (SL[I].Length > 0)) && (SL[I][0] == ' '))))
                    {
                        W += SBStrUtils.__Global.StringSubstring(SL[I], 1);
                        ++I;
                    }
                    
                    // Every logical line must split into exactly a name and a value. Blank lines
                    // or lines without a colon after the first character end the load with a
                    // format error.
                    SV = LObj.Split(W);
                    if (((SV == null) || (SV.Length != 2)))
                    {
                        throw new EElVCardCalError((int)0x2, "Wrong vCard format");
                    }
                    
                    if (SBStrUtils.__Global.StringEquals(SV[0], "BEGIN"))
                    {
                        // The first BEGIN names this object and makes it the root. Existing
                        // sections and properties are not cleared, so parsed content is added to
                        // whatever the object already holds.
                        if (root)
                        {
                            LObj.Parent = null;
                            LObj.Name = SV[1];
                            root = false;
                            Cur = LObj;
                            ParS = null;
                        }
                        else
                        {
                            // A later BEGIN creates a child of the current section and makes it
                            // current. ParS keeps the section to return to on END.
                            ParS = Cur;
                            Cur = new TElDirInfo();
                            Cur.Parent = ParS;
                            Cur.Name = SV[1];
                            ParS.FChildren.Add(Cur);
                        }
                        
                    }
                    else
                    {
                        if (SBStrUtils.__Global.StringEquals(SV[0], "END"))
                        {
                            // END moves back to the saved parent and reloads ParS from that
                            // parent's own link. The END value is not compared with the section's
                            // name.
                            Cur = ParS;
                            if ((Cur != null))
                            {
                                ParS = Cur.Parent;
                            }
                            
                        }
                        else
                        {
                            Prop = new TElDirInfoProperty();
                            try
                            {
                                // The value is everything after the first colon; it is not split
                                // or unescaped.
                                Prop.Value = SV[1];
                                // Only a semicolon after position 0 starts attributes; each
                                // attribute is either "name=value" or a bare name, so a value that
                                // contains another '=' is rejected.
                                if ((SBStrUtils.__Global.StringIndexOf(SV[0], ';') > 0))
                                {
                                    // The text before the first semicolon is the property name.
                                    // For example, "TEL;TYPE=work;PREF" gives name TEL and
                                    // attributes TYPE=work and PREF, where PREF has an empty
                                    // value.
                                    A = SBStrUtils.__Global.StringSplit(SV[0], ';');
                                    Prop.Name = A[0];
                                    int c_t1 = (((A != null) ? A.Length : 0) - 1);
                                    for (Na = 1; (Na <= c_t1); Na++)
                                    {
                                        SV = SBStrUtils.__Global.StringSplit(A[Na], '=');
                                        if (((SV == null) || (SV.Length < 1) || (SV.Length > 2)))
                                        {
                                            throw new EElVCardCalError((int)0x2, "Wrong vCard format");
                                        }
                                        
                                        Attr = new TElDirInfoAttribute();
                                        Attr.Name = SV[0];
                                        Attr.Value = ((SV.Length == 2) ? SV[1] : SBStrUtils.__Global.EmptyString);
                                        Prop.AddAttribute(Attr);
                                    }
                                    
                                }
                                else
                                {
                                    Prop.Name = SV[0];
                                }
                                
                                // Properties with the same name are grouped under the current
                                // section in file order. The first one creates the list and map
                                // entry, and later ones are appended to it.
                                PropL = Cur.FMap.GetItem(Prop.Name) as TElDirInfoPropertiesList;
                                if ((PropL != null))
                                {
                                    PropL.Add(Prop);
                                }
                                else
                                {
                                    PropL = new TElDirInfoPropertiesList();
                                    PropL.Add(Prop);
                                    Cur.FMap.Add(Prop.Name, PropL);
                                }
                                
                            }
                            catch (Exception)
                            {
                                // Until Prop is stored in a property list, nothing else refers to
                                // it, so it is freed here before the error moves on.
                                object Temp0 = Prop;
                                SBUtils.__Global.FreeAndNil(ref Temp0);
                                Prop = (TElDirInfoProperty)(Temp0);
                                throw;
                            }
                            
                        }
                        
                    }
                    
                }
                
                // Only the root's VERSION is checked, after the whole tree is built. It must
                // appear exactly once, and the subclass must accept its value; nested sections
                // need no VERSION.
                PropL = LObj["VERSION"];
                if ((PropL == null))
                {
                    throw new EElVCardCalError((int)0x1, "Wrong vCard version");
                }
                
                if (((PropL.SubPropertyCount != 1) || !LObj.DoCheckVersion(PropL[0].Value)))
                {
                    throw new EElVCardCalError((int)0x1, "Wrong vCard version");
                }
                
            }
            finally
            {
                object Temp1 = SL;
                SBUtils.__Global.FreeAndNil(ref Temp1);
                SL = (TElStringList)(Temp1);
            }
        }
        
        /// <summary>
        /// Saves item context in stream.
        /// </summary>
        public void SaveToStream(Stream Stream)
        {
            TElDirInfo LObj = this;
            TElStringList SL;
            SL = new TElStringList();
            try
            {
                // The root is saved without the section filter check, then written with the same
                // UTF-8 encoding that LoadFromStream reads.
                LObj.Save(this, SL);
                SL.SaveToStream(Stream, System.Text.Encoding.UTF8);
            }
            finally
            {
                object Temp0 = SL;
                SBUtils.__Global.FreeAndNil(ref Temp0);
                SL = (TElStringList)(Temp0);
            }
        }
        
        /// <summary>
        /// Loads item context fron file.
        /// </summary>
        public void LoadFromFile(string FileName)
        {
            TElDirInfo LObj = this;
            // The file is opened read-only and still allows other readers while it loads.
            FileStream F = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                LObj.LoadFromStream(F);
            }
            finally
            {
                object Temp0 = F;
                SBUtils.__Global.FreeAndNil(ref Temp0);
                F = (FileStream)(Temp0);
            }
        }
        
        /// <summary>
        /// Saves item context in file.
        /// </summary>
        public void SaveToFile(string FileName)
        {
            TElDirInfo LObj = this;
            // FileMode.Create makes a new file or cuts an existing one to zero length before
            // writing.
            FileStream F = new FileStream(FileName, FileMode.Create);
            try
            {
                LObj.SaveToStream(F);
            }
            finally
            {
                object Temp0 = F;
                SBUtils.__Global.FreeAndNil(ref Temp0);
                F = (FileStream)(Temp0);
            }
        }
        
        public override string ToString()
        {
            TElDirInfo LObj = this;
            MemoryStream Stream;
            byte[] Buf = null;
            Stream = new MemoryStream();
            try
            {
                // Produces the same text as SaveToString, so with GenerateUID set, calling
                // ToString can add a UID property to the object.
                LObj.SaveToStream(Stream);
                Stream.Position = 0;
                SBUtils.__Global.SetLength(ref Buf, (int)(Stream.Length));
                Stream.Read(Buf, 0, ((Buf != null) ? Buf.Length : 0));
                return SBStrUtils.__Global.UTF8ToStr(Buf);
            }
            finally
            {
                object Temp0 = Stream;
                SBUtils.__Global.FreeAndNil(ref Temp0);
                Stream = (MemoryStream)(Temp0);
            }
        }
        
        /// <summary>
        /// Adds child item.
        /// </summary>
        public TElDirInfo AddSection(string Name)
        {
            // Setting Parent links the new section into the tree, so its FullPath includes the
            // path of this section.
            TElDirInfo Result = new TElDirInfo();
            Result.Name = Name;
            Result.Parent = this;
            FChildren.Add(Result);
            return Result;
        }
        
        public void AddSection(TElDirInfo Sect)
        {
            // Only appends the section; its Parent link is left as it was, and Destroy will later
            // free it along with the other children.
            FChildren.Add(Sect);
        }
        
        public void RemoveSection(int Index)
        {
            // An index out of range is ignored. The removed section is only taken out of the list
            // and is not freed here.
            if (((Index >= 0) && (Index < FChildren.Count)))
            {
                FChildren.RemoveAt(Index);
            }
        }
        
        public void AddProperty(TElDirInfoProperty Prop)
        {
            TElDirInfoPropertiesList PropL;
            // A property is added to the end of the list for its name; if the name is new, a new
            // list and map entry are created for it.
            PropL = FMap.GetItem(Prop.Name) as TElDirInfoPropertiesList;
            if ((PropL != null))
            {
                PropL.Add(Prop);
            }
            else
            {
                PropL = new TElDirInfoPropertiesList();
                PropL.Add(Prop);
                FMap.Add(Prop.Name, PropL);
            }
        }
        
        public void InsertProperty(int Index, TElDirInfoProperty Prop)
        {
            TElDirInfoPropertiesList PropL;
            PropL = FMap.GetItem(Prop.Name) as TElDirInfoPropertiesList;
            if ((PropL != null))
            {
                PropL.Insert(Index, Prop);
            }
            else
            {
                // For a name with no list yet, only index 0 makes sense. For example, inserting
                // EMAIL at index 1 when no EMAIL exists throws.
                if ((Index == 0))
                {
                    PropL = new TElDirInfoPropertiesList();
                    PropL.Add(Prop);
                    FMap.Add(Prop.Name, PropL);
                }
                else
                {
                    throw new EElVCardCalError((int)0x3, "Can not insert an item to empty list");
                }
                
            }
            
        }
        
        public void RemoveProperty(string Name)
        {
            // Removes the whole list for the name, so every property with that name goes at once.
            FMap.Remove(Name);
        }
        
        public void RemoveAndAddProperty(TElDirInfoProperty Prop)
        {
            TElDirInfo LObj = this;
            // Replaces all properties with this name by the single given property.
            LObj.RemoveProperty(Prop.Name);
            LObj.AddProperty(Prop);
        }
        
        public string[] GetPropertyNames()
        {
            int I;
            string[] Result = default(string[]);
            SBUtils.__Global.SetLength(ref Result, FMap.Count);
            int c_t2 = (FMap.Count - 1);
            I = 0;
            if ((I <= c_t2))
            {
                c_t2++;
                do
                {
                    // Keys come in the map's index order, which matches GetPropertyNamesEx and the
                    // order Save writes them in.
                    Result[I] = FMap.get_StringKeys(I);
                    I++;
                }
                while ((I != c_t2));
            }
            return Result;
        }
        
        /// <summary>
        /// Searches the direct child items for a section with a name (case-sensitive).
        /// </summary>
        public TElDirInfo SectionByName(string Name)
        {
            int I;
            TElDirInfo Result = null;
            int c_t2 = (FChildren.Count - 1);
            I = 0;
            if ((I <= c_t2))
            {
                c_t2++;
                do
                {
                    // Returns the first direct child whose name matches; grandchildren are not
                    // searched.
                    if (SBStrUtils.__Global.StringEquals(((TElDirInfo)(FChildren[I])).Name, Name))
                    {
                        Result = (TElDirInfo)(FChildren[I]);
                        return Result;
                    }
                    
                    I++;
                }
                while ((I != c_t2));
            }
            return Result;
        }
        
        /// <summary>
        /// Returns a value of the property, if the named property exists and it is single,
        /// otherwise emptry string.
        /// </summary>
        public string GetPropertyValue(string Name)
        {
            TElDirInfo LObj = this;
            TElDirInfoPropertiesList PL = LObj[Name];
            string Result;
            // A missing name and a list where IsSingle is false both give an empty string, so the
            // caller cannot tell them apart from an empty value.
            if (((PL != null) && PL.IsSingle))
            {
                Result = PL.SingleProperty.Value;
            }
            else
            {
                Result = SBStrUtils.__Global.EmptyString;
            }
            return Result;
        }
        
        public void SetPropertyValue(string Name, string Value)
        {
            TElDirInfo LObj = this;
            // The new property has no attributes, and every existing property with this name,
            // attributes included, is replaced by it.
            TElDirInfoProperty Prop = new TElDirInfoProperty();
            Prop.Name = Name;
            Prop.Value = Value;
            LObj.RemoveAndAddProperty(Prop);
        }
        
        public TElDirInfo Parent
        {
            get
            {
                return FParent;
            }
            set
            {
                FParent = value;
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
        
        /// <summary>
        /// Read-only reference; callers change the filter by editing the list itself, and Save
        /// reads it on each call.
        /// </summary>
        public TElStringList Include
        {
            get
            {
                return FInclude;
            }
        }
        
        /// <summary>
        /// The "C:" path, for example "C:/VCALENDAR/VEVENT", in the form Save looks for in Include.
        /// </summary>
        public string FullPath
        {
            get
            {
                TElDirInfo LObj = this;
                return LObj.GetFullPath();
            }
        }
        
        /// <summary>
        /// The path without a prefix, for example "/VCALENDAR/VEVENT"; it is empty for a section
        /// with no names in its chain.
        /// </summary>
        public string FullPathEx
        {
            get
            {
                TElDirInfo LObj = this;
                return LObj.GetFullPathEx();
            }
        }
        
        public bool GenerateUID
        {
            get
            {
                return FGenerateUID;
            }
            set
            {
                FGenerateUID = value;
            }
        }
        
        /// <summary>
        /// Index propertites by a fully qualified name.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Properties")]
        public TElDirInfoPropertiesList this[string Index]
        {
            // The lookup uses the plain property name key, not a path, and returns null when the
            // name is absent.
            get
            {
                TElDirInfo LObj = this;
                return LObj.GetProperty(Index);
            }
        }
        
        public int PropertyCount
        {
            get
            {
                TElDirInfo LObj = this;
                return LObj.GetPropertyCount();
            }
        }
        
        /// <summary>
        /// Indexes child items.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public TElDirInfo get_Sections(int Index)
        {
            // An index out of range returns null, as in GetSection.
            TElDirInfo LObj = this;
            return LObj.GetSection(Index);
        }
        
        public int SectionCount
        {
            get
            {
                TElDirInfo LObj = this;
                return LObj.GetSectionCount();
            }
        }
        
        /// <summary>
        /// Linear scan of the list: it returns true at the first entry that starts with S, and
        /// false for an empty list.
        /// </summary>
        private static bool inq(string S, TElStringList SL)
        {
            int i;
            bool Result = false;
            int c_t2 = (SL.Count - 1);
            i = 0;
            if ((i <= c_t2))
            {
                c_t2++;
                do
                {
                    if (SBStrUtils.__Global.StringStartsWith(SL[i], S))
                    {
                        Result = true;
                        return Result;
                    }
                    
                    i++;
                }
                while ((i != c_t2));
            }
            return Result;
        }
    }
    
    /// <summary>
    /// vCard implementation.
    /// </summary>
    public class TElVCard : TElDirInfo
    {
        
        protected override bool DoCheckHeaderAndFooter(string Header, string Footer)
        {
            TElVCard LObj = this;
            if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElVCard", "DoCheckHeaderAndFooter", "Header: " + Header);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElVCard", "DoCheckHeaderAndFooter", "Footer: " + Footer);
            }
            // Both lines must match exactly, so lowercase or trailing spaces in the first or last
            // raw line cause a format error.
            bool Result = SBStrUtils.__Global.StringEquals(Header, "BEGIN:VCARD") && SBStrUtils.__Global.StringEquals(Footer, "END:VCARD");
            return Result;
        }
        
        protected override bool DoCheckVersion(string Version)
        {
            TElVCard LObj = this;
            if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElVCard", "DoCheckVersion", "Version: " + Version);
            }
            // Accepts only the three exact strings 2.1, 3.0 and 4.0.
            bool Result = ((SBStrUtils.__Global.StringEquals(Version, "2.1") || SBStrUtils.__Global.StringEquals(Version, "3.0"))) || SBStrUtils.__Global.StringEquals(Version, "4.0");
            return Result;
        }
        
        protected int GetVersion()
        {
            TElVCard LObj = this;
            TElDirInfoPropertiesList PL;
            string S;
            int Result = -1;
            // Maps "2.1" to 0, "3.0" to 1 and "4.0" to 2. A missing, repeated or other VERSION
            // value gives -1.
            PL = LObj["VERSION"];
            if (((PL != null) && PL.IsSingle))
            {
                S = PL.SingleProperty.Value;
                if (SBStrUtils.__Global.StringEquals(S, "2.1"))
                {
                    Result = 0;
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(S, "3.0"))
                    {
                        Result = 1;
                    }
                    else
                    {
                        if (SBStrUtils.__Global.StringEquals(S, "4.0"))
                        {
                            Result = 2;
                        }
                    }
                }
                
            }
            return Result;
        }
        
        protected void SetVersion(int Value)
        {
            TElVCard LObj = this;
            string S;
            // The inverse of GetVersion. Any other number throws before VERSION is touched; a
            // valid number replaces every existing VERSION property with one new one.
            switch (Value)
            {
            	case 0:
            	{
            		S = "2.1";
            		break;
            	}
            	
            	case 1:
            	{
            		S = "3.0";
            		break;
            	}
            	
            	case 2:
            	{
            		S = "4.0";
            		break;
            	}
            	
            	default:
            	{
            		throw new EElVCardCalError((int)0x5, "Unsupported version");
            	}
            
            }
            LObj.SetPropertyValue("VERSION", S);
        }
        
        public TElVCard()
        {
            // The base constructor runs first and sets an empty name; this one replaces it so a
            // new card saves as BEGIN:VCARD.
            FName = "VCARD";
        }
        
        public override void Destroy()
        {
            // Nothing beyond the base cleanup is needed, since this class adds no fields.
            base.Destroy();
        }
        
        /// <summary>
        /// vCard version.
        /// </summary>
        public int Version
        {
            get
            {
                TElVCard LObj = this;
                return LObj.GetVersion();
            }
            set
            {
                TElVCard LObj = this;
                LObj.SetVersion(value);
            }
        }
    }
    
    /// <summary>
    /// vCalendar implementation.
    /// </summary>
    public class TElVCalendar : TElDirInfo
    {
        
        protected override bool DoCheckHeaderAndFooter(string Header, string Footer)
        {
            TElVCalendar LObj = this;
            if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElVCalendar", "DoCheckHeaderAndFooter", "Header: " + Header);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElVCalendar", "DoCheckHeaderAndFooter", "Footer: " + Footer);
            }
            // The first and last raw lines must be exactly the VCALENDAR BEGIN and END lines.
            bool Result = SBStrUtils.__Global.StringEquals(Header, "BEGIN:VCALENDAR") && SBStrUtils.__Global.StringEquals(Footer, "END:VCALENDAR");
            return Result;
        }
        
        protected override bool DoCheckVersion(string Version)
        {
            TElVCalendar LObj = this;
            if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, LObj.InternalObjectID, "DAVCommon", "SBVCard", "TElVCalendar", "DoCheckVersion", "Version: " + Version);
            }
            // Only the exact version string "2.0" is accepted.
            bool Result = SBStrUtils.__Global.StringEquals(Version, "2.0");
            return Result;
        }
        
        public TElVCalendar()
        {
            // Gives a new calendar its root name, so it saves as BEGIN:VCALENDAR even before any
            // load.
            FName = "VCALENDAR";
        }
        
        public override void Destroy()
        {
            // Nothing beyond the base cleanup is needed, since this class adds no fields.
            base.Destroy();
        }
    }
}
