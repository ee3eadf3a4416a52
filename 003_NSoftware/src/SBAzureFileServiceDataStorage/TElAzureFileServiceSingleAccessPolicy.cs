/*
 * Holds one stored access policy of a share, made of an identifier, optional start and expiry
 * times and a permission string, and reads it from a SignedIdentifier XML element. The zero OA
 * date marks an unset time, and an empty string marks an unset ID or permission list. Reset
 * restores all four fields to these values; it runs on construction and before each load.
 * PrepareID fills an empty ID with random hex just before the owning list saves it.
 */
using System;
using SBUtils;
using SBXMLCore;
using SBRandom;
using SBEncoding;

namespace SBAzureFileServiceDataStorage
{
	public  class TElAzureFileServiceSingleAccessPolicy : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FID;
		protected internal DateTime FStartTime;
		protected internal DateTime FExpiryTime;
		protected internal string FPermissions;
		/// <summary>
		/// Rejects other element names, then resets so that fields missing from Elem end up unset
		/// instead of keeping values from an earlier load. If AccessPolicy is absent, only the ID
		/// is read, and Start and Expiry are URL-decoded before ISO 8601 parsing.
		/// </summary>
		protected internal void LoadFromXml(SBXMLCore.TElXMLDOMElement Elem)
		{
			TElAzureFileServiceSingleAccessPolicy tempVar = this;
			if (SBUtils.__Global.CompareStr(Elem.LocalName, "SignedIdentifier") != 0)
				throw new EElAzureFileServiceDataStorageError(129035, "Unexpected message");
			tempVar.Reset();
			SBXMLCore.TElXMLDOMNode Node = Elem.FindNode("Id");
			FID = __Global.GetNodeText(Node);
			Node = Elem.FindNode("AccessPolicy");
			if (Node != null)
			{
				SBXMLCore.TElXMLDOMNode SubNode = Node.FindNode("Start");
				string S = __Global.GetNodeText(SubNode);
				this.FStartTime = SBUtils.__Global.ISO8601TimeToDateTime(SBEncoding.__Global.URLDecode(S, false));
				SubNode = Node.FindNode("Expiry");
				S = __Global.GetNodeText(SubNode);
				this.FExpiryTime = SBUtils.__Global.ISO8601TimeToDateTime(SBEncoding.__Global.URLDecode(S, false));
				SubNode = Node.FindNode("Permission");
				FPermissions = __Global.GetNodeText(SubNode);
			}
		}
		protected override void Dispose(bool Disposing)
		{
			base.Dispose(Disposing);
		}
		public  TElAzureFileServiceSingleAccessPolicy()
		{
			TElAzureFileServiceSingleAccessPolicy tempVar = this;
			tempVar.Reset();
		}
		public  void Reset()
		{
			SBUtils.__Global.SetLength(ref FID, 0);
			FStartTime = SBUtils.__Global.DateTimeFromOADate(0);
			FExpiryTime = SBUtils.__Global.DateTimeFromOADate(0);
			FPermissions = "";
		}
		/// <summary>
		/// A non-empty ID is left untouched, so only entries without an ID get a new one.
		/// </summary>
		public  void PrepareID()
		{
            byte[] R = null;
			string tempVar = FID;
			if ((tempVar != null ? tempVar.Length : 0) == 0)
			{
				// Sixteen random bytes, each appended as two hex digits, give a 32-character ID;
				// for example, a byte of 5 becomes 05.
				SBUtils.__Global.SetLength(ref R, 16);
                byte[] tempVar2 = R;
                int tempInt = 0;
                byte[] R_0 = R;
                int tempInt3;
                if (R != null)
                    tempInt3 = R_0.Length;
                else
                    tempInt3 = 0;
                SBRandom.__Global.SBRndGenerate(tempVar2, tempInt, tempInt3);
				if (R != null)
				    for (int i=0; i<R.Length; i++)
                    {
                        FID += SBUtils.__Global.IntToHex(R[i], 2);
                    }
			}
		}
		public  string ID
		{
			get { return FID; }
			set { FID = value; }
		}
		public  DateTime StartTime
		{
			get { return FStartTime; }
			set { FStartTime = value; }
		}
		public  DateTime ExpiryTime
		{
			get { return FExpiryTime; }
			set { FExpiryTime = value; }
		}
		public  string Permissions
		{
			get { return FPermissions; }
			set { FPermissions = value; }
		}
	}
}
