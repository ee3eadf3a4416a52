#region Using

using System;

#endregion

// Moved from SBOpenPGPImpl.Repeat.cs (class text unchanged): the glue-side PDF permissions list ("PDFPermissionsList" of sbx200ea),
// declared under the public wrapper's name. It stands in its own namespace so that it builds beside the wrapper; the glue names it
// sbx200ih (see GlobalUsings.DocumentComponents.cs).
namespace nsoftware.SecureBlackbox.GlueObjects
{
	[sbx200jf("PDFPermissionsList", "PDFPermissions")]
	public class PDFPermissionsList : sbx200jp, System.Collections.IList
	{
		public override sbx200jp a()
		{
			sbx200jp list = new PDFPermissionsList();
			return list;
		}
		
		public override sbx200hl b()
		{
			sbx200hl item = new sbx200ea();
			return item;
		}

        public PDFPermissionsList()
		{
		}
		
		public override void  cj()
		{
			base.cj();
		}
		
		/// <summary>
		/// Only another PDFPermissionsList may be copied in; another list type goes to sbx200jo.c()
		/// before the base copy.
		/// </summary>
		public override void  c(sbx200jp source)
		{
			if (!(source is PDFPermissionsList))
			{
				sbx200jo.c();
			}
			base.c(source);
		}
	}
}
