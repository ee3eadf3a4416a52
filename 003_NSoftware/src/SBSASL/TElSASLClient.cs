/*
 * Serves as the base for SASL client mechanisms, keeping named string values such as credentials
 * in a string list exposed through the Value indexer. Each subclass drives the exchange itself in
 * ProcessChallenge and supplies Complete and MechanismName through abstract getters. Value names
 * are lowercased for lookup and rejected when null or empty. WrapData and UnwrapData copy bytes
 * unchanged, in line with the default security level of authentication only. Each class also
 * exposes a MetaClass singleton whose @new creates an instance, so a client can be built from a
 * class reference.
 */
using System;
using System.Collections.Generic;
using SBUtils;
using System.Security.Cryptography;
using SBX509;


namespace SBSASL
{
    public abstract class TElSASLClient : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Entries are stored as "Name=Value" lines; the list is created in the constructor and
        /// released in Destroy.
        /// </summary>
        internal SBStringList.TElStringList FValues;
        internal TSBSASLChallengeEvent FOnChallenge;
        internal TSBSASLGetValueEvent FOnGetValue;

        protected internal abstract bool GetComplete();

        protected internal abstract string GetMechanismName();

        public abstract void ProcessChallenge(byte[] Challenge, out byte[] Response);

        internal string GetValue(string Name)
        {
            string Result;
            if (Name == null)
            {
                throw new System.ArgumentNullException();
            }
            if (Name.Length == 0)
            {
                throw new System.ArgumentException(__Global.SEmptyValueName);
            }
            // Lookup passes the lowercased name, while SetValue appends the name as given.
            Result = FValues.Value(Name.ToLower());
            return Result;
        }

        internal void SetValue(string Name, string NewValue)
        {
            int Index;
            if (Name == null)
            {
                throw new System.ArgumentNullException();
            }
            if (Name.Length == 0)
            {
                throw new System.ArgumentException(__Global.SEmptyValueName);
            }

            // Any entry found under the lowercased name is removed first, then the new
            // Name=NewValue line is appended to the end of the list.
            Index = FValues.IndexOfName(Name.ToLower());
            if (Index != -1)
            {
                FValues.RemoveAt(Index);
            }
            FValues.Add(Name + "=" + NewValue);
        }

        protected internal virtual void DoChallenge(SBStringList.TElStringList Options)
        {
            if (FOnChallenge != null)
            {
                FOnChallenge(Options);
            }
        }

        protected internal virtual TSBSASLSecurityLevel GetSecurityLevel()
        {
            TSBSASLSecurityLevel Result = TSBSASLSecurityLevel.saslAuthOnly;
            return Result;
        }

        /// <summary>
        /// Asks the OnGetValue handler for a value; returns false with an empty OutValue when no
        /// handler is attached. With several handlers combined, the out value is the one set by the
        /// last handler invoked.
        /// </summary>
        protected internal virtual bool RequestValue(string Name, out string OutValue)
        {
            bool Result = false;
            OutValue = "";
            Result = FOnGetValue != null;
            if (Result)
            {
                FOnGetValue(Name, out OutValue);
            }
            return Result;
        }

        /// <summary>
        /// Reads only the stored values, not the OnGetValue event; an absent name yields the empty
        /// string, and null or empty names throw from ValueExists.
        /// </summary>
        protected internal virtual string RequestValue(string Name)
        {
            string Result = SBStrUtils.__Global.EmptyString;
            if (ValueExists(Name))
            {
                Result = FValues.Value(SBStrUtils.__Global.LowerCase(Name));
            }
            return Result;
        }

        public TElSASLClient() : base()
        {
            FValues = new SBStringList.TElStringList();
        }


        public override void Destroy()
        {
            // FreeAndNil takes an object by reference, so the list goes through a temporary and
            // the result is written back before the base class is destroyed.
            object tmpRefParam0 = FValues;
            SBUtils.__Global.FreeAndNil(ref tmpRefParam0);
            FValues = (SBStringList.TElStringList)tmpRefParam0;
            base.Destroy();
        }

        public virtual bool ValueExists(string Name)
        {
            bool Result = false;
            if (Name == null)
            {
                throw new System.ArgumentNullException();
            }
            if (Name.Length == 0)
            {
                throw new System.ArgumentException(__Global.SEmptyValueName);
            }
            Result = FValues.IndexOfName(Name.ToLower()) != -1;
            return Result;
        }

        public virtual bool WrapData(byte[] InData, int InStartIndex, int InSize, ref byte[] OutData, int OutStartIndex, ref int OutSize)
        {
            bool Result = false;

            Result = false;
            // Copies only when OutSize can hold InSize bytes and OutStartIndex + OutSize lies
            // within OutData; a null OutData counts as length zero.
            if ((OutSize >= InSize) && (OutStartIndex + OutSize <= ((OutData != null) ? ((System.Array)OutData).Length : 0)))
            {
                SBUtils.__Global.SBMove(InData, InStartIndex, OutData, OutStartIndex, InSize);
                Result = true;
            }
            // OutSize is set to InSize on both outcomes, so a false return tells the caller the
            // size needed: InSize 10 with OutSize 8 returns false and OutSize 10, and a retry with
            // a 10-byte area succeeds.
            OutSize = InSize;
            return Result;
        }

        public virtual bool UnwrapData(byte[] InData, int InStartIndex, int InSize, ref byte[] OutData, int OutStartIndex, ref int OutSize)
        {
            bool Result = false;

            Result = false;
            // Same size checks and unchanged copy as WrapData, with OutSize again set to InSize on
            // return.
            if ((OutSize >= InSize) && (OutStartIndex + OutSize <= ((OutData != null) ? ((System.Array)OutData).Length : 0)))
            {
                SBUtils.__Global.SBMove(InData, InStartIndex, OutData, OutStartIndex, InSize);
                Result = true;
            }
            OutSize = InSize;
            return Result;
        }

        public bool Complete
        {
            get { return GetComplete(); }
        }

        public string MechanismName
        {
            get { return GetMechanismName(); }
        }

        public TSBSASLSecurityLevel SecurityLevel
        {
            get { return GetSecurityLevel(); }
        }

        /// <summary>
        /// Names are checked in GetValue and SetValue: null throws ArgumentNullException, empty
        /// throws ArgumentException.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Value")]
        public string this[string Name]
        {
            get { return GetValue(Name); }
            set { SetValue(Name, value); }
        }

        public event TSBSASLChallengeEvent OnChallenge
        {
            add
            {
				// Handlers are combined into one multicast delegate held in FOnChallenge, which
				// DoChallenge invokes when it is not null.
				FOnChallenge = (TSBSASLChallengeEvent)System.Delegate.Combine(FOnChallenge, value);
            }
            remove
            {
				FOnChallenge = (TSBSASLChallengeEvent)System.Delegate.Remove(FOnChallenge, value);
			}
        }

        public event TSBSASLGetValueEvent OnGetValue
        {
            add
            {
				// Combined the same way; the two-argument RequestValue is the caller of this
				// delegate.
				FOnGetValue = (TSBSASLGetValueEvent)System.Delegate.Combine(FOnGetValue, value);
            }
            remove
            {
				FOnGetValue = (TSBSASLGetValueEvent)System.Delegate.Remove(FOnGetValue, value);
			}
        }


        public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

        public class MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected MetaClass() { }

            public virtual Type ActualType() { return typeof(TElSASLClient); }
            public virtual object @new() { throw new Exception("abstract method"); }
        }

    }
}
