/*
 * Handles four KMIP request types for the built-in server. Query replies with fixed capability
 * arrays chosen by the requested function codes. DiscoverVersions replies with the protocol
 * versions it accepts, and Cancel and Poll always reply with a failure. Each handler first writes
 * debug traces when a global dumper exists and its level is not dlInformation. It then sets
 * Success and passes its values to a base-server reply method (Query, DiscoverVersions or
 * FailureResponse), along with the request's UniqueID or Operation. List objects held by a handler
 * go through FreeAndNil in a finally block, so that step runs even when the reply call throws.
 */
using System;
using SBKMIPCommon;
using SBKMIPAttributes;
using SBKMIPServer;
using SBKMIPOperations;

namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{

		/// <summary>
		/// Starts with every reply field empty, then walks the requested function codes in order.
		/// Codes 1, 2 and 7 fill fixed arrays, and every other code leaves its field empty. A
		/// repeated code just rebuilds the same array. One Query call then sends all fields
		/// together, and Success is set to true whichever codes were asked for.
		/// </summary>
		protected internal override void DoQuery(TElKMIPQueryRequest RequestOperation, ref bool Success)
		{
			TElKMIPBuiltInServer __self = this;
			int I;
			int[] ProfilesSupported = null;
			int[] ValidationAuthProvided = null;
			string ServerName = String.Empty;
			string ServerSerialNumber = String.Empty;
			string[] VendorIdentification = null;
			TElKMIPExtensionInformationList ExtensionInformation = null;
			int[] AttestationTypesSupported = null;
			TElKMIPRNGParametersList RNGParameters = null;
			TElKMIPProfileInformationList ProfilesInformation = null;
			TElKMIPValidationInformationList ValidationInformation = null;
			TElKMIPCapabilityInformationList CapabilityInformation = null;
			int[] ClientRegistrationMethodsSupported = null;
			// The joined list of codes is only built when it will actually be written.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlInformation)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoQuery", "Execution of the request to interrogate the server to determine its " + "capabilities and/or protocol mechanisms");
				if (RequestOperation.QueryFunctionCount > 0)
				{
					string dumpStr = "Query Functions: ";
					// The loop stops one short of the last code, so every code except the last
					// gets a trailing ", ". For codes 1, 2, 7 this yields "Query Functions: 1, 2,
					// 7". The count > 0 guard keeps the index count - 1 valid.
					for (I = 0; I <= RequestOperation.QueryFunctionCount - 2; I++)
						dumpStr = dumpStr + SBStrUtils.__Global.IntToStr((long)(RequestOperation[I])) + ", ";
					dumpStr = dumpStr + SBStrUtils.__Global.IntToStr((long)(RequestOperation[RequestOperation.QueryFunctionCount - 1]));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoQuery", dumpStr);
				}
				else
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoQuery", "Query Functions: empty");
			}
			Success = true;
			// SetLength to 0 gives empty arrays rather than null, so unrequested array fields
			// reach Query as empty arrays. The strings are empty, and the list fields stay null.
			SBUtils.__Global.SetLength(ref ProfilesSupported, 0);
			SBUtils.__Global.SetLength(ref ValidationAuthProvided, 0);
			ServerName = "";
			ServerSerialNumber = "";
			SBUtils.__Global.SetLength(ref VendorIdentification, 0);
			SBUtils.__Global.SetLength(ref AttestationTypesSupported, 0);
			SBUtils.__Global.SetLength(ref ClientRegistrationMethodsSupported, 0);
			ExtensionInformation = null;
			RNGParameters = null;
			ProfilesInformation = null;
			ValidationInformation = null;
			CapabilityInformation = null;
			try
			{
				for (I = 0; I <= RequestOperation.QueryFunctionCount - 1; I++)
					switch (RequestOperation[I])
					{
						case 1: // if yes - add such operations
							// Fills 34 entries, stored in exactly this order (29 sits at index 4
							// and 30 at index 23), and passed to Query as-is. Adding or removing a
							// value means changing this length too, or an index will fall outside
							// the array.
							SBUtils.__Global.SetLength(ref ProfilesSupported, 34);
							ProfilesSupported[0] = 1;
							ProfilesSupported[1] = 2;
							ProfilesSupported[2] = 3;
							ProfilesSupported[3] = 4;
							ProfilesSupported[4] = 29;
							ProfilesSupported[5] = 5;
							ProfilesSupported[6] = 6;
							ProfilesSupported[7] = 7;
							ProfilesSupported[8] = 8;
							ProfilesSupported[9] = 9;
							ProfilesSupported[10] = 10;
							ProfilesSupported[11] = 11;
							ProfilesSupported[12] = 12;
							ProfilesSupported[13] = 13;
							ProfilesSupported[14] = 14;
							ProfilesSupported[15] = 15;
							ProfilesSupported[16] = 16;
							ProfilesSupported[17] = 18;
							ProfilesSupported[18] = 19;
							ProfilesSupported[19] = 20;
							ProfilesSupported[20] = 21;
							ProfilesSupported[21] = 22;
							ProfilesSupported[22] = 24;
							ProfilesSupported[23] = 30;
							ProfilesSupported[24] = 23;
							ProfilesSupported[25] = 31;
							ProfilesSupported[26] = 32;
							ProfilesSupported[27] = 33;
							ProfilesSupported[28] = 34;
							ProfilesSupported[29] = 35;
							ProfilesSupported[30] = 36;
							ProfilesSupported[31] = 37;
							ProfilesSupported[32] = 38;
							ProfilesSupported[33] = 39;
							break;
						case 2: // if yes - add such object types
							// Fills four entries, 1 through 4.
							SBUtils.__Global.SetLength(ref ValidationAuthProvided, 4);
							ValidationAuthProvided[0] = 1;
							ValidationAuthProvided[1] = 2;
							ValidationAuthProvided[2] = 3;
							ValidationAuthProvided[3] = 4;
							break;
						// Codes 3 to 6 and 8 to 12 leave their fields at the empty defaults set
						// above. A code outside 1 to 12 matches no case and is also ignored.
						case 3:
							break;
						case 4:
							break;
						case 5:
							break;
						case 6:
							break;
						case 7: // if yes - add attestation types supported
							// Fills three entries, 1 through 3.
							SBUtils.__Global.SetLength(ref AttestationTypesSupported, 3);
							AttestationTypesSupported[0] = 1;
							AttestationTypesSupported[1] = 2;
							AttestationTypesSupported[2] = 3;
							break;
						case 8:
							break;
						case 9:
							break;
						case 10:
							break;
						case 11:
							break;
						case 12:
							break;
					}
				// Sends every field in a single call, tagged with the request's UniqueID so the
				// reply can be matched to its request.
				__self.Query(0, ProfilesSupported, ValidationAuthProvided, ServerName, ServerSerialNumber, VendorIdentification, ExtensionInformation, AttestationTypesSupported, RNGParameters, ProfilesInformation, ValidationInformation, CapabilityInformation, ClientRegistrationMethodsSupported, RequestOperation.UniqueID);
			}
			finally
			{
				// FreeAndNil takes a ref object, so each typed list is copied into an object
				// variable, passed in, and cast back into the typed local.
				object t0 = ExtensionInformation;
				SBUtils.__Global.FreeAndNil(ref t0);
				ExtensionInformation = (TElKMIPExtensionInformationList)t0;
				object t1 = RNGParameters;
				SBUtils.__Global.FreeAndNil(ref t1);
				RNGParameters = (TElKMIPRNGParametersList)t1;
				object t2 = ProfilesInformation;
				SBUtils.__Global.FreeAndNil(ref t2);
				ProfilesInformation = (TElKMIPProfileInformationList)t2;
				object t3 = ValidationInformation;
				SBUtils.__Global.FreeAndNil(ref t3);
				ValidationInformation = (TElKMIPValidationInformationList)t3;
				object t4 = CapabilityInformation;
				SBUtils.__Global.FreeAndNil(ref t4);
				CapabilityInformation = (TElKMIPCapabilityInformationList)t4;
			}
		}

		/// <summary>
		/// Builds a version list from the client's proposals, keeping only entries equal to 1.3,
		/// and sends it through DiscoverVersions.
		/// </summary>
		protected internal override void DoDiscoverVersions(TElKMIPDiscoverVersionsRequest RequestOperation, ref bool Success)
		{
			TElKMIPBuiltInServer __self = this;
			int I;
			int J;
			TElKMIPProtocolVersionList ProtocolVersions;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlInformation)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDiscoverVersions", "Execution of the request to determine a list of protocol versions that is " + "supported by the server");
				if (RequestOperation.ProtocolVersions.Count > 0)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDiscoverVersions", "Protocol Versions:");
					for (I = 0; I <= RequestOperation.ProtocolVersions.Count - 1; I++)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDiscoverVersions", SBStrUtils.__Global.IntToStr((long)(RequestOperation.ProtocolVersions[I].Major)) + "." + SBStrUtils.__Global.IntToStr((long)(RequestOperation.ProtocolVersions[I].Minor)));
				}
				else
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDiscoverVersions", "Protocol Versions: empty");
			}
			// Success stays false unless DiscoverVersions returns normally, so an exception in
			// building or sending the reply leaves it false.
			Success = false;
			// for simplicity - we support only KMIP 1.3 and could not handle KMIP 1.2
			ProtocolVersions = new TElKMIPProtocolVersionList();
			try
			{
				if (RequestOperation.ProtocolVersions.Count > 0)
				{
					// If the client proposes 1.4, 1.3 and 1.2, the reply holds only 1.3. If it
					// proposes only 1.2, the reply list is empty. If 1.3 appears twice, it is
					// added twice.
					for (I = 0; I <= RequestOperation.ProtocolVersions.Count - 1; I++)
						if (RequestOperation.ProtocolVersions[I].Major == 1 && RequestOperation.ProtocolVersions[I].Minor == 3)
						{
							// Add returns the index of the new entry, and the entry is then filled
							// through that index.
							J = ProtocolVersions.Add();
							ProtocolVersions[J].Major = 1;
							ProtocolVersions[J].Minor = 3;
						}
				}
				else
				{
					// An empty proposal list gets a reply of 1.3 alone.
					J = ProtocolVersions.Add();
					ProtocolVersions[J].Major = 1;
					ProtocolVersions[J].Minor = 3;
				}
				__self.DiscoverVersions(0, ProtocolVersions, RequestOperation.UniqueID);
				Success = true;
			}
			finally
			{
				// The same object-variable round trip as in DoQuery, so the list goes through
				// FreeAndNil whether or not the reply succeeded.
				object t0 = ProtocolVersions;
				SBUtils.__Global.FreeAndNil(ref t0);
				ProtocolVersions = (TElKMIPProtocolVersionList)t0;
			}
		}

		/// <summary>
		/// Logs the correlation value of the operation to cancel, then always answers with a
		/// failure, whatever that value is.
		/// </summary>
		protected internal override void DoCancel(TElKMIPCancelRequest RequestOperation, ref bool Success)
		{
			TElKMIPBuiltInServer __self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlInformation)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCancel", "Execution of the request to cancel an outstanding asynchronous operation");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCancel", "Asynchronous Correlation Value:");
				// A null correlation value is dumped with length 0 rather than read for its
				// length.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoCancel", RequestOperation.AsyncCorrelationValue, 0, RequestOperation.AsyncCorrelationValue != null ? RequestOperation.AsyncCorrelationValue.Length : 0);
			}
			// FailureResponse is given the request's Operation, status 5 and a fixed message. No
			// cancel result is ever produced.
			Success = false; //return failure since we only simulate a very limited capability set
			// (we do not support asynchronous operations)
			__self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported");
		}

		/// <summary>
		/// Mirrors DoCancel. It logs the correlation value of the operation being polled and always
		/// answers with the same failure.
		/// </summary>
		protected internal override void DoPoll(TElKMIPPollRequest RequestOperation, ref bool Success)
		{
			TElKMIPBuiltInServer __self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlInformation)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoPoll", "Execution of the request to poll the server in order to obtain " + "the status of an outstanding asynchronous operation");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoPoll", "Asynchronous Correlation Value:");
				// As in DoCancel, a null correlation value is dumped with length 0.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoPoll", RequestOperation.AsyncCorrelationValue, 0, RequestOperation.AsyncCorrelationValue != null ? RequestOperation.AsyncCorrelationValue.Length : 0);
			}
			// The failure reply carries the request's Operation, status 5 and the same fixed
			// message as DoCancel.
			Success = false; //return failure since we only simulate a very limited capability set
			// (we do not support asynchronous operations)
			__self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported");
		}
	}
}
