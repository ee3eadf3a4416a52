/*
 * Declares three list types that derive from sbx200jp and implement IList, plus MessageInfo, an
 * sbx200hl item holding an index, a size and a uid string. The lists differ only in the types
 * their overrides create: a gives a new empty list of the same class, and b gives a new item
 * (sbx200ct, sbx200cx or sbx200ex). MessageInfo copies its three fields from another MessageInfo
 * in j, after base.j.
 */
#region Using

using System;

#endregion

namespace nsoftware.SecureBlackbox
{
	
	public class CtItemList : sbx200jp, System.Collections.IList
	{
		/// <summary>
		/// Creates a fresh, empty CtItemList, never a copy of this list's contents.
		/// </summary>
		public override sbx200jp a()
		{
			sbx200jp list = new CtItemList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200ct();
			return item;
		}

        public CtItemList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
	}
	
	public class CxItemList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new CxItemList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200cx();
			return item;
		}

        public CxItemList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
	}
	
	
	
	
	public class MessageInfo : sbx200hl
	{
		protected internal int index;
		protected internal long size;
		protected internal string uid;
		
		/// <summary>
		/// Called by the constructor and by j on a null source, so a new or reset item has index 0,
		/// size 0 and the uid returned by sbx200jo.i().
		/// </summary>
		protected internal void  Reset()
		{
			index = 0;
			size = 0;
			uid = sbx200jo.i();
		}
		
		public override void  j(sbx200hl source)
		{
			// A null source resets this item's own fields and returns without calling base.j.
			if (source == null)
			{
				Reset();
				return ;
			}
			// For a source that is not a MessageInfo, sbx200jo.c() is called before the copy
			// below.
			if (!(source is MessageInfo))
			{
				sbx200jo.c();
			}
			base.j(source);
			index = ((MessageInfo) source).index;
			size = ((MessageInfo) source).size;
			uid = ((MessageInfo) source).uid;
		}
		
		/// <summary>
		/// Returns a new, reset MessageInfo rather than a copy; the fields are carried over only
		/// through j.
		/// </summary>
		public override sbx200hl i()
		{
			sbx200hl result = new MessageInfo();
			return result;
		}
		
		public MessageInfo()
		{
			Reset();
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		public int GetIndex()
		{
			int result = index;
			return result;
		}
		
		public long GetSize()
		{
			long result = size;
			return result;
		}
		
		public string GetUID()
		{
			string result = uid;
			return result;
		}
		/// <summary>
		/// Setters write the fields directly, while getters go through GetIndex, GetSize and
		/// GetUID.
		/// </summary>
		public int Index
		{
			get
			{
				return GetIndex();
			}
			
			set
			{
				index = value;
			}
			
		}
		public long Size
		{
			get
			{
				return GetSize();
			}
			
			set
			{
				size = value;
			}
			
		}
		public string UID
		{
			get
			{
				return GetUID();
			}
			
			set
			{
				uid = value;
			}
			
		}
	}
	
	public class ExItemList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new ExItemList();
			return list;
		}
		
		/// <summary>
		/// Each item this list creates is a new sbx200ex.
		/// </summary>
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200ex();
			return item;
		}

        public ExItemList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
	}
	
	
	
	
	
}
