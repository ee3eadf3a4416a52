/*
 * Keeps ordered name/value pairs in two parallel string lists, where position i in one list
 * matches position i in the other. Every method that adds, removes or clears touches both lists
 * together, which keeps that pairing intact. Count is read from the names list. ValueByName scans
 * the names in order and returns the value beside the first match.
 */
using System;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBStringList;
using SBStrUtils;
using SBUtils;
using static SBStrUtils.__Global;
using static SBUtils.__Global;

namespace SBOpenStackSwiftDataStorage
{
    public class TElOpenStackSwiftInfo : TSBDisposableBase
    {
        protected internal String GetNames(int Index)
        {
            String result = FNames[Index];
           return result;
        }

        protected internal SBStringList.TElStringList FNames;

        /// <summary>
        /// Exposed as an indexer named "Names", so Info[i] returns the i-th name, while
        /// get_Values(i) gives the matching value.
        /// </summary>
        [IndexerName("Names")]
        public String this[int Index]
        {
            get { return GetNames(Index); }
        }

        protected internal SBStringList.TElStringList FValues;

        [SpecialName]
        public String get_Values(int Index)
        {
            return GetValues(Index);
        }

        protected internal String GetValues(int Index)
        {
            String result = FValues[Index];
           return result;
        }

        protected internal Int32 GetCount()
        {
            Int32 result = FNames.Count;
           return result;
        }

        public Int32 Count
        {
            get { return GetCount(); }
        }

        public TElOpenStackSwiftInfo()
        {
	        FNames = new SBStringList.TElStringList();
	        FValues = new SBStringList.TElStringList();
        }

        /// <summary>
        /// Frees both lists before the base destroy; after this the fields are null and the object
        /// can't be used.
        /// </summary>
        public override void Destroy()
        {
            {
                object NamesObject = FNames;
                FreeAndNil(ref NamesObject); FNames = (SBStringList.TElStringList)NamesObject;
            }
            {
                object ValuesObject = FValues;
                FreeAndNil(ref ValuesObject); FValues = (SBStringList.TElStringList)ValuesObject;
            }
            base.Destroy();
        }

        public void Clear()
        {
            FNames.Clear();
            FValues.Clear();
        }

        /// <summary>
        /// Clears first, so the result holds exactly Source's entries; a null Source leaves this
        /// list empty.
        /// </summary>
        public void Assign(TElOpenStackSwiftInfo Source)
        {
            Clear();
            if (Source != null)
            {
                for (Int32 i = 0; i <= Source.Count - 1; i++)
                {
                    FNames.Add(Source[i]);
                    FValues.Add(Source.get_Values(i));
                }
            }
        }

        public void Remove(Int32 Index)
        {
            FNames.RemoveAt(Index);
            FValues.RemoveAt(Index);
        }

        /// <summary>
        /// Returns the index given by the names list; the value is added next, so the same index
        /// reads it.
        /// </summary>
        public Int32 Add(String Name, String Value)
        {
            Int32 result = FNames.Add(Name);
            FValues.Add(Value);
           return result;
        }

        /// <summary>
        /// Returns an empty string when no name matches; with duplicate names the earliest entry
        /// wins. For example, with names a, b, a and values 1, 2, 3, looking up a returns 1.
        /// </summary>
        public String ValueByName(String Name)
        {
            String result = EmptyString;
            for (Int32 i = 0; i <= FNames.Count - 1; i++)
            {
                if (StringEquals(FNames[i], Name, true))
                {
                    result = FValues[i];
                    break;
                }
            }
           return result;
        }
    }
}
