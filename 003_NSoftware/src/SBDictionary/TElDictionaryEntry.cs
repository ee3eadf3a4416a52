/*
 * One slot of TElDictionary, holding the stored hash, the value and both key forms. Next is the
 * index of the following slot in the same bucket chain or in the free list, and -1 ends either
 * chain. Destroy releases the two keys but not Value.
 */
using System;
using SBBaseClasses;
using SBUtils;
	
namespace SBDictionary 
{
	public class TElDictionaryEntry : TSBDisposableBase
	{
		private uint /* cardinal */ FHashCode; 
		private int /* integer */ FNext; 
		private object /* variant */ FValue; 
		private string /* string */ FStrKey; 
		private byte[] /* array */ FByteKey; 
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FByteKey);
			SBUtils.__Global.ReleaseString(ref FStrKey);
			base.Destroy();
		}

		public uint HashCode
		{ 
			get { return FHashCode; }
			set { FHashCode = value; }
		}

		public int Next
		{ 
			get { return FNext; }
			set { FNext = value; }
		}

		public object Value
		{ 
			get { return FValue; }
			set { FValue = value; }
		}

		public string StrKey
		{ 
			get { return FStrKey; }
			set { FStrKey = value; }
		}

		public byte[] ByteKey
		{ 
			get { return FByteKey; }
			set { FByteKey = value; }
		}
	}
}
