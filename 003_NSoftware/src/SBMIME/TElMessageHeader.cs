/*
 * Holds a MIME message header as two owned lists: raw header fields and mail address lists parsed
 * from address-type fields. Parse reads fields from a byte buffer up to the blank CRLF line and
 * takes the charset from the first Content-Type field. It then runs PostProcessFields, which moves
 * address fields into address lists and decodes or combines parameters of the remaining fields.
 * Assemble writes all address lists first and then the remaining fields into a temporary stream;
 * an optional handler may take over or cancel each stage, and the result is appended to the
 * caller's buffer. Fields and lists held here are released by Clear, the Delete methods and
 * Destroy, so references taken from the getters must not be used after those calls.
 */
using System;
using SBBaseClasses;
using SBLists;
using SBMIMEStream;
using SBStrUtils;
using SBUtils;
using SBMIME;


namespace SBMIME
{

    public class TElMessageHeader : TSBDisposableBase
    {

        /// <summary>
        /// TElMailAddressList objects built from address-type fields, each tagged with the field
        /// name it came from; Assemble emits them before every other field.
        /// </summary>
        protected internal ArrayList fAddressList;

        /// <summary>
        /// TElMessageHeaderField objects in the order they were parsed or added; Assemble writes
        /// them in this order, after the address lists.
        /// </summary>
        protected internal ArrayList fHeaderFields;

        /// <summary>
        /// Copied into each field created by SetField, AddField and Parse, and passed to address
        /// list assembly; changing it later does not update fields that already exist.
        /// </summary>
        protected internal bool fAllowLongHeaderLines;

        /// <summary>
        /// When true, PostProcessFields turns address-type fields into entries of fAddressList and
        /// removes the raw field; when false, those fields stay raw and go through
        /// ConvertNonAsciiValues.
        /// </summary>
        protected internal bool fParseAddresses;

        /// <summary>
        /// Starts at -1 and is copied by Clone; no other method of this class reads or changes it.
        /// </summary>
        protected internal int fStreamPosBegin;

        /// <summary>
        /// Starts at -1 and is copied by Clone in the same way as fStreamPosBegin.
        /// </summary>
        protected internal int fBodyLen;

        /// <summary>
        /// In PostProcessFields this selects CombineParameters instead of ConvertNonAsciiValues for
        /// fields that are neither address-list nor unstructured fields.
        /// </summary>
        protected internal bool FCombineParameters;

        protected internal int GetFieldsCount()
        {
            int Result = fHeaderFields.Count;
            return Result;
        }

        protected internal int GetMailAddressListCount()
        {
            int Result = fAddressList.Count;
            return Result;
        }

        /// <summary>
        /// Replaces every same-named field with Field, which is appended last and from then on
        /// owned by this header. Any earlier fields with the name are deleted and freed, so their
        /// former positions are lost.
        /// </summary>
        protected internal void SetField(TElMessageHeaderField Field)
        {
            TElMessageHeader __self = this;
            // The scan runs backwards so that DeleteField's removal only shifts entries that have
            // already been checked.
            int I = fHeaderFields.Count - 1;
            while (I >= 0)
            {
                if (__Global.WideSameText(((TElMessageHeaderField)fHeaderFields[I]).Name, Field.Name))
                {
                    __self.DeleteField(I);
                }

                I--;
            }

            
            fHeaderFields.Add(Field);
        } // SetField
        
        /// <summary>
        /// Updates the Index-th (zero-based) field named Name, or appends a new field when there
        /// are fewer matches. Example with fields [To, Subject, To], Name "To" and Index 1: the
        /// first To brings Index down to 0 and the To at position 2 is updated. With Index 5 and
        /// only two matches, a third To field is appended instead. ClearParams applies only on the
        /// update path.
        /// </summary>
        public TElMessageHeaderField SetField(string Name, string Value, int Index = 0, bool ClearParams = false)
        {
            TElMessageHeaderField Field = null;

            int I;
            int stop = fHeaderFields.Count - 1;

            // The do-while body runs at least once, so this guard keeps an empty list from being
            // indexed; the same pattern recurs in the loops below.
            if (stop >= 0)
            {
                I = 0;

                do
                {
                    Field = (TElMessageHeaderField)fHeaderFields[I];

                    if (__Global.WideSameText(Field.Name, Name))
                    {
                        if (Index == 0)
                        {
                            Field.Value = Value;
                            if (ClearParams)
                                Field.ClearParams();
                            return Field;
                        }
                        else
                        {
                            Index--;
                        }
                    }
                    I++;
                } while (I != stop + 1);
            }

            Field = new TElMessageHeaderField(Name, Value);
            Field.fAllowLongHeaderLines = fAllowLongHeaderLines;
            fHeaderFields.Add(Field);

            return Field;
        } // SetField

        protected internal void PostProcessFields(string Charset, bool IgnoreEmbeddedCharset)
        {
            TElMessageHeader __self = this;
            int I = 0;
            while (I < fHeaderFields.Count)
            {
                TElMessageHeaderField Field;
                Field = (TElMessageHeaderField)fHeaderFields[I];
                if (fParseAddresses && __Global.IsAddressListField(Field.Name, false))
                {
                    // A parsed field has already been added to fAddressList by
                    // ParseAddressListField, so the raw copy is dropped to keep the same header
                    // from being written twice by Assemble.
                    if (__self.ParseAddressListField(Field, Charset, IgnoreEmbeddedCharset))
                    {
                        fHeaderFields.RemoveAt(I);

                        object tmpObject = Field;
                        SBUtils.__Global.FreeAndNil(ref tmpObject);
                        Field = (TElMessageHeaderField)tmpObject;
                    }
                    else
                    {
                        I++;
                    }
                }
                else
                {
                    // fParsing is raised only for the duration of the conversion call and is reset
                    // afterwards.
                    Field.fParsing = true;
                    // Unstructured fields, and address fields left over when fParseAddresses is
                    // false, go to ConvertNonAsciiValues instead of parameter combining.
                    if (FCombineParameters && (!__Global.IsAddressListField(Field.Name, false)) && (!__Global.IsUnstructuredField(Field.Name)))
                    {
                        Field.CombineParameters(Charset, IgnoreEmbeddedCharset);
                        I++;
                    }
                    else
                    {
                        Field.ConvertNonAsciiValues(Charset, IgnoreEmbeddedCharset);
                        I++;
                    }
                    Field.fParsing = false;
                }
            }
        } // PostProcessFields

        /// <summary>
        /// Parses Field.Value into a new address list named after the field and appends the list to
        /// fAddressList; returns true on success. On an exception, DefaultExceptionHandler decides
        /// the outcome: when it returns true the exception is rethrown, otherwise the list is freed
        /// and false is returned, leaving the raw field for the caller to keep.
        /// </summary>
        protected internal bool ParseAddressListField(TElMessageHeaderField Field, string Charset, bool IgnoreNativeCharset)
        {
            TElMessageHeader __self = this;
            TElMailAddressList AddressList;
            bool Result = false;
            AddressList = new TElMailAddressList();
            
            try
            {
                AddressList.FieldName = Field.Name;
                AddressList.Parse(Field.Value, Charset, IgnoreNativeCharset);
                fAddressList.Add(AddressList);
                Result = true;
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
                    throw;

                object tmpObject = AddressList;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                AddressList = (TElMailAddressList)tmpObject;
            }

            return Result;
        } // ParseAddressListField

        /// <summary>
        /// Returns the live list, not a copy; items added to it become owned by this header and are
        /// freed by Clear.
        /// </summary>
        public ArrayList AddressList
        {
            get
            {
                return fAddressList;
            }
        }

        public bool AllowLongLines
        {
            get
            {
                return fAllowLongHeaderLines;
            }

            set
            {
                fAllowLongHeaderLines = value;
            }
        }

        public int BodyLen
        {
            get
            {
                return fBodyLen;
            }

            set
            {
                fBodyLen = value;
            }
        }

        public int FieldsCount
        {
            get
            {
                TElMessageHeader __self = this;
                return __self.GetFieldsCount();
            }
        }

        /// <summary>
        /// The live field list; fields inserted through it directly do not get
        /// fAllowLongHeaderLines copied into them.
        /// </summary>
        public ArrayList HeaderFields
        {
            get
            {
                return fHeaderFields;
            }
        }

        public int MailAddressListCount
        {
            get
            {
                TElMessageHeader __self = this;
                return __self.GetMailAddressListCount();
            }
        }

        public int StreamPosBegin
        {
            get
            {
                return fStreamPosBegin;
            }

            set
            {
                fStreamPosBegin = value;
            }
        }

        public bool ParseAddresses
        {
            get
            {
                return fParseAddresses;
            }

            set
            {
                fParseAddresses = value;
            }
        }

        public bool CombineParameters
        {
            get
            {
                return FCombineParameters;
            }

            set
            {
                FCombineParameters = value;
            }
        }

        /// <summary>
        /// Defaults: both stream values at -1, long lines off, address parsing and parameter
        /// combining on.
        /// </summary>
        public TElMessageHeader()
        {
            fStreamPosBegin = -1;
            fBodyLen = -1;
            fHeaderFields = new ArrayList();
            fAddressList = new ArrayList();
            fAllowLongHeaderLines = false;
            fParseAddresses = true;
            FCombineParameters = true;
        }

        /// <summary>
        /// Clear frees every contained field and address list before the two lists themselves are
        /// released. Clear checks the lists for null, so it tolerates running after this point.
        /// </summary>
        public override void Destroy()
        {
            TElMessageHeader __self = this;
            __self.Clear();
            object tmpObject = fHeaderFields;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            fHeaderFields = (ArrayList)tmpObject;
            tmpObject = fAddressList;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            fAddressList = (ArrayList)tmpObject;
            base.Destroy();
        }

        /// <summary>
        /// Discards current content, then copies the three option flags and deep-copies every field
        /// and address list through their Clone methods. StreamPosBegin and BodyLen keep their
        /// current values.
        /// </summary>
        public void Assign(TElMessageHeader Source)
        {
            TElMessageHeader __self = this;
            __self.Clear();
            fAllowLongHeaderLines = Source.fAllowLongHeaderLines;
            fParseAddresses = Source.fParseAddresses;
            FCombineParameters = Source.FCombineParameters;
            int I;
            int stop = Source.fHeaderFields.Count - 1;
            if (stop >= 0)
            {
                I = 0;
                do
                {
                    fHeaderFields.Add(((TElMessageHeaderField)Source.fHeaderFields[I]).Clone());
                    I++;
                } while (I != stop + 1);
            }

            stop = Source.fAddressList.Count - 1;
            if (stop >= 0)
            {
                I = 0;
                do
                {
                    fAddressList.Add(((TElMailAddressList)Source.fAddressList[I]).Clone());
                    I++;
                } while (I != stop + 1);
            }

        } // Assign

        /// <summary>
        /// Frees every field and every address list, then empties both lists; the lists themselves
        /// stay usable.
        /// </summary>
        public void Clear()
        {
            int I;
            TElMessageHeaderField Header;
            TElMailAddressList AddressList;
            int stop;
            if (fHeaderFields != null)
            {
                stop = fHeaderFields.Count - 1;
                if (stop >= 0)
                {
                    I = 0;
                    do
                    {
                        Header = (TElMessageHeaderField)fHeaderFields[I];
                        // Each slot is set to null before its object is freed, so the list never
                        // refers to a released object while the loop runs.
                        fHeaderFields[I] = null;

                        object tmpObject = Header;
                        SBUtils.__Global.FreeAndNil(ref tmpObject);
                        Header = (TElMessageHeaderField)tmpObject;
                        I++;
                    } while (I != stop + 1);
                }

                fHeaderFields.Clear();
            }

            if (fAddressList != null)
            {
                stop = fAddressList.Count - 1;

                if (stop >= 0)
                {
                    I = 0;
                    do
                    {
                        AddressList = (TElMailAddressList)fAddressList[I];
                        fAddressList[I] = null;

                        object tmpObject = AddressList;
                        SBUtils.__Global.FreeAndNil(ref tmpObject);
                        AddressList = (TElMailAddressList)tmpObject;
                        I++;
                    } while (I != stop + 1);
                }

                fAddressList.Clear();
            }
        } // Clear

        /// <summary>
        /// Builds a deep copy carrying the long-lines flag, both stream values and the
        /// address-parsing flag; CombineParameters keeps the constructor default of true. If any
        /// field or list Clone returns null, the partial copy is released and Result, as FreeAndNil
        /// leaves it, is returned. If any step throws, the partial copy is released and the
        /// exception is passed on.
        /// </summary>
        public TElMessageHeader Clone()
        {
            TElMessageHeaderField Field;
            TElMessageHeaderField FieldClone;
            int I;
            TElMailAddressList MLBClone;
            TElMessageHeader Result = new TElMessageHeader();
            int stop;
            try
            {
                Result.fAllowLongHeaderLines = fAllowLongHeaderLines;
                Result.fStreamPosBegin = fStreamPosBegin;
                Result.fBodyLen = fBodyLen;
                Result.fParseAddresses = fParseAddresses;

                stop = fHeaderFields.Count - 1;
                if (stop >= 0)
                {
                    I = 0;
                    do
                    {
                        Field = (TElMessageHeaderField)fHeaderFields[I];
                        FieldClone = Field.Clone();

                        // A single failed field copy makes the whole clone fail instead of
                        // producing a header with a field missing.
                        if (FieldClone == null)
                        {
                            object tmpObject = Result;
                            SBUtils.__Global.FreeAndNil(ref tmpObject);
                            Result = (TElMessageHeader)tmpObject;
                            return Result;
                        }

                        Result.fHeaderFields.Add(FieldClone);
                        I++;
                    } while (I != stop + 1);
                }
                
                stop = fAddressList.Count - 1;
                if (stop >= 0)
                {
                    I = 0;
                    do
                    {
                        MLBClone = ((TElMailAddressList)fAddressList[I]).Clone();
                        if (MLBClone == null)
                        {
                            object tmpObject = Result;
                            SBUtils.__Global.FreeAndNil(ref tmpObject);
                            Result = (TElMessageHeader)tmpObject;
                            return Result;
                        }
                        Result.fAddressList.Add(MLBClone);
                        I++;
                    } while (I != stop + 1);
                }

                return Result;
            }
            catch (Exception)
            {
                object tmpObject = Result;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                Result = (TElMessageHeader)tmpObject;
                throw;
            }
        } // Clone

        /// <summary>
        /// With bOverride false this always appends, so several fields may share a name. With
        /// bOverride true the first same-named field is reused: it is cleared (its parameters are
        /// dropped), its name is set to the caller's spelling and its value is replaced. If no such
        /// field exists, the method falls back to appending.
        /// </summary>
        public TElMessageHeaderField AddField(string Name, string Value, bool bOverride = false)
        {
            TElMessageHeader __self = this;
            TElMessageHeaderField Result;

            if (!bOverride)
            {
                Result = new TElMessageHeaderField(Name, Value);
                Result.fAllowLongHeaderLines = fAllowLongHeaderLines;
                fHeaderFields.Add(Result);
            }
            else
            {
                Result = __self.GetField(Name, 0);
                if (Result == null)
                {
                    Result = __self.AddField(Name, Value, false);
                }
                else
                {
                    Result.Clear();
                    Result.fName = Name;
                    Result.Value = Value;
                }
            }

            return Result;
        } // AddField

        /// <summary>
        /// Removes the field at Index and frees it; an out-of-range index is passed to the
        /// ArrayList indexer, which throws.
        /// </summary>
        public void DeleteField(int Index)
        {
            TElMessageHeaderField Header;
            Header = (TElMessageHeaderField)fHeaderFields[Index];
            fHeaderFields.RemoveAt(Index);
            
            object tmpObject = Header;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            Header = (TElMessageHeaderField)tmpObject;
        } // DeleteField

        /// <summary>
        /// Deletes only the Index-th (zero-based) field named Name and returns at once, so the
        /// shift caused by RemoveAt never affects the scan. A null or empty name, or fewer matches
        /// than Index+1, leaves the list unchanged.
        /// </summary>
        public void DeleteField(string Name, int Index = 0)
        {
            if(string.IsNullOrEmpty(Name))
            {
                return;
            }

            for (int I = 0; I < fHeaderFields.Count; I++) 
            {
                TElMessageHeaderField Header = (TElMessageHeaderField)fHeaderFields[I];
                if (__Global.WideSameText(Header.Name, Name))
                {
                    if (Index == 0)
                    {
                        fHeaderFields.RemoveAt(I);

                        object tmpObject = Header;
                        SBUtils.__Global.FreeAndNil(ref tmpObject);
                        Header = (TElMessageHeaderField)tmpObject;
                        return;
                    }
                    else
                    {
                        Index--;
                    }
                }
            }
        } // DeleteField

        /// <summary>
        /// Returns null when Index is at or past the end; only the upper bound is checked, so a
        /// negative index reaches the ArrayList indexer and throws.
        /// </summary>
        public TElMessageHeaderField GetField(int Index)
        {
            TElMessageHeaderField Result;
            if (Index < fHeaderFields.Count) 
            {
                Result = (TElMessageHeaderField)fHeaderFields[Index];
            }
            else
            {
                Result = null;
            }

            return Result;
        } // GetField
        
        /// <summary>
        /// Returns the Index-th (zero-based) field named Name, or null. Index is decreased on each
        /// match, as in SetField. Null slots are skipped.
        /// </summary>
        public TElMessageHeaderField GetField(string Name, int Index = 0)
        {
            TElMessageHeaderField Field;
            
            int stop;
            int I;
            stop = fHeaderFields.Count - 1;
            if (stop >= 0)
            {
                I = 0;
                do
                {
                    Field = (TElMessageHeaderField)fHeaderFields[I];
                    if ((Field != null) && __Global.WideSameText(Field.Name, Name))
                    {
                        if (Index == 0)
                        {
                            return Field;
                        }
                        else
                        {
                            Index--;
                        }
                    }
                    I++;
                } while (I != stop + 1);
            }

            return null;
        } // GetField

        /// <summary>
        /// Stops at the first field with a matching name; an empty list gives false.
        /// </summary>
        public bool FieldExists(string Name)
        {
            int I;
            bool Result = false;
            int stop = fHeaderFields.Count - 1;

            if (stop >= 0)
            {
                I = 0;
                do
                {
                    Result = __Global.WideSameText(((TElMessageHeaderField)fHeaderFields[I]).Name, Name);
                    if (Result)
                    {
                        return Result;
                    }
                    I++;
                } while (I != stop + 1);
            }
            
            return Result;
        } // FieldExists

        /// <summary>
        /// A null value is ignored. An added list becomes owned by this header, and its FieldName
        /// is used unchanged as the header name when Assemble writes it.
        /// </summary>
        public void AddMailAddressList(TElMailAddressList Value)
        {
            if (Value != null)
            {
                fAddressList.Add(Value);
            }
        } // AddMailAddressList

        /// <summary>
        /// Removes the list at Index and frees it; an out-of-range index throws from the ArrayList
        /// indexer.
        /// </summary>
        public void DeleteMailAddressList(int Index)
        {
            TElMailAddressList AddressList;
            AddressList = (TElMailAddressList)fAddressList[Index];
            fAddressList.RemoveAt(Index);

            object tmpObject = AddressList;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            AddressList = (TElMailAddressList)tmpObject;
        } // DeleteMailAddressList

        /// <summary>
        /// Deletes only the Index-th list whose FieldName matches Name; if there are fewer matches,
        /// nothing changes.
        /// </summary>
        public void DeleteMailAddressList(string Name, int Index = 0)
        {
            for (int I = 0; I < fAddressList.Count; I++)
            {
                TElMailAddressList AddressList = (TElMailAddressList)fAddressList[I];
                if (__Global.WideSameText(AddressList.FieldName, Name))
                {
                    if (Index == 0)
                    {
                        fAddressList.RemoveAt(I);

                        object tmpObject = AddressList;
                        SBUtils.__Global.FreeAndNil(ref tmpObject);
                        AddressList = (TElMailAddressList)tmpObject;
                        return;
                    }
                    else
                    {
                        Index--;
                    }
                }
            }
        } // DeleteMailAddressList

        public TElMailAddressList GetMailAddressList(int Index)
        {
            TElMailAddressList Result;
            if ((Index >= 0) && (Index < fAddressList.Count))
            {
                Result = (TElMailAddressList)fAddressList[Index];
            }
            else
            {
                Result = null;
            }

            return Result;
        } // GetMailAddressList
        
        /// <summary>
        /// Looks first among the parsed lists. If none matches, it falls back to raw fields, using
        /// the Index that is left after the lists' matches have been counted off. Example: with one
        /// parsed "To" list and Index 1, the loop brings Index to 0 and the first raw To field is
        /// parsed. On success the raw field is freed and replaced by a new list named with the
        /// caller's Name. On failure the handler either rethrows or the list is freed and returned
        /// as FreeAndNil leaves it.
        /// </summary>
        public TElMailAddressList GetMailAddressList(string Name, int Index = 0)
        {
            TElMessageHeader __self = this;
            int I;
            TElMessageHeaderField Field;
            TElMailAddressList Result;


            int stop;
            stop = fAddressList.Count - 1;
            if (stop >= 0)
            {
                I = 0;
                do
                {
                    Result = (TElMailAddressList)fAddressList[I];
                    if (__Global.WideSameText(Result.FieldName, Name))
                    {
                        if (Index == 0)
                        {
                            return Result;
                        }
                        else
                        {
                            Index--;
                        }
                    }
                    I++;
                } while (I != stop + 1);
            }

            Result = null;
            Field = __self.GetField(Name, Index);

            if (Field != null)
            {
                Result = new TElMailAddressList();

                try
                {
                    // The body is parsed without the charset arguments that PostProcessFields
                    // passes to ParseAddressListField.
                    Result.Parse(Field.Body);
                    fHeaderFields.Remove(Field);

                    object tmpObject = Field;
                    SBUtils.__Global.FreeAndNil(ref tmpObject);
                    Field = (TElMessageHeaderField)tmpObject;

                    Result.FieldName = Name;
                    fAddressList.Add(Result);

                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
                    {
                        throw;
                    }

                    object tmpObject = Result;
                    SBUtils.__Global.FreeAndNil(ref tmpObject);
                    Result = (TElMailAddressList)tmpObject;
                }
            }

            return Result;
        } // GetMailAddressList

        /// <summary>
        /// Assembles all address lists and then all fields into a temporary stream, and appends
        /// that stream to sResult only if something was written. The handler is called at six
        /// points: before, for each item and after each of the two groups. Handled from a
        /// before-call skips that whole group, Handled from an item call skips that item, and
        /// Cancel at any call returns at once without touching sResult. Result takes each handler
        /// return value; an item's own code is kept only while Result is still 0.
        /// </summary>
        public int Assemble(ref byte[] sResult, string Charset, TElHeaderEncoding Encoding, TElMessagePartHandler MessagePartHandler = null)
        {
            byte[] AssembleResult = null;
            int I, rA;
            TElMailAddressList AddressList;
            TElMessageHeaderField Header;
            bool Handled, Cancel;
            TAnsiStringMIMEStream HeaderStream;
            int Result = 0;
            Cancel = false;
            HeaderStream = new TAnsiStringMIMEStream();

            try
            {
                Handled = false;

                if (MessagePartHandler != null)
                {
                    Result = MessagePartHandler.OnAssemble(HeaderStream, Charset, Encoding, "", "", TElOnAssembleState.astAddressFieldBefore, -1, "", ref Handled, ref Cancel);

                    if (Cancel)
                    {
                        return Result;
                    }
                }

                if (!Handled)
                {
                    int stop;
                    stop = fAddressList.Count - 1;
                    if (stop >= 0)
                    {
                        I = 0;
                        do
                        {
                            Handled = false;
                            if (MessagePartHandler != null)
                            {
                                Result = MessagePartHandler.OnAssemble(HeaderStream, Charset, Encoding, "", "", TElOnAssembleState.astAddressFieldItem, I, "", ref Handled, ref Cancel);
                                if (Cancel)
                                {
                                    return Result;
                                }
                            }
                            if (!Handled)
                            {
                                AddressList = (TElMailAddressList)fAddressList[I];
                                // An address list that has neither addresses nor groups produces
                                // no output line.
                                if ((AddressList.Count != 0) || (AddressList.GroupsCount != 0))
                                {
                                    // The buffer is reset before each list so that one list's
                                    // output cannot carry into the next.
                                    AssembleResult = SBUtils.__Global.EmptyAnsiString();
                                    rA = AddressList.Assemble(AddressList.FieldName, ref AssembleResult, Charset, Encoding, fAllowLongHeaderLines);

                                    // A later handler call can still overwrite this code, because
                                    // every OnAssemble return is stored in Result.
                                    if (Result == 0)
                                    {
                                        Result = rA;
                                    }

                                    SBMIMEStream.__Global.WriteStringToStream(AssembleResult, HeaderStream, 0, -1);
                                    SBUtils.__Global.ReleaseString(ref AssembleResult);
                                }
                            }
                            I++;
                        } while (I != stop + 1);
                    }
                }

                if (MessagePartHandler != null)
                {
                    Handled = false;
                    Result = MessagePartHandler.OnAssemble(HeaderStream, Charset, Encoding, "", "", TElOnAssembleState.astAddressFieldAfter, -1, "", ref Handled, ref Cancel);
                    if (Cancel)
                    {
                        return Result;
                    }
                }

                // Handled is reset here so that a Handled set by the address-after call cannot
                // skip the header fields.
                Handled = false;

                if (MessagePartHandler != null)
                {
                    Result = MessagePartHandler.OnAssemble(HeaderStream, Charset, Encoding, "", "", TElOnAssembleState.astHeaderFieldsBefore, -1, "", ref Handled, ref Cancel);

                    if (Cancel)
                    {
                        return Result;
                    }
                }

                if (!Handled)
                {
                    int stop;
                    stop = fHeaderFields.Count - 1;

                    if (stop >= 0)
                    {
                        I = 0;
                        do
                        {
                            Handled = false;
                            if (MessagePartHandler != null)
                            {
                                Result = MessagePartHandler.OnAssemble(HeaderStream, Charset, Encoding, "", "", TElOnAssembleState.astHeaderFieldItem, I, "", ref Handled, ref Cancel);

                                if (Cancel)
                                {
                                    return Result;
                                }
                            }
                            if (!Handled)
                            {
                                Header = (TElMessageHeaderField)fHeaderFields[I];
                                if (Header != null)
                                {
                                    rA = Header.Assemble(ref AssembleResult, Charset, Encoding);
                                    if (Result == 0)
                                    {
                                        Result = rA;
                                    }


                                    SBMIMEStream.__Global.WriteStringToStream(AssembleResult, HeaderStream, 0, -1);
                                    SBUtils.__Global.ReleaseString(ref AssembleResult);
                                }

                            }
                            I++;
                        } while (I != stop + 1);
                    }
                }

                if (MessagePartHandler != null)
                {
                    Handled = false;

                    Result = MessagePartHandler.OnAssemble(HeaderStream, Charset, Encoding, "", "", TElOnAssembleState.astHeaderFieldsAfter, -1, "", ref Handled, ref Cancel);
                    if (Cancel)
                    {
                        return Result;
                    }
                }

                // The earlier content of sResult is kept and the header bytes are placed after it;
                // when nothing was written, sResult is left untouched.
                if (HeaderStream.Size > 0)
                {
                    AssembleResult = sResult;
                    sResult = SBStrUtils.__Global.SBConcatAnsiStrings(AssembleResult, HeaderStream.AnsiData);
                    SBUtils.__Global.ReleaseString(ref AssembleResult);
                }
            }
            finally
            {
                object tmpObject = HeaderStream;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                HeaderStream = (TAnsiStringMIMEStream)tmpObject;
            }


            return Result;
        } // Assemble
        
        /// <summary>
        /// Clears this header and reads fields starting at byte 0 until a CRLF begins a line, which
        /// is the blank line that ends the header. Fields read before the first Content-Type are
        /// parsed with the caller's charset, and later fields use that field's charset parameter.
        /// If that parameter is present and non-empty it is also returned through Charset.
        /// PostProcessFields then runs with the final charset.
        /// </summary>
        public int Parse(byte[] ASource, ref string Charset, bool IgnoreNativeCharset = false)
        {
            TElMessageHeader __self = this;
            int Index;
            int ParamIndex;
            TElMessageHeaderField Header;
            int ParseResult;
            int Result = 0;
            string DefaultCharset = Charset;
            bool charsetFound = false;
            __self.Clear();
            Index = 0;
            // At least two bytes must remain for the CRLF test; a null or one-byte source parses
            // no fields, and a single trailing byte is never read.
            while (Index < (ASource != null ? ASource.Length : 0) - 1)
            {
                if ((ASource[Index] == '\r') && (ASource[Index + 1] == '\n'))
                {
                    break;
                }

                Header = new TElMessageHeaderField();

                try 
                {
                    Header.fAllowLongHeaderLines = __self.AllowLongLines;
                    // Header.Parse advances Index past the field it reads, which moves the outer
                    // loop forward.
                    ParseResult = Header.Parse(ASource, ref Index, DefaultCharset, IgnoreNativeCharset);

					// Fields that come back without a name are freed and not stored.
					if (SBStrUtils.__Global.StringIsEmpty(Header.Name))
					{

						object tmpObject = Header;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						Header = (TElMessageHeaderField)tmpObject;
						continue;
					}
    
                }
                catch(Exception)
                {
                    // On an exception only the current field is freed. Fields added earlier stay
                    // in the list, PostProcessFields does not run and Charset is left unchanged.
                    object tmpObject = Header;
                    SBUtils.__Global.FreeAndNil(ref tmpObject);
                    Header = (TElMessageHeaderField)tmpObject;
                    throw;
                }

                fHeaderFields.Add(Header);

                // Only the first Content-Type field is used; if it has no charset parameter,
                // DefaultCharset stays as the caller passed it.
                if (!charsetFound && __Global.WideSameText(Header.Name, "Content-Type"))
                {
                    charsetFound = true;
                    ParamIndex = Header.GetParamIndexByName("charset");
                    
                    if (ParamIndex >= 0) {
                        DefaultCharset = Header.GetParamValue(ParamIndex);
                    }
                }

                // Result stays 0 unless a field reports 1 or more. The first value above 1
                // replaces a stored 0 or 1 and is kept after that. Example: field results 0, 1, 3,
                // 2 give Result 0, 1, 3, 3.
                if ((ParseResult == 1) && (Result == 0))
                {
                    Result = 1;
                }
                else if ((ParseResult > 1) && (Result <= 1))
                {
                    Result = ParseResult;
                }
            }

            // The caller's Charset is replaced only when a Content-Type gave a non-empty value;
            // otherwise the value passed in is kept.
            if (charsetFound && !string.IsNullOrEmpty(DefaultCharset)) 
            {
                Charset = DefaultCharset;
            }
            
            // Address extraction and value decoding run only after every field is read, so they
            // all use the charset found in the header.
            __self.PostProcessFields(Charset, IgnoreNativeCharset);

            return Result;
        } // Parse

    } // TElMessageHeader
}
