/*
 * Wraps a parsed request tree and expands it into TElDCSingleServerRequest items. The constructor
 * only stores the root, and BeginProcess dispatches on the root's name. A state collection yields
 * one item per contained state, while a single state of Type "standard" yields one item.
 * Parameters, SigningCertInfo and RequestedCertificates are read from the first item, with
 * fallbacks when there are none. The instance owns the root node, the items and the fallback
 * parameters, and Destroy frees them all.
 */
using System;

namespace SBDCServer {
	public class TElDCServerRequest : SBBaseClasses.TSBDisposableBase {
		/// <summary>
		/// Root node of the request; owned by this object and freed in Destroy.
		/// </summary>
		protected SBDCEnc.TElDCNode FReqRoot;

		/// <summary>
		/// Processed items, owned here; Clear frees each one.
		/// </summary>
		protected SBLists.ArrayList FRequests;

		/// <summary>
		/// Empty parameter set returned by Parameters and SigningCertInfo when no items exist, so
		/// those getters do not return null.
		/// </summary>
		protected SBRDN.TElRelativeDistinguishedName FDummyParams;

		/// <summary>
		/// Server passed to each item created.
		/// </summary>
		protected TElDCStandardServer FOwner;

		/// <summary>
		/// Index is checked only by the list itself.
		/// </summary>
		protected TElDCSingleServerRequest GetRequest(int Index) {
			TElDCSingleServerRequest Result = FRequests[Index] as TElDCSingleServerRequest;
			return Result;
		}

		protected int GetRequestCount() {
			int Result = FRequests.Count;
			return Result;
		}

		/// <summary>
		/// Only the first item is consulted; values held by later items of a collection are not
		/// reflected.
		/// </summary>
		protected SBRDN.TElRelativeDistinguishedName GetParameters() {
			SBRDN.TElRelativeDistinguishedName Result;
			if (FRequests.Count > 0)
				Result = (FRequests[0] as TElDCSingleServerRequest).Parameters;
			else
				Result = FDummyParams;
			return Result;
		}

		protected SBRDN.TElRelativeDistinguishedName GetSigningCertInfo() {
			SBRDN.TElRelativeDistinguishedName Result;
			if (FRequests.Count > 0)
				Result = (FRequests[0] as TElDCSingleServerRequest).SigningCertInfo;
			else
				Result = FDummyParams;
			return Result;
		}

		/// <summary>
		/// Falls back to rcoNone when there are no items.
		/// </summary>
		protected SBDC.TSBDCRequestedCertificatesOption GetRequestedCertificates() {
			SBDC.TSBDCRequestedCertificatesOption Result;
			if (FRequests.Count > 0)
				Result = (FRequests[0] as TElDCSingleServerRequest).RequestedCertificates;
			else
				Result = SBDC.TSBDCRequestedCertificatesOption.rcoNone;
			return Result;
		}

		protected void BeginProcessState(SBDCEnc.TElDCNode Root) {

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Root != null)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessState", "Root Name: " + Root.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessState", "Root Value: " + Root.Value);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessState", "Root NodeCount: " + SBStrUtils.__Global.IntToStr(Root.NodeCount));
			}
			// Names are compared case-insensitively by lower-casing both sides.
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Root.Name), "secureblackboxasyncstate") != 0)
				throw new EElDCServerError("Unsupported state type");
			string ReqType = Root.ReadString("Type", "", false);
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(ReqType), SBStrUtils.__Global.LowerCase("standard")) != 0)
				throw new EElDCServerError("Unsupported state type");
			// An item is added only after its BeginProcess succeeds; on failure it is freed and
			// the exception rethrown, so FRequests never holds a half-processed item.
			var ReqItem = new TElDCSingleServerRequest(FOwner);
			try {
				ReqItem.BeginProcess(Root);
				FRequests.Add(ReqItem);
			} catch (Exception) {
				object TempObj = ReqItem; SBUtils.__Global.FreeAndNil(ref TempObj); ReqItem = (TElDCSingleServerRequest) TempObj;
				throw;
			}
		}

		protected void BeginProcessStates(SBDCEnc.TElDCNode Root) {

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Root != null)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessStates", "Root Name: " + Root.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessStates", "Root Value: " + Root.Value);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCServerRequest", "BeginProcessStates", "Root NodeCount: " + SBStrUtils.__Global.IntToStr(Root.NodeCount));
			}
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Root.Name), "secureblackboxasyncstatecollection") != 0)
				throw new EElDCServerError("Unsupported state type");
			var ReqColl = new SBDC.TElDCAsyncStateCollection(true);
			try {
				ReqColl.LoadFromNode(Root);
				// Processing stops at the first failing state, and items added before it stay in
				// FRequests.
				for (int i = 0; i <= ReqColl.Count - 1; i++) {
					var ReqItem = new TElDCSingleServerRequest(FOwner);
					try {
						ReqItem.BeginProcess(ReqColl[i], true);
						FRequests.Add(ReqItem);
					} catch (Exception) {
						object TempObj = ReqItem; SBUtils.__Global.FreeAndNil(ref TempObj); ReqItem = (TElDCSingleServerRequest) TempObj;
						throw;
					}
				}
			} finally {
				// The loaded collection is freed here whether or not every state processed.
				object TempObj = ReqColl; SBUtils.__Global.FreeAndNil(ref TempObj); ReqColl = (SBDC.TElDCAsyncStateCollection) TempObj;
			}
		}

		public TElDCServerRequest(TElDCStandardServer Owner, SBDCEnc.TElDCNode ReqRoot) : base() {
			FRequests = new SBLists.ArrayList();
			// A null root is rejected immediately with "Invalid request".
			if (ReqRoot == null)
				throw new EElDCServerError("Invalid request");
			FReqRoot = ReqRoot;
			FDummyParams = new SBRDN.TElRelativeDistinguishedName();
			FOwner = Owner;
		}

		public override void Destroy() {
			// Items are freed through Clear before the list that holds them is released.
			Clear();
			object TempObj = FRequests; SBUtils.__Global.FreeAndNil(ref TempObj); FRequests = (SBLists.ArrayList) TempObj;
			TempObj = FDummyParams; SBUtils.__Global.FreeAndNil(ref TempObj); FDummyParams = (SBRDN.TElRelativeDistinguishedName) TempObj;
			TempObj = FReqRoot; SBUtils.__Global.FreeAndNil(ref TempObj); FReqRoot = (SBDCEnc.TElDCNode) TempObj;
			base.Destroy();
		}

		/// <summary>
		/// Call before reading items. A single state whose Type is not "standard" produces no items
		/// and no error, while an unrecognized root name throws.
		/// </summary>
		public void BeginProcess() {
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(FReqRoot.Name), "secureblackboxasyncstatecollection") == 0) {
				BeginProcessStates(FReqRoot);
			}
			else if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(FReqRoot.Name), "secureblackboxasyncstate") == 0) {
				string ReqType = FReqRoot.ReadString("Type", "", false);
				if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(ReqType), SBStrUtils.__Global.LowerCase("standard")) == 0) {
					BeginProcessState(FReqRoot);
				}
			}
			else {
				throw new EElDCServerError("Unsupported state type");
			}
		}

		public void Clear() {

			// Frees every item and empties the list, so the object can be reprocessed or destroyed
			// afterwards.
			for (int i = 0; i <= FRequests.Count - 1; i++)
				(FRequests[i] as TElDCSingleServerRequest).Free();
			FRequests.Clear();
		}

		[System.Runtime.CompilerServices.IndexerName("Requests")]
		public TElDCSingleServerRequest this[int Index] {
			get {
				TElDCSingleServerRequest Result = GetRequest(Index);
				return Result;
			}
		}

		public int RequestCount {
			get {
				int Result = GetRequestCount();
				return Result;
			}
		}

		public SBRDN.TElRelativeDistinguishedName Parameters {
			get {
				SBRDN.TElRelativeDistinguishedName Result = GetParameters();
				return Result;
			}
		}

		public SBRDN.TElRelativeDistinguishedName SigningCertInfo {
			get {
				SBRDN.TElRelativeDistinguishedName Result = GetSigningCertInfo();
				return Result;
			}
		}

		public SBDC.TSBDCRequestedCertificatesOption RequestedCertificates {
			get {
				SBDC.TSBDCRequestedCertificatesOption Result = GetRequestedCertificates();
				return Result;
			}
		}
	}
}
