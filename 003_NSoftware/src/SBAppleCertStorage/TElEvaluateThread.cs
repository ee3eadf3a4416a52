/*
 * Evaluates one certificate on a worker thread through the Apple Security Framework wrappers.
 * Execute creates a basic X.509 policy and a trust object for the certificate, installs an empty
 * anchor array with anchors-only turned off, optionally copies and reapplies trust exceptions on
 * iOS, then evaluates. The first failing step writes its error text into FResStr, and success
 * leaves ResToStr's text there instead. FResStr, FRes and FTrust then go to the ShowResult
 * handler, after which the owner gets OnThreadTerminate. The policy is released at the end of
 * Execute, but the trust object is released only off iOS, so on iOS the handler gets a live trust
 * handle.
 */
using System;
using SBAppleCommon;
using SBStrUtils;
using SBThreading;

namespace SBAppleCertStorage
{
	
	/// <summary>
	/// AResCode is only meaningful when evaluation ran; ATrust may be zero when trust creation
	/// failed.
	/// </summary>
	/// <summary>
	/// Worker that evaluates one certificate against the basic X.509 policy and reports the outcome
	/// to ShowResult and then to its owner.
	/// </summary>
	internal class TElEvaluateThread : SBThreading.TElThread
	{
		private SBAppleCertStorage.TElAppleCertStorage FOwner;
		private System.IntPtr FCert;
		/// <summary>
		/// Trust handle filled by SB_SecTrustCreateWithCertificates; on iOS it is still set after
		/// Execute ends.
		/// </summary>
		private System.IntPtr FTrust;
		private System.IntPtr FPolicy;
		/// <summary>
		/// Filled only by a successful SB_SecTrustEvaluate; on error paths it keeps whatever value
		/// it held before.
		/// </summary>
		private SBAppleCommon.SB_SecTrustResultType FRes;
		/// <summary>
		/// Starts as an empty string and ends holding either an error message or the ResToStr text.
		/// </summary>
		private string FResStr;
		/// <summary>
		/// Chosen at construction; read only on iOS, where it turns on the copy-and-reapply
		/// exceptions step.
		/// </summary>
		private bool FSetTrusted;
		private SBAppleCertStorage.TElEvaluationResultEvent FShowResult;
		/// <summary>
		/// Turns FRes into a readable message; a value outside the seven listed cases leaves
		/// FResStr unchanged.
		/// </summary>
		private void ResToStr()
		{
			switch (FRes)
			{
				case SBAppleCommon.SB_SecTrustResultType.SB_kSecTrustResultInvalid:
				{
					FResStr = "Invalid settings or result";
					break;
				}
				
				case SBAppleCommon.SB_SecTrustResultType.SB_kSecTrustResultProceed:
				{
					FResStr = "Valid (implicitly or excplicitly by user)";
					break;
				}
				
				case SBAppleCommon.SB_SecTrustResultType.SB_kSecTrustResultDeny:
				{
					FResStr = "Not valid (implicitly or excplicitly by user)";
					break;
				}
				
				case SBAppleCommon.SB_SecTrustResultType.SB_kSecTrustResultUnspecified:
				{
					FResStr = "Implicitly valid (user intent wasnot explicitly specified)";
					break;
				}
				
				case SBAppleCommon.SB_SecTrustResultType.SB_kSecTrustResultRecoverableTrustFailure:
				{
					FResStr = "Not valid (trust policy failure; user could set as trusted explicitly)";
					break;
				}
				
				case SBAppleCommon.SB_SecTrustResultType.SB_kSecTrustResultFatalTrustFailure:
				{
					FResStr = "Not valid (trust failure; user could not set as trusted explicitly)";
					break;
				}
				
				case SBAppleCommon.SB_SecTrustResultType.SB_kSecTrustResultOtherError:
				{
					FResStr = "Not trust evaluation error";
					break;
				}
				
			}
		}
		
		protected override void Execute()
		{
			int StatusCode = 0;
			System.IntPtr cfa = new System.IntPtr();
			System.IntPtr exc = new System.IntPtr();
			bool b = false;
			bool isiOS = SBAppleCommon.__Global.IsAppleKeychainIOS();
			FPolicy = SBAppleCommon.__Global.SB_SecPolicyCreateBasicX509();
			StatusCode = SBAppleCommon.__Global.SB_SecTrustCreateWithCertificates(FCert, FPolicy, ref FTrust);
			// A zero status with a zero trust handle still counts as failure and gets its own
			// message, because nothing can be evaluated without a trust object.
			if ((StatusCode != 0) || (FTrust == System.IntPtr.Zero))
			{
				if (StatusCode != 0)
				{
					FResStr = ("Failed to validate certificate due to Apple Security Framework error: " + SBStrUtils.__Global.IntToStr((int) StatusCode) + " " + SBAppleCommon.__Global.GetOSStatusString(StatusCode));
				}
				else
				{
					FResStr = "Failed to validate certificate due to Apple Security Framework error: No result objects from Apple Security Framework API";
				}
			}
			else
			{
				cfa = SBAppleCommon.__Global.SB_kCFTypeArrayCallBacks();
				// A zero-length array built with the CF type callbacks, used as the anchor list in
				// the next call.
				System.IntPtr tempArray = SBAppleCommon.__Global.SB_CFArrayCreate(SBAppleCommon.__Global.SB_kCFAllocatorDefault(), System.IntPtr.Zero, 0, cfa);
				StatusCode = SBAppleCommon.__Global.SB_SecTrustSetAnchorCertificates(FTrust, tempArray);
				if (StatusCode != 0)
				{
					FResStr = ("Failed to validate certificate due to Apple Security Framework error: " + SBStrUtils.__Global.IntToStr((int) StatusCode) + " " + SBAppleCommon.__Global.GetOSStatusString(StatusCode));
				}
				else
				{
					// Runs only after the anchors were installed, so that with an empty list and
					// anchors-only off, evaluation does not depend on custom anchors alone.
					StatusCode = SBAppleCommon.__Global.SB_SecTrustSetAnchorCertificatesOnly(FTrust, false);
					if (StatusCode != 0)
					{
						FResStr = ("Failed to validate certificate due to Apple Security Framework error: " + SBStrUtils.__Global.IntToStr((int) StatusCode) + " " + SBAppleCommon.__Global.GetOSStatusString(StatusCode));
					}
					else if (isiOS)
					{
						// On iOS with FSetTrusted false the trust is evaluated without copying
						// or setting exceptions.
						if (FSetTrusted)
						{
							// Reset before the copy so that a zero return can be told apart from a
							// leftover value.
							exc = System.IntPtr.Zero;
							exc = SBAppleCommon.__Global.SB_SecTrustCopyExceptions(FTrust);
							if (exc == System.IntPtr.Zero)
							{
								FResStr = "Failed to validate certificate due to Apple Security Framework error: failed to get trust exceptions";
							}
							else
							{
								// The exceptions just copied from this trust are set back on the
								// same trust before it is evaluated.
								b = SBAppleCommon.__Global.SB_SecTrustSetExceptions(FTrust, exc);
								if (!b)
								{
									FResStr = "Failed to validate certificate due to Apple Security Framework error: failed to set trust exceptions";
								}
								else
								{
									StatusCode = SBAppleCommon.__Global.SB_SecTrustEvaluate(FTrust, ref FRes);
									if (StatusCode != 0)
									{
										FResStr = ("Failed to validate certificate due to Apple Security Framework error: " + SBStrUtils.__Global.IntToStr((int) StatusCode) + " " + SBAppleCommon.__Global.GetOSStatusString(StatusCode));
									}
									else
									{
										ResToStr();
									}
								}
							}
						}
						else
						{
							StatusCode = SBAppleCommon.__Global.SB_SecTrustEvaluate(FTrust, ref FRes);
							if (StatusCode != 0)
							{
								FResStr = ("Failed to validate certificate due to Apple Security Framework error: " + SBStrUtils.__Global.IntToStr((int) StatusCode) + " " + SBAppleCommon.__Global.GetOSStatusString(StatusCode));
							}
							else
							{
								ResToStr();
							}
						}
					}
					else
					{
						StatusCode = SBAppleCommon.__Global.SB_SecTrustEvaluate(FTrust, ref FRes);
						if (StatusCode != 0)
						{
							FResStr = ("Failed to validate certificate due to Apple Security Framework error: " + SBStrUtils.__Global.IntToStr((int) StatusCode) + " " + SBAppleCommon.__Global.GetOSStatusString(StatusCode));
						}
						else
						{
							ResToStr();
						}
					}
				}
			}
			// Runs on every path, success or failure, so the handler always gets FResStr; it is
			// called on this worker thread.
			if (FShowResult != null)
				DoShowResult();
			SBAppleCommon.__Global.FreeCF(FPolicy);
			FPolicy = System.IntPtr.Zero;
			// On iOS FTrust stays alive so the handler's trust handle remains usable, and the
			// caller must release it.
			if (!isiOS)
			{
				SBAppleCommon.__Global.FreeCF(FTrust);
				FTrust = System.IntPtr.Zero;
			}
			// The owner is notified last, after the handler has run and the handles have been
			// released.
			FOwner.OnThreadTerminate(this);
		}
		
		protected void DoShowResult()
		{
			if (FShowResult != null)
				FShowResult(this, FResStr, FRes, FTrust);
		}
		
		/// <summary>
		/// The certificate handle is only stored; this class neither retains nor releases it.
		/// </summary>
		public TElEvaluateThread(SBAppleCertStorage.TElAppleCertStorage owner, System.IntPtr cert, bool setTrusted) : base(true)
		{
			FOwner = owner;
			FCert = cert;
			FSetTrusted = setTrusted;
			FTrust = System.IntPtr.Zero;
			FPolicy = System.IntPtr.Zero;
			FResStr = "";
		}
		
		/// <summary>
		/// Repeats the cleanup and owner notification at the end of Execute, but picks the platform
		/// with __Global.IsIOS instead of IsAppleKeychainIOS.
		/// </summary>
		public void Destroy()
		{
			SBAppleCommon.__Global.FreeCF(FPolicy);
			FPolicy = System.IntPtr.Zero;
			if (!__Global.IsIOS)
			{
				SBAppleCommon.__Global.FreeCF(FTrust);
				FTrust = System.IntPtr.Zero;
			}
			FOwner.OnThreadTerminate(this);
		}
		
		/// <summary>
		/// Must be assigned before evaluation reaches the result step, since Execute reads it only
		/// once, after evaluation.
		/// </summary>
		public SBAppleCertStorage.TElEvaluationResultEvent ShowResult
		{
			get
			{
				return FShowResult;
			}
			set
			{
				FShowResult = value;
			}
		}
		
		
		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return SBAppleCertStorage.TElEvaluateThread.MetaClass.Instance;
		}
		
		
		public new class MetaClass : SBThreading.TElThread.MetaClass
		{
			public new static readonly SBAppleCertStorage.TElEvaluateThread.MetaClass Instance;
			
			protected MetaClass()
			{
			}
			static MetaClass()
			{
				Instance = new SBAppleCertStorage.TElEvaluateThread.MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(SBAppleCertStorage.TElEvaluateThread);
			}
			
			public object @new(SBAppleCertStorage.TElAppleCertStorage owner, System.IntPtr cert, bool setTrusted)
			{
				return new SBAppleCertStorage.TElEvaluateThread(owner, cert, setTrusted);
			}
		}
	}
}
