/*
 * Declares the base handler for server-side operations, a static helper class that holds error
 * messages and a certificate key-usage filter, and a holder for server security settings. The base
 * handler refuses all work: Process throws and IsOperationSupported returns false, so a usable
 * handler must override both. Each handler owns a list of accepted operation IDs, which it creates
 * in its constructor and frees in Destroy, and which subclasses read when deciding which requests
 * to serve. CheckKeyUsage tests a certificate against a comma-separated list of usage tokens, each
 * optionally prefixed with + or -, and throws SWrongKeyUsageFormat when the text is malformed.
 */
using System;

namespace SBDCServer
{
	using SBDC;
	using SBRDN;
	using SBCustomCertStorage;
	using SBX509;
	using SBBaseClasses;
	using SBStringList;

	/// <summary>
	/// Implements a generic server-side operation handler class.
	/// </summary>
	/// <seealso cref="TElDCSignOperationHandler"/>
	public  class TElDCOperationHandler : TSBDisposableBase
	{
		#region ElDCOperationHandler.cs

		/// <summary>
		/// Exists from construction until Destroy; TElDCSignOperationHandler.IsOperationSupported
		/// compares request IDs against it.
		/// </summary>
		protected internal TElStringList FAcceptedOperationIDs;

		/// <summary>
		/// The default throws EElDCServerError for every request, so a handler that doesn't
		/// override this can never produce a response message.
		/// </summary>
		protected internal virtual TElDCBaseMessage Process(TElDCOperationRequestMessage Msg)
		{
			throw new EElDCServerError("Unsupported operation");
		}

		/// <summary>
		/// The base answer is false for every operation and ID, so a handler only claims requests
		/// once a subclass overrides this.
		/// </summary>
		protected internal virtual bool IsOperationSupported(TSBDCOperation Operation, string OperationID)
		{
			bool Result = false;
			return Result;
		}

		public TElDCOperationHandler() : base()
		{
			FAcceptedOperationIDs = new TElStringList();
		}

		/// <summary>
		/// Frees the ID list before base teardown, passing it through an object-typed ref variable
		/// and writing that variable back so the field holds whatever FreeAndNil left in it.
		/// </summary>
		public override void Destroy()
		{
			object Obj = FAcceptedOperationIDs;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAcceptedOperationIDs = (TElStringList)Obj;
			base.Destroy();
		}
		#endregion

		#region Public functions

		/// <summary>
		/// There is no setter, but the getter returns the live list, so callers add and remove
		/// accepted IDs on it directly.
		/// </summary>
		public TElStringList AcceptedOperationIDs
		{
			get { return FAcceptedOperationIDs; }
		}
		#endregion
	}
	public  class __Global
	{
		internal const string SUnsupportedStateType = "Unsupported state type";

		internal const string SUnsupportedRequestType = "Unsupported request type";

		internal const string SUnsupportedHashAlgorithm = "Unsupported hash algorithm";

		internal const string SOriginatorCertificateNotFound = "Originator's certificate not found";

		internal const string SInvalidSignature = "Invalid originator's signature";

		internal const string SOriginatorCertificateValidationFailed = "Originator's certificate is not valid";

		internal const string SUnsupportedSignatureForm = "Unsupported signature form";

		internal const string SRequestUnsigned = "Unsigned request received";

		internal const string SBadSignatureTarget = "Bad signature target";

		internal const string SUnknownKeyID = "Unknown KeyID";

		internal const string SUnknownKeySecret = "Unknown key secret";

		internal const string SSaltTooShort = "Salt is too short";

		/// <summary>
		/// Format string whose {0} placeholder takes the rejected format.
		/// </summary>
		internal const string SUnsupportedSignatureFormat = "Unsupported signature format ({0})";

		internal const string SWrongKeyUsageFormat = "Wrong key usage search criteria format";

		internal const string SNoSigningCertificate = "No signing certificate";

		/// <summary>
		/// Returns true only if the certificate agrees with every token, and false at the first
		/// token it fails. "+name" requires the flag to be set, "-name" requires it to be clear,
		/// and a bare "name" acts like "+name". Names are matched in lowercase against the KeyUsage
		/// and ExtendedKeyUsage flags. For example, "+signature,-keycertsign" passes a certificate
		/// that has DigitalSignature set and KeyCertSign clear. A CA certificate with KeyCertSign
		/// set fails that same filter.
		/// </summary>
		public static bool CheckKeyUsage(TElX509Certificate Cert, string KeyUsage)
		{
			string[] TokenArray = null;
			int I = 0;
			char Command = '\x0';
			string Token = null;
			bool Include = default(bool);
			bool Result = false;
			// A null filter and an empty filter behave the same way: with no criteria, any
			// certificate matches.
			int Length = (KeyUsage != null) ? KeyUsage.Length : 0;
			if (Length == 0)
			{
				Result = true;
				return Result;
			}
			TokenArray = SBStrUtils.__Global.StringSplit(KeyUsage, ',', true);
			int TokenCount = (TokenArray != null) ? ((Array)TokenArray).Length : 0;
			// If splitting yields no tokens, there is still nothing to check, so the result is a
			// match.
			if (TokenCount == 0)
			{
				Result = true;
				return Result;
			}
			if (TokenArray != null)
			{
				for (I = 0; I < TokenArray.Length; I++)
				{
					int TokenLength = (TokenArray[I] != null) ? TokenArray[I].Length : 0;
					// A token needs at least two characters, room for a prefix and a name. A token
					// such as "+" or "x" raises a format error instead of being skipped.
					if (TokenLength < 2)
					{
						throw new EElDCServerError(SWrongKeyUsageFormat);
					}
					Command = TokenArray[I][0];
					Token = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringSubstring(TokenArray[I], 1));
					if (Command == '+')
					{
						Include = true;
					}
					else
					{
						if (Command == '-')
						{
							Include = false;
						}
						else
						{
							// Without a + or - prefix, the first character belongs to the name, so
							// the whole token is lowercased and must be set. For example,
							// "CRLSign" becomes "crlsign".
							Include = true;
							Token = SBStrUtils.__Global.StringToLower(TokenArray[I]);
						}
					}
					// Each branch compares one certificate flag with Include. A mismatch returns
					// Result, which is still false at this point.
					if (SBStrUtils.__Global.StringEquals("signature", Token))
					{
						if (Cert.Extensions.KeyUsage.DigitalSignature != Include)
						{
							return Result;
						}
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals("nonrepudiation", Token))
						{
							if (Cert.Extensions.KeyUsage.NonRepudiation != Include)
							{
								return Result;
							}
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals("keyencipherment", Token))
							{
								if (Cert.Extensions.KeyUsage.KeyEncipherment != Include)
								{
									return Result;
								}
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals("dataencipherment", Token))
								{
									if (Cert.Extensions.KeyUsage.DataEncipherment != Include)
									{
										return Result;
									}
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals("keyagreement", Token))
									{
										if (Cert.Extensions.KeyUsage.KeyAgreement != Include)
										{
											return Result;
										}
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals("keycertsign", Token))
										{
											if (Cert.Extensions.KeyUsage.KeyCertSign != Include)
											{
												return Result;
											}
										}
										else
										{
											if (SBStrUtils.__Global.StringEquals("crlsign", Token))
											{
												if (Cert.Extensions.KeyUsage.CRLSign != Include)
												{
													return Result;
												}
											}
											else
											{
												if (SBStrUtils.__Global.StringEquals("encipheronly", Token))
												{
													if (Cert.Extensions.KeyUsage.EncipherOnly != Include)
													{
														return Result;
													}
												}
												else
												{
													if (SBStrUtils.__Global.StringEquals("decipheronly", Token))
													{
														if (Cert.Extensions.KeyUsage.DecipherOnly != Include)
														{
															return Result;
														}
													}
													else
													{
														// Names from here on test the ExtendedKeyUsage
														// extension rather than the basic KeyUsage flags.
														if (SBStrUtils.__Global.StringEquals("serverauth", Token))
														{
															if (Cert.Extensions.ExtendedKeyUsage.ServerAuthentication != Include)
															{
																return Result;
															}
														}
														else
														{
															if (SBStrUtils.__Global.StringEquals("clientauth", Token))
															{
																if (Cert.Extensions.ExtendedKeyUsage.ClientAuthentication != Include)
																{
																	return Result;
																}
															}
															else
															{
																if (SBStrUtils.__Global.StringEquals("codesigning", Token))
																{
																	if (Cert.Extensions.ExtendedKeyUsage.CodeSigning != Include)
																	{
																		return Result;
																	}
																}
																else
																{
																	if (SBStrUtils.__Global.StringEquals("emailprotection", Token))
																	{
																		if (Cert.Extensions.ExtendedKeyUsage.EmailProtection != Include)
																		{
																			return Result;
																		}
																	}
																	else
																	{
																		if (SBStrUtils.__Global.StringEquals("timestamping", Token))
																		{
																			if (Cert.Extensions.ExtendedKeyUsage.TimeStamping != Include)
																			{
																				return Result;
																			}
																		}
																		else
																		{
																			if (SBStrUtils.__Global.StringEquals("ocspsigning", Token))
																			{
																				if (Cert.Extensions.ExtendedKeyUsage.OCSPSigning != Include)
																				{
																					return Result;
																				}
																			}
																			else
																			{
																				if (SBStrUtils.__Global.StringEquals("smartcardlogon", Token))
																				{
																					if (Cert.Extensions.ExtendedKeyUsage.SmartCardLogon != Include)
																					{
																						return Result;
																					}
																				}
																				else
																				{
																					if (SBStrUtils.__Global.StringEquals("keypurposeclientauth", Token))
																					{
																						if (Cert.Extensions.ExtendedKeyUsage.KeyPurposeClientAuth != Include)
																						{
																							return Result;
																						}
																					}
																					else
																					{
																						if (SBStrUtils.__Global.StringEquals("keypurposekdc", Token))
																						{
																							if (Cert.Extensions.ExtendedKeyUsage.KeyPurposeKDC != Include)
																							{
																								return Result;
																							}
																						}
																						else
																						{
																							// An unrecognised name is a format error, not a
																							// non-match, so a misspelt token aborts the caller's
																							// certificate search.
																							throw new EElDCServerError(SWrongKeyUsageFormat);
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Reached only when every token agreed with the certificate.
			Result = true;
			return Result;
		}
	}
	/// <summary>
	/// Carries a single RequireSignature flag. The class has no other state and no behaviour of its
	/// own.
	/// </summary>
	public class TElDCServerSecurityParameters : TSBDisposableBase
	{
		public TElDCServerSecurityParameters() : base()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}
		#region Public functions

		public bool RequireSignature
		{
			get { return FRequireSignature; }
			set { FRequireSignature = value; }
		}
		#endregion

		#region Protected fields

		/// <summary>
		/// Backing field for RequireSignature; it defaults to false until set.
		/// </summary>
		protected bool FRequireSignature;
		#endregion
	}
}
