/*
 * Routes U2F registration and authentication to device objects held in a list. Callers add
 * TElU2FDevice implementations with AddDevice. The client then picks a device and a key, builds
 * the client data JSON through SBU2FCommon, and hands it to the device along with its retry count
 * and interval. The challenge overloads throw on failure, while the request-string overloads loop
 * over every device and key, write a JSON response and report most failures as a status code.
 * Close, and through it EnumerateDevices and Destroy, closes and frees every device and empties
 * the list; only the indexer takes the FAccess read lock.
 */
using System;
using SBLists;
using SBUtils;
using SBBaseClasses;
using SBSharedResource;
using SBU2FCommon;

namespace SBU2FClient
{
	public class TElU2FClient : TSBComponentBase
	{
		/// <summary>
		/// Holds the devices as plain objects; every read casts back with as TElU2FDevice and then
		/// calls into the result, so entries must be non-null devices.
		/// </summary>
		protected internal SBLists.ArrayList FDeviceList;
		protected internal TElSharedResource FAccess;
		/// <summary>
		/// Passed to every device call; RetryInterval is also the divisor when a request supplies
		/// its own timeout value.
		/// </summary>
		protected internal int FRetryIterations;
		protected internal int FRetryInterval;

		// Methods, getters and setters
		protected int GetU2FDeviceCount()
		{
			int Result;
			Result = FDeviceList.Count;
			return Result;
		}

		protected TElU2FDevice GetU2FDevice(int Index)
		{
			TElU2FDevice Result;
			// Done runs in finally, so the read lock is released even when an out-of-range index
			// throws.
			FAccess.WaitToRead();
			try
			{
				Result = FDeviceList[Index] as TElU2FDevice;
				return Result;
			}
			finally
			{
				FAccess.Done();
			}
		}

		// Protected methods
		protected TElU2FDevice FindDeviceByKey(byte[] KeyHandle, string ApplicationID)
		{
			TElU2FDevice Result = null;
			for (int i = 0; i <= FDeviceList.Count - 1; i++)
			{
				if ((FDeviceList[i] as TElU2FDevice).RecognizesKey(KeyHandle, ApplicationID))
				{
					Result = FDeviceList[i] as TElU2FDevice;
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Keys are tried in order, and every device is tried for each key, so the first key any
		/// device knows wins. With keys k0 and k1 where only device D1 knows k1, the result is D1
		/// with FoundKey = k1; FoundKey stays null on a miss.
		/// </summary>
		protected TElU2FDevice FindDeviceByKey(TElU2FUserKeys Keys, string ApplicationID, ref TElU2FUserKey FoundKey)
		{
			TElU2FDevice Result = null;
			FoundKey = null;
			for (int i = 0; i <= Keys.Count - 1; i++)
			{
				Result = FindDeviceByKey(Keys[i].KeyHandle, ApplicationID);
				if (Result != null)
				{
					FoundKey = Keys[i];
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Checks the license, rejects a null device, and returns the device's registration bytes
		/// using this client's retry settings.
		/// </summary>
		protected Byte[] RegisterUser(TElU2FDevice Device, string JSONClientData, string ApplicationID)
		{
			Byte[] Result;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet())
			{
				if (!SBUtils.__Global.SwSPackageIncluded(1))
				{
					throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				}
			}
			if (Device == null)
			{
				throw new EElU2FProtocolError(141831, "U2F device not specified");
			}
			Result = Device.RegisterUser(JSONClientData, ApplicationID, FRetryIterations, FRetryInterval);
			return Result;
		}

		protected void RegisterUser(TElU2FDevice Device, string Challenge, string ApplicationID, ref string JSONClientData, ref Byte[] RegistrationData)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet())
			{
				if (!SBUtils.__Global.SwSPackageIncluded(1))
				{
					throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				}
			}
			// The same client data string is returned to the caller and sent to the device, so the
			// two always match.
			JSONClientData = SBU2FCommon.__Global.U2FJSONFormatClientData("navigator.id.finishEnrollment", Challenge, ApplicationID, "unused");
			RegistrationData = RegisterUser(Device, JSONClientData, ApplicationID);
		}

		public void RegisterUser(TElU2FDevice Device, string JSONRegistrationChallenge, ref string JSONClientData, ref Byte[] RegistrationData)
		{
			string Challenge = null;
			string ApplicationID = null;
			string ProtocolVersion = null;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet())
			{
				if (!SBUtils.__Global.SwSPackageIncluded(1))
				{
					throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				}
			}
			// Device choice works as follows: no devices present throws 141830, a null Device with
			// several present throws 141831, and a null Device with exactly one present picks that
			// one.
			if (FDeviceList.Count == 0)
			{
				throw new EElU2FProtocolError(141830, "No U2F devices detected");
			}
			if ((Device == null) && (FDeviceList.Count > 1))
			{
				throw new EElU2FProtocolError(141831, "U2F device not specified");
			}
			if (Device == null)
			{
				Device = FDeviceList[0] as TElU2FDevice;
			}
			SBU2FCommon.__Global.U2FJSONParseRegistrationChallenge(JSONRegistrationChallenge, ref Challenge, ref ApplicationID, ref ProtocolVersion);
			// Only challenges whose version is exactly "U2F_V2" are accepted.
			if (ProtocolVersion != "U2F_V2")
			{
				throw new EElU2FError(141832, "Unsupported U2F protocol version: {0}", ProtocolVersion);
			}
			RegisterUser(Device, Challenge, ApplicationID, ref JSONClientData, ref RegistrationData);
		}

		/// <summary>
		/// Returns a status code and sets U2FRegisterResponse unless a license error or
		/// DefaultExceptionHandler rethrows. The loader also fills Result, which replaces the
		/// default retry count when it is positive.
		/// </summary>
		public int RegisterUser(string U2FRegisterRequest, ref string U2FRegisterResponse)
		{
			int Result = 0;
			string Challenge = null;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet())
			{
				if (!SBUtils.__Global.SwSPackageIncluded(1))
				{
					throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				}
			}
			int CommStatus = 1;
			U2FRegisterResponse = "";
			int ExpiresIn = 0;
			SBU2FCommon.TElU2FJSRegisterRequests RegisterRequests = new SBU2FCommon.TElU2FJSRegisterRequests();
			TElU2FUserKeys ExcKeys = new TElU2FUserKeys(null);
			SBStringList.TElStringList AppIDs = new SBStringList.TElStringList();
			try
			{
				short RequestID;
				try
				{
					RequestID = SBU2FCommon.__Global.U2FJSONLoadU2FRegisterRequest(U2FRegisterRequest, ref Challenge, RegisterRequests, ExcKeys, AppIDs, ref Result, ref ExpiresIn);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					CommStatus = 2;
					// RequestID is not yet assigned when loading fails, so the literal 2 is passed
					// in its place.
					U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(CommStatus, E.Message, ExpiresIn, 2);
					return CommStatus;
				}
				string Description = "";
				try
				{
					TElU2FDevice Device;
					int Iterations;
					Byte[] RegData;
					// For each device: if it already recognizes one of the excluded keys it is
					// skipped; otherwise each register request is tried until one succeeds.
					for (int i = 0; i <= FDeviceList.Count - 1; i++)
					{
						Device = FDeviceList[i] as TElU2FDevice;
						bool Found = false;
						TElU2FUserKey Key;
						for (int j = 0; j <= ExcKeys.Count - 1; j++)
						{
							Key = ExcKeys[j];
							if (Key.Version == "U2F_V2")
							{
								bool NoTransports = false;
								// Only excluded keys with version "U2F_V2" and a Transports value
								// of 0 are checked against the device; all others are ignored.
								if (Key.Transports == 0)
									NoTransports = true;
								if (NoTransports)
								{
									string AppID;
									AppID = "";
									// The app ID comes from AppIDs at the key's index and falls
									// back to the challenge. If both are empty, the whole call
									// ends with status 2 and no further devices are tried.
									if (AppIDs.Count > j)
										AppID = AppIDs[j];
									if (string.IsNullOrEmpty(AppID))
										AppID = Challenge;
									if (string.IsNullOrEmpty(AppID))
									{
										CommStatus = 2;
										U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(CommStatus, "", ExpiresIn, RequestID);
										return CommStatus;
									}
									Found = Device.RecognizesKey(Key.KeyHandle, AppID);
									if (Found)
										break;
								}
							}
						}
						if (!Found)
						{
							for (int j = 0; j <= RegisterRequests.Count - 1; j++)
							{
								if (RegisterRequests[j].Version == "U2F_V2")
								{
									string AppID = RegisterRequests[j].ApplicationID;
									if (string.IsNullOrEmpty(AppID))
										AppID = Challenge;
									if (string.IsNullOrEmpty(AppID))
									{
										CommStatus = 2;
										U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(CommStatus, "", ExpiresIn, RequestID);
										return CommStatus;
									}
									string ClientData;
									ClientData = SBU2FCommon.__Global.U2FJSONFormatClientData("navigator.id.finishEnrollment", RegisterRequests[j].Challenge, AppID, "unused");
									try
									{
										// A positive Result is scaled into iterations: 30 with
										// RetryInterval 1000 gives 30 iterations, and with 500
										// gives 60. Otherwise the default count is used.
										if (Result > 0)
											Iterations = Result * 1000 / RetryInterval;
										else
											Iterations = RetryIterations;
										RegData = Device.RegisterUser(ClientData, AppID, Iterations, RetryInterval);
										// The first successful registration ends the call with
										// status 0.
										CommStatus = 0;
										U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponse("U2F_V2", ClientData, RegData, ExpiresIn, RequestID);
										return CommStatus;
									}
									catch (Exception E)
									{
										if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
											throw;
										// A protocol error with SupplErrorCode 0x6985 ends the
										// call with status 5. Any other error keeps its message,
										// and the loops move on to the next request or device.
										if ((E is EElU2FProtocolError) && (E as EElU2FProtocolError).SupplErrorCode == 0x6985)
										{
											CommStatus = 5;
											U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(CommStatus, "", ExpiresIn, RequestID);
											return CommStatus;
										}
										Description = E.Message;
									}
								}
							}
						}
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					CommStatus = 1;
					U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(CommStatus, E.Message, ExpiresIn, RequestID);
					return CommStatus;
				}
				// With no success and no recorded error, status 4 is returned; this happens with
				// no devices, with every device holding an excluded key, or with no "U2F_V2"
				// requests. Otherwise status 1 carries the last error message seen.
				if (string.IsNullOrEmpty(Description))
				{
					CommStatus = 4;
					U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(CommStatus, "", ExpiresIn, RequestID);
					return CommStatus;
				}
				CommStatus = 1;
				U2FRegisterResponse = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterResponseError(CommStatus, Description, ExpiresIn, RequestID);
				return CommStatus;
			}
			finally
			{
				// Runs on every return, including the early ones, so the three helper objects are
				// freed on all paths.
				object Obj = RegisterRequests;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = ExcKeys;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = AppIDs;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		/// <summary>
		/// Uses the key-first search, so the returned device matches FoundKey, whose handle is
		/// sent. Throws 141829 when no device recognizes any key in UserKeys.
		/// </summary>
		protected Byte[] AuthenticateUser(string JSONClientData, string ApplicationID, TElU2FUserKeys UserKeys)
		{
			Byte[] Result;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet())
			{
				if (!SBUtils.__Global.SwSPackageIncluded(1))
				{
					throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				}
			}
			TElU2FDevice Device;
			TElU2FUserKey FoundKey = null;
			Device = FindDeviceByKey(UserKeys, ApplicationID, ref FoundKey);
			if (Device == null) {
				throw new EElU2FProtocolError(141829, "No devices, registered on the server, have been found");
			}
			Result = Device.AuthenticateUser(JSONClientData, ApplicationID, FoundKey.KeyHandle, RetryIterations, RetryInterval);
			return Result;
		}

		/// <summary>
		/// Builds getAssertion client data and returns it together with the device's response; the
		/// license is checked in the overload called here.
		/// </summary>
		protected void AuthenticateUser(string Challenge, string ApplicationID, TElU2FUserKeys UserKeys, ref string JSONClientData, ref Byte[] AuthData)
		{
			JSONClientData = SBU2FCommon.__Global.U2FJSONFormatClientData("navigator.id.getAssertion", Challenge, ApplicationID, "unused");
			AuthData = AuthenticateUser(JSONClientData, ApplicationID, UserKeys);
		}

		public void AuthenticateUser(string JSONAuthenticationChallenge, TElU2FUserKeys UserKeys, ref string JSONClientData, ref Byte[] AuthData)
		{
			string Challenge = "";
			string ApplicationID = "";
			string ProtocolVersion = "";
			// Parsing happens before any license check, which runs later in the inner overload;
			// only "U2F_V2" passes.
			SBU2FCommon.__Global.U2FJSONParseAuthenticationChallenge(JSONAuthenticationChallenge, ref Challenge, ref ApplicationID, ref ProtocolVersion);
			if (ProtocolVersion != "U2F_V2")
			{
				throw new EElU2FError(141832, "Unsupported U2F protocol version: {0}", ProtocolVersion);
			}
			AuthenticateUser(Challenge, ApplicationID, UserKeys, ref JSONClientData, ref AuthData);
		}

		/// <summary>
		/// Follows the same structure and status codes as the request-string RegisterUser. Here,
		/// though, devices are searched for an allowed key, and the first device that recognizes
		/// one signs with it.
		/// </summary>
		public int AuthenticateUser(string U2FSignRequest, ref string U2FSignResponse)
		{
			int Result = 0;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet())
			{
				if (!SBUtils.__Global.SwSPackageIncluded(1))
				{
					throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
				}
			}
			int CommStatus = 1;
			U2FSignResponse = "";
			string ChallengeStr = "";
			string CommonAppIDStr = "";
			int ExpiresIn = 0;
			short RequestID = 0;
			TElU2FUserKeys AllowedKeys = new TElU2FUserKeys(null);
			SBStringList.TElStringList AppIDs = new SBStringList.TElStringList();
			SBStringList.TElStringList ClientKeyAppIDsByIndex = new SBStringList.TElStringList();
			try
			{
				try
				{
					RequestID = SBU2FCommon.__Global.U2FJSONLoadU2FSignRequest(U2FSignRequest, ref ChallengeStr, ref CommonAppIDStr, AllowedKeys, ClientKeyAppIDsByIndex, AppIDs, ref Result, ref ExpiresIn);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					CommStatus = 2;
					U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(CommStatus, E.Message, ExpiresIn, 2);
					return CommStatus;
				}
				string Description = "";
				try
				{
					for (int i = 0; i <= FDeviceList.Count - 1; i++)
					{
						TElU2FDevice Device = FDeviceList[i] as TElU2FDevice;
						for (int j = 0; j <= AllowedKeys.Count - 1; j++)
						{
							TElU2FUserKey Key = AllowedKeys[j];
							if (Key.Version == "U2F_V2")
							{
								bool NoTransports = false;
								if (Key.Transports == 0)
									NoTransports = true;
								if (NoTransports)
								{
									string AppID;
									AppID = "";
									// The app ID falls back from AppIDs at the key's index to the
									// common app ID; if both are empty, the call ends with status
									// 2.
									if (AppIDs.Count > j)
										AppID = AppIDs[j];
									if (string.IsNullOrEmpty(AppID))
										AppID = CommonAppIDStr;
									if (string.IsNullOrEmpty(AppID))
									{
										CommStatus = 2;
										U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(CommStatus, "", ExpiresIn, RequestID);
										return CommStatus;
									}
									bool Found = Device.RecognizesKey(Key.KeyHandle, AppID);
									if (Found)
									{
										string RealAppIDStr;
										RealAppIDStr = "";
										// The value taken from ClientKeyAppIDsByIndex, or
										// ChallengeStr as a fallback, is passed as the challenge
										// argument of the client data; if it is empty, the call
										// ends with status 2.
										if (ClientKeyAppIDsByIndex.Count > j)
											RealAppIDStr = ClientKeyAppIDsByIndex[j];
										if (string.IsNullOrEmpty(RealAppIDStr))
											RealAppIDStr = ChallengeStr;
										if (string.IsNullOrEmpty(RealAppIDStr))
										{
											CommStatus = 2;
											U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(CommStatus, "", ExpiresIn, RequestID);
											return CommStatus;
										}
										string ClientData;
										ClientData = SBU2FCommon.__Global.U2FJSONFormatClientData("navigator.id.getAssertion", RealAppIDStr, AppID, "unused");
										try
										{
											int TimeoutCounter;
											if (Result > 0)
												TimeoutCounter = Result * 1000 / RetryInterval;
											else
												TimeoutCounter = RetryIterations;
											Byte[] SignData = Device.AuthenticateUser(ClientData, AppID, Key.KeyHandle, TimeoutCounter, RetryInterval);
											CommStatus = 0;
											// The response carries the handle of the key that
											// signed.
											U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponse(Key.KeyHandle, SignData, ClientData, ExpiresIn, RequestID);
											return CommStatus;
										}
										catch (Exception E)
										{
											if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
												throw;
											if ((E is EElU2FProtocolError) && (E as EElU2FProtocolError).SupplErrorCode == 0x6985)
											{
												CommStatus = 5;
												U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(CommStatus, "", ExpiresIn, RequestID);
												return CommStatus;
											}
											Description = E.Message;
										}
									}
								}
							}
						}
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					CommStatus = 1;
					U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(CommStatus, E.Message, ExpiresIn, RequestID);
					return CommStatus;
				}
				// Status 4 means no key was recognized, or no recognized key produced an error
				// message; otherwise status 1 reports the last message recorded.
				if (string.IsNullOrEmpty(Description))
				{
					CommStatus = 4;
					U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(CommStatus, "", ExpiresIn, RequestID);
					return CommStatus;
				}
				CommStatus = 1;
				U2FSignResponse = SBU2FCommon.__Global.U2FJSONSaveU2FSignResponseError(CommStatus, Description, ExpiresIn, RequestID);
				return CommStatus;
			}
			finally
			{
				object Obj = AllowedKeys;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = AppIDs;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Obj = ClientKeyAppIDsByIndex;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		/// <summary>
		/// Closes and frees each device, then empties the list, without taking FAccess.
		/// </summary>
		protected void Close()
		{
			for (int i = 0; i <= FDeviceList.Count - 1; i++)
			{
				TElU2FDevice Device = FDeviceList[i] as TElU2FDevice;
				Device.Close();
				object Obj = Device;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			FDeviceList.Clear();
		}

		// Public methods
		public TElU2FClient(TSBComponentBase AOwner)
			: base()
		{
			FDeviceList = new SBLists.ArrayList();
			FAccess = new TElSharedResource();
			// Both retry properties below are read-only, so these defaults hold unless a subclass
			// writes the protected fields.
			FRetryIterations = 16;
			FRetryInterval = 1000;
		}

		public TElU2FClient() : this(null)
		{
		}

		public override void Destroy()
		{
			// Close must run before FDeviceList is freed, because Close walks that list.
			Close();
			object Obj = FAccess;
			SBUtils.__Global.FreeAndNil(ref Obj);
			// FreeAndNil takes the object by ref, so each field is reassigned from Obj afterwards.
			FAccess = (TElSharedResource)Obj;
			Obj = FDeviceList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDeviceList = (SBLists.ArrayList)Obj;
			base.Destroy();
		}

		public void AddDevice(TElU2FDevice Device)
		{
			// There is no null or duplicate check, and FAccess is not taken here; a device added
			// twice is visited twice by the loops.
			FDeviceList.Add(Device);
		}

		public void EnumerateDevices()
		{
			// Only calls Close, so the device list stays empty until AddDevice is used again.
			Close();
		}

		// Public properties
		public int RetryIterations
		{
			get { return FRetryIterations; }
		}

		public int RetryInterval
		{
			get { return FRetryInterval; }
		}

		public int U2FDeviceCount
		{
			get { return GetU2FDeviceCount(); }
		}

		/// <summary>
		/// Other .NET languages see the indexer under the name U2FDevices, and every access goes
		/// through GetU2FDevice's read lock.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("U2FDevices")]
		public TElU2FDevice this[int Index]
		{
			get { return GetU2FDevice(Index); }
		}
	} // TElU2FClient

	/// <summary>
	/// Base for concrete devices: the client calls only these four members, passes its retry count
	/// and interval through, and reads SupplErrorCode from any EElU2FProtocolError they throw.
	/// </summary>
	public abstract class TElU2FDevice : TSBDisposableBase
	{
		protected TElU2FDevice()
			: base()
		{
		}

		protected internal abstract void Close();

		/// <summary>
		/// Returning true makes the client pick this device for that key handle and application ID.
		/// </summary>
		protected internal abstract bool RecognizesKey(byte[] KeyHandle, string ApplicationID);

		protected internal abstract Byte[] RegisterUser(string JSONClientData, string ApplicationID, int RetryIterations, int RetryInterval);

		protected internal abstract Byte[] AuthenticateUser(string JSONClientData, string ApplicationID, byte[] KeyHandle, int RetryIterations, int RetryInterval);

	} // TElU2FDevice
} // SBU2FClient
