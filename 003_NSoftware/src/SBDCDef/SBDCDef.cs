/*
 * Holds two sets of signing options, one for PKCS#7 signatures and one for X.509 PSS signatures,
 * and converts each set to and from a TElRelativeDistinguishedName. SaveToRDN writes each option
 * as an OID/value pair through small AddParam helpers. LoadFromRDN walks the RDN and matches every
 * entry against the same OIDs. A set can therefore be written by one instance and read back into
 * another. Booleans, integers, hash algorithms, times and attribute sets each use a byte encoding
 * that has a matching decoder on the load side.
 */
using System;
using SBBaseClasses;
using SBDC;
using SBPKCS7Utils;
using SBRDN;
using SBUtils;
using SBDCPKIConstants;
using SBConstants;
using SBStrUtils;

namespace SBDCDef
{
    public class TElDCPKCS7SignParameters : TSBDisposableBase
    {
        /// <summary>
        /// OID bytes of the content to sign; SaveToRDN writes it only when it has at least one
        /// byte.
        /// </summary>
        protected internal byte[] FContentType;
		protected internal int FSgnDataVersion;
		/// <summary>
		/// Holds EmptyDateTime until a time is set, and an empty time is never written out.
		/// </summary>
		protected internal DateTime FSigningTime;
		protected internal bool FTimestamp;
		protected internal byte[] FTimestampServiceID;
		protected internal int FTimestampHashAlgorithm;
		protected internal bool FIncludeCertsToSgnData;
		protected internal bool FIncludeCRLsToSgnData;
		protected internal bool FIncludeRevInfoToAttributes;
		protected internal bool FIncludeCertChain;
		/// <summary>
		/// The two attribute sets and FCustomOptions are created in the constructor and freed in
		/// Destroy, and their properties are get-only, so callers fill these instances instead of
		/// swapping them.
		/// </summary>
		protected internal TElPKCS7Attributes FCustomSignedAttributes;
		protected internal TElPKCS7Attributes FCustomUnsignedAttributes;
		protected internal bool FInsertMessageDigests;
		protected internal bool FInsertSigningTime;
		protected internal bool FInsertContentType;
		protected internal bool FInsertSigningCertificateAttr;
		protected internal bool FIgnoreTimestampFailure;
		protected internal bool FUseGeneralizedTimeFormat;
		protected internal bool FForceSigningCertificateV2Usage;
		protected internal bool FUseUndefSize;
        protected internal bool FUsePSS;
		/// <summary>
		/// Keys here are bare OIDs; SB_OID_DC_P7_CUSTOMOP_PFX is added in front of them only in the
		/// saved RDN.
		/// </summary>
		protected internal TElRelativeDistinguishedName FCustomOptions;
        /// <summary>
        /// Initializes the class.
        /// </summary>
        public TElDCPKCS7SignParameters()
		{
            // The defaults set below are what LoadFromRDN leaves in place for any option whose OID
            // is absent from the RDN it reads.
            FCustomOptions = new TElRelativeDistinguishedName();
			FCustomSignedAttributes = new TElPKCS7Attributes();
			FCustomUnsignedAttributes = new TElPKCS7Attributes();
			FContentType = SBUtils.__Global.EmptyArray();
			FSgnDataVersion = 0;
			FSigningTime = SBUtils.__Global.EmptyDateTime();
			FTimestamp = false;
			FTimestampServiceID = SBUtils.__Global.EmptyArray();
			// SHA-1 is the default timestamp hash; SaveToRDN turns it into its OID, so the stored
			// value is an OID, not this integer.
			FTimestampHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			FIncludeCertsToSgnData = true;
			FIncludeCRLsToSgnData = false;
			FIncludeRevInfoToAttributes = false;
			FIncludeCertChain = true;
			FInsertMessageDigests = true;
			FInsertSigningTime = true;
			FInsertContentType = true;
			FInsertSigningCertificateAttr = true;
			FUseGeneralizedTimeFormat = true;
			FForceSigningCertificateV2Usage = true;
			FIgnoreTimestampFailure = true;
			FUseUndefSize = true;
            FUsePSS = false;
		}

        /// <summary>
        /// Destroys the class' instance.
        /// </summary>
		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, so each field goes through a local of type object
			// and is then assigned back from that local. The three owned objects are released
			// before base.Destroy runs.
			object localobj0 = FCustomOptions;
			SBUtils.__Global.FreeAndNil(ref localobj0);
			FCustomOptions = (TElRelativeDistinguishedName) localobj0;
			object localobj1 = FCustomSignedAttributes;
			SBUtils.__Global.FreeAndNil(ref localobj1);
			FCustomSignedAttributes = (TElPKCS7Attributes) localobj1;
			object localobj2 = FCustomUnsignedAttributes;
			SBUtils.__Global.FreeAndNil(ref localobj2);
			FCustomUnsignedAttributes = (TElPKCS7Attributes) localobj2;
			base.Destroy();
		}

		/// <summary>
		/// Carries the target RDN into the static helpers, so every write in SaveToRDN goes into
		/// the one RDN passed in.
		/// </summary>
		private struct SaveContext
		{			public TElRelativeDistinguishedName Rdn;
		}

		private static void AddParam(ref SaveContext Context, byte[] ParID, byte[] ParValue)
		{
            // All saved parameters of this class pass through this single Add call.
            Context.Rdn.Add(ParID, ParValue, 0);
		}

		private static void AddBoolParam(ref SaveContext Context, byte[] ParID, bool Value)
		{
            // DCBoolToByteArray is the encoding that DCByteArrayToBool reverses in LoadFromRDN.
            AddParam(ref Context, ParID, SBDC.__Global.DCBoolToByteArray(Value));
		}

		private static void AddIntParam(ref SaveContext Context, byte[] ParID, int Value)
		{
            // The int is widened and written as a little-endian Int64. LoadFromRDN reads it back
            // with GetInt64LEFromByteArray at offset 0 and casts it to int.
            AddParam(ref Context, ParID, SBUtils.__Global.GetByteArrayFromInt64LE(Value));
		}

		/// <summary>
		/// Produces the serialized attribute set as the value of the SIGNED_ATTRIBUTES or
		/// UNSIGNED_ATTRIBUTES entry.
		/// </summary>
		private static byte[] SaveAttributesToBuffer(ref SaveContext Context, TElPKCS7Attributes Attrs)
		{
			int CurPos;
			byte[] buf = null;
			CurPos = 0;
			// SaveToBuffer is called twice, each time with a SetLength to the CurPos it reports,
			// and the bytes left in buf after the second pass are returned.
			Attrs.SaveToBuffer(ref buf, ref CurPos);
			SBUtils.__Global.SetLength(ref buf, CurPos);
			Attrs.SaveToBuffer(ref buf, ref CurPos);
			SBUtils.__Global.SetLength(ref buf, CurPos);
			return buf;
		}


		/// <summary>
		/// Saves the parameters to a relative distinguished name.
		/// </summary>
		/// <param name="Rdn">Relative distinguished name where the parameters are to be placed.</param>
		public void SaveToRDN(TElRelativeDistinguishedName Rdn)
		{
			int i;
			// The write order is fixed, but LoadFromRDN matches by OID, so the order does not
			// matter when the RDN is read back.
			SaveContext localparams = new SaveContext();
			localparams.Rdn = Rdn;
			// These twelve flags are always written, whatever their values, so a reader can
			// restore each of them explicitly.
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNING_TIME, FInsertSigningTime);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_MESSAGE_DIGESTS, FInsertMessageDigests);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_CONTENT_TYPE, FInsertContentType);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNINGCERT_ATTR, FInsertSigningCertificateAttr);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_GENERALIZED_TIME_FORMAT, FUseGeneralizedTimeFormat);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_FORCE_SIGNINGCERT_V2, FForceSigningCertificateV2Usage);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_UNDEF_SIZE, FUseUndefSize);
            AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_PSS, FUsePSS);
            AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CERTIFICATES, FIncludeCertsToSgnData);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CRLS, FIncludeCRLsToSgnData);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_REVINFO_TO_ATTRS, FIncludeRevInfoToAttributes);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CHAIN, FIncludeCertChain);
			// Both attribute sets are always written, even when empty. On load, an empty value
			// leaves the target collection as it was.
			AddParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNED_ATTRIBUTES, SaveAttributesToBuffer(ref localparams, FCustomSignedAttributes));
			AddParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_UNSIGNED_ATTRIBUTES, SaveAttributesToBuffer(ref localparams, FCustomUnsignedAttributes));
			// The signing time is saved as a generalized-time string in UTF-8. This ignores
			// UseGeneralizedTimeFormat, and nothing is saved when InsertSigningTime is false or
			// the time is empty.
			if (FInsertSigningTime && !SBUtils.__Global.IsEmptyDateTime(FSigningTime))
				AddParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNING_TIME, SBStrUtils.__Global.StrToUTF8(SBUtils.__Global.DateTimeToGeneralizedTime(FSigningTime)));
			// An empty or null ContentType writes no entry, so a reader keeps its own content
			// type.
			if ((ContentType == null ? 0 : ContentType.Length) > 0)
				AddParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_CONTENT_TYPE, FContentType);
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP, FTimestamp);
			// The service ID is written even when empty, so loading it replaces the reader's value
			// with the empty array.
			AddParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_SERVICE_ID, FTimestampServiceID);
			AddIntParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_SGNDATA_VERSION, FSgnDataVersion);
			// The numeric algorithm constant is stored as its OID; GetHashAlgorithmByOID reverses
			// it on load.
			AddParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(FTimestampHashAlgorithm));
			// The loop runs from 0 to Count-1. With zero custom options, stop is -1, the guard
			// fails and the do-while body never runs.
			i = 0;
			int stop = FCustomOptions.Count - 1;
			if ( i <=  stop )
            do
			{
				// Each custom option gets SB_OID_DC_P7_CUSTOMOP_PFX in front of its OID. This lets
				// LoadFromRDN tell it apart from the fixed options and strip the prefix again.
				AddParam(ref localparams, SBUtils.__Global.SBConcatArrays(SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX, CustomOptions.get_OIDs(i)), CustomOptions[i]);
				i++;
			} while (  i !=  stop + 1 );
			// Written last, after the custom options, but LoadFromRDN matches by OID, so its
			// position has no effect there.
			AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_P7_IGNORE_TIMESTAMP_FAILURE, FIgnoreTimestampFailure);
		}

		/// <summary>
		/// Loads the parameters from a relative distinguished name.
		/// </summary>
		/// <param name="Rdn">Relative distinguished name to load parameters from.</param>
		public void LoadFromRDN(TElRelativeDistinguishedName Rdn)
		{
			int i;
			string UTCTime;
			byte[] lID = SBUtils.__Global.EmptyArray();
			byte[] lValue = SBUtils.__Global.EmptyArray();
			// L is the length of the custom-option prefix, used below to cut that prefix off each
			// matching OID.
			int L = SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX == null ? 0 : SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX.Length();
			// Each entry is matched by exact OID content. If an OID appears twice, the later entry
			// overwrites the earlier one. An RDN with zero entries skips the loop and leaves every
			// field unchanged.
			i = 0;
			int stop = Rdn.Count - 1;
			if ( i <=  stop )
            do
			{
				if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNING_TIME))
				{
					// The field's current value is passed as the second argument of
					// DCByteArrayToBool in every boolean branch.
					FInsertSigningTime = SBDC.__Global.DCByteArrayToBool(Rdn[i], FInsertSigningTime);
				}
				else
				{
					if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_MESSAGE_DIGESTS))
					{
						FInsertMessageDigests = SBDC.__Global.DCByteArrayToBool(Rdn[i], FInsertMessageDigests);
					}
					else
					{
						if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_CONTENT_TYPE))
						{
							FInsertContentType = SBDC.__Global.DCByteArrayToBool(Rdn[i], FInsertContentType);
						}
						else
						{
							if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNINGCERT_ATTR))
							{
								FInsertSigningCertificateAttr = SBDC.__Global.DCByteArrayToBool(Rdn[i], FInsertSigningCertificateAttr);
							}
							else
							{
								if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_GENERALIZED_TIME_FORMAT))
								{
									FUseGeneralizedTimeFormat = SBDC.__Global.DCByteArrayToBool(Rdn[i], FUseGeneralizedTimeFormat);
								}
								else
								{
									if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_FORCE_SIGNINGCERT_V2))
									{
										FForceSigningCertificateV2Usage = SBDC.__Global.DCByteArrayToBool(Rdn[i], FForceSigningCertificateV2Usage);
									}
									else
									{
										if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_UNDEF_SIZE))
										{
											FUseUndefSize = SBDC.__Global.DCByteArrayToBool(Rdn[i], FUseUndefSize);
										}
										else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_PSS))
										{
											FUsePSS = SBDC.__Global.DCByteArrayToBool(Rdn[i], FUsePSS);
										}
										else
										{
											if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CERTIFICATES))
											{
												FIncludeCertsToSgnData = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIncludeCertsToSgnData);
											}
											else
											{
												if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CRLS))
												{
													FIncludeCRLsToSgnData = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIncludeCRLsToSgnData);
												}
												else
												{
													if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_REVINFO_TO_ATTRS))
													{
														FIncludeRevInfoToAttributes = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIncludeRevInfoToAttributes);
													}
													else
													{
														if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CHAIN))
														{
															FIncludeCertChain = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIncludeCertChain);
														}
														else
														{
															if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNED_ATTRIBUTES))
															{
																// An empty or null value is skipped. A non-empty one
																// is parsed by LoadFromBuffer over its full length,
																// from offset 0.
																if ((Rdn[i] == null ? 0 : Rdn[i].Length) > 0)
																	FCustomSignedAttributes.LoadFromBuffer(Rdn[i], 0, Rdn[i] == null ? 0 : Rdn[i].Length);
															}
															else
															{
																if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_UNSIGNED_ATTRIBUTES))
																{
																	if ((Rdn[i] == null ? 0 : Rdn[i].Length) > 0)
																		FCustomUnsignedAttributes.LoadFromBuffer(Rdn[i], 0, Rdn[i] == null ? 0 : Rdn[i].Length);
																}
																else
																{
																	if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNING_TIME))
																	{
																		// The string in the variable named UTCTime is parsed
																		// with GeneralizedTimeToDateTime, matching the
																		// format SaveToRDN writes.
																		UTCTime = SBStrUtils.__Global.UTF8ToStr(Rdn[i]);
																		// An empty string resets SigningTime to
																		// EmptyDateTime rather than keeping the earlier
																		// value.
																		if ((UTCTime == null ? 0 : (UTCTime).Length) > 0)
																			FSigningTime = SBUtils.__Global.GeneralizedTimeToDateTime(UTCTime);
																		else
																			FSigningTime = SBUtils.__Global.EmptyDateTime();
																	}
																	else
																	{
																		if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_CONTENT_TYPE))
																		{
																			// Goes through CloneArray, unlike the custom-option
																			// branch below, which hands Rdn[i] straight to Add.
																			FContentType = SBUtils.__Global.CloneArray(Rdn[i]);
																		}
																		else
																		{
																			if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP))
																			{
																				FTimestamp = SBDC.__Global.DCByteArrayToBool(Rdn[i], FTimestamp);
																			}
																			else
																			{
																				if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_SERVICE_ID))
																				{
																					FTimestampServiceID = SBUtils.__Global.CloneArray(Rdn[i]);
																				}
																				else
																				{
																					if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_SGNDATA_VERSION))
																					{
																						// Reads a little-endian Int64 from offset 0 and
																						// casts it to int; the cast keeps only the low 32
																						// bits of a larger value.
																						FSgnDataVersion = (int) SBUtils.__Global.GetInt64LEFromByteArray(Rdn[i], 0);
																					}
																					else
																					{
																						if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_HASH_ALGORITHM))
																						{
																							// The stored OID is converted back to the numeric
																							// hash-algorithm constant.
																							FTimestampHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Rdn[i]);
																						}
																						else
																						{
																							if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_IGNORE_TIMESTAMP_FAILURE))
																							{
																								FIgnoreTimestampFailure = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIgnoreTimestampFailure);
																							}
																							else
																							{
																								// The prefix test comes after every exact match, so
																								// a fixed option OID is never taken as a custom one.
																								// Any OID that matches nothing and lacks the prefix
																								// is ignored.
																								if (SBUtils.__Global.ArrayStartsWith(SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX, Rdn.get_OIDs(i)))
																								{
																									// Drops the first L bytes. For example, a stored OID
																									// of L+3 bytes yields a 3-byte key, the same key
																									// SaveToRDN prefixed.
																									lID = SBUtils.__Global.CloneArray(Rdn.get_OIDs(i), L, ((Rdn.get_OIDs(i) == null ? 0 : Rdn.get_OIDs(i).Length)) - L);
																									lValue = Rdn[i];
																									// Entries are added to the existing CustomOptions
																									// and nothing is cleared first, so options held
																									// before the call remain.
																									FCustomOptions.Add(lID, lValue, 0);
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

				}
				i++;
			} while (  i !=  stop + 1 );
		}

		#region Accessors

		/// <summary>
		/// OID of the contents to be signed.
		/// </summary>
		public byte[] ContentType
		{
			// SaveToRDN checks this property's length, so null and empty arrays behave the same
			// there.
			get { return FContentType; }
			set { FContentType = value; }
		}

		/// <summary>
		/// Version of this SignedData structure.
		/// </summary>
		public int SgnDataVersion
		{
			get { return FSgnDataVersion; }
			set { FSgnDataVersion = value; }
		}

		/// <summary>
		/// Signing time to be included into the signing operation.
		/// </summary>
		public DateTime SigningTime
		{
			// Only saved when InsertSigningTime is true and this is not EmptyDateTime.
			get { return FSigningTime; }
			set { FSigningTime = value; }
		}

		/// <summary>
		/// Specifies whether to use Timestamp Protocol when creating the signature.
		/// </summary>
		public bool Timestamp
		{
			get { return FTimestamp; }
			set { FTimestamp = value; }
		}

		/// <summary>
		/// OID of the Timestamp Service to be used.
		/// </summary>
		public byte[] TimestampServiceID
		{
			get { return FTimestampServiceID; }
			set { FTimestampServiceID = value; }
		}

		/// <summary>
		/// Hash algorithm to be used in the Timestamp request.
		/// </summary>
		public int TimestampHashAlgorithm
		{
			get { return FTimestampHashAlgorithm; }
			set { FTimestampHashAlgorithm = value; }
		}

		/// <summary>
		/// Specifies whether to include the signer certificate and chain into SignedData.Certificates.
		/// </summary>
		public bool IncludeCertsToSgnData
		{
			get { return FIncludeCertsToSgnData; }
			set { FIncludeCertsToSgnData = value; }
		}

		/// <summary>
		/// Specifies whether to include the CRLs into SignedData.CRLs.
		/// </summary>
		public bool IncludeCRLsToSgnData
		{
			get { return FIncludeCRLsToSgnData; }
			set { FIncludeCRLsToSgnData = value; }
		}

		/// <summary>
		/// Specifies whether to include the chain validation info into attributes.
		/// </summary>
		public bool IncludeRevInfoToAttributes
		{
			get { return FIncludeRevInfoToAttributes; }
			set { FIncludeRevInfoToAttributes = value; }
		}

		/// <summary>
		/// Specifies whether to include the certificate chain for the signer certificate.
		/// </summary>
		public bool IncludeCertChain
		{
			get { return FIncludeCertChain; }
			set { FIncludeCertChain = value; }
		}

		/// <summary>
		/// Specifies whether to add the "Message digest" attribute.
		/// </summary>
		public bool InsertMessageDigests
		{
			get { return FInsertMessageDigests; }
			set { FInsertMessageDigests = value; }
		}

		/// <summary>
		/// Specifies whether to add the "Signing time" attribute.
		/// </summary>
		public bool InsertSigningTime
		{
			get { return FInsertSigningTime; }
			set { FInsertSigningTime = value; }
		}

		/// <summary>
		/// Specifies whether to add the "Content type" attribute.
		/// </summary>
		public bool InsertContentType
		{
			get { return FInsertContentType; }
			set { FInsertContentType = value; }
		}

		/// <summary>
		/// Specifies whether to add the "Signing certificate" attribute.
		/// </summary>
		public bool InsertSigningCertificateAttr
		{
			get { return FInsertSigningCertificateAttr; }
			set { FInsertSigningCertificateAttr = value; }
		}

		/// <summary>
		/// Specifies whether failing to obtain a timestamp is an error.
		/// </summary>
		public bool IgnoreTimestampFailure
		{
			get { return FIgnoreTimestampFailure; }
			set { FIgnoreTimestampFailure = value; }
		}

		/// <summary>
		/// Specifies whether to use Generalized time format instead of UTCTime for time encoding.
		/// </summary>
		public bool UseGeneralizedTimeFormat
		{
			get { return FUseGeneralizedTimeFormat; }
			set { FUseGeneralizedTimeFormat = value; }
		}

		/// <summary>
		/// Specifies whether to always encode "signing certificate" attribute in the version 2 form.
		/// </summary>
		public bool ForceSigningCertificateV2Usage
		{
			get { return FForceSigningCertificateV2Usage; }
			set { FForceSigningCertificateV2Usage = value; }
		}

		/// <summary>
		/// Specifies whether to use the "unknown length" marker when encoding CMS.
		/// </summary>
		public bool UseUndefSize
		{
			get { return FUseUndefSize; }
			set { FUseUndefSize = value; }
		}

		/// <summary>
		/// Specifies whether to use the PSS padding when constructing the signatures.
		/// </summary>
		public bool UsePSS
		{
			get { return FUsePSS; }
			set { FUsePSS = value; }
		}

		/// <summary>
		/// Additional attributes to be added into this SignerInfo.SignedAttributes upon the next signing.
		/// </summary>
		public TElPKCS7Attributes CustomSignedAttributes
		{
			// Get-only: callers add attributes to this instance, which SaveToRDN serializes and
			// LoadFromRDN fills.
			get { return FCustomSignedAttributes; }
		}

		/// <summary>
		/// Additional attributes to be added into this SignerInfo.UnsignedAttributes upon the next signing.
		/// </summary>
		public TElPKCS7Attributes CustomUnsignedAttributes
		{
			get { return FCustomUnsignedAttributes; }
		}

		/// <summary>
		/// Additional sign parameters not defined in this class
		/// </summary>
		public TElRelativeDistinguishedName CustomOptions
		{
			// Keys are OIDs without the custom-option prefix; values are stored as raw bytes.
			get { return FCustomOptions; }
		}

        #endregion
	}

	/// <summary>
	/// Contains a set of interrelated signature parameters.
	/// </summary>
	public class TElDCX509SignParameters : TSBDisposableBase
	{
		/// <summary>
		/// The four values after this flag are saved only when it is true.
		/// </summary>
		protected internal bool FUsePSS;
		protected internal bool FFixedPSSParams;
		protected internal int FSaltSize;
		protected internal int FTrailerField;
		protected internal int FMGFAlgorithm;

        /// <summary>
        /// Initializes the class.
        /// </summary>
        public TElDCX509SignParameters()
		{
			// These zero and false values are what a reader keeps when the saved RDN holds no
			// X.509 entries.
			FUsePSS = false;
			FFixedPSSParams = false;
			FSaltSize = 0;
			FTrailerField = 0;
			FMGFAlgorithm = 0;
		}

        /// <summary>
        /// Destroys the class' instance.
        /// </summary>
		public override void Destroy()
		{
			// The class owns no objects, so releasing it needs only the base call.
			base.Destroy();
		}

        /// <summary>
        /// Same role as the PKCS#7 context: it carries the target RDN into the static helpers.
        /// </summary>
        private struct SaveContext 
		{
		    public TElRelativeDistinguishedName Rdn;
		}

        private static void AddParam(ref SaveContext Context, byte[] ParID, byte[] ParValue) 
		{
		    Context.Rdn.Add(ParID, ParValue, 0);
		}

        private static void AddBoolParam(ref SaveContext Context, byte[] ParID, bool Value) 
		{
		    AddParam(ref Context, ParID, SBDC.__Global.DCBoolToByteArray(Value));
		}

        /// <summary>
        /// The int is stored as a little-endian Int64, and LoadFromRDN casts it back to int.
        /// </summary>
        private static void AddIntParam(ref SaveContext Context, byte[] ParID, int Value) 
		{
		    AddParam(ref Context, ParID, SBUtils.__Global.GetByteArrayFromInt64LE(Value));
		}

		/// <summary>
		/// Saves the parameters to a relative distinguished name.
		/// </summary>
		/// <param name="Rdn">Relative distinguished name where the parameters are to be placed.</param>
		public void SaveToRDN(TElRelativeDistinguishedName Rdn)
		{
			SaveContext localparams = new SaveContext();
			localparams.Rdn = Rdn;
			// When UsePSS is false, nothing is written at all. For example, a default instance
			// adds zero entries, and a reader then keeps its own PSS settings.
			if (FUsePSS)
			{
				AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_X509_USE_PSS, FUsePSS);
				AddBoolParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_X509_FIXED_PSS_PARAMS, FFixedPSSParams);
				// Salt size, trailer field and MGF algorithm are stored as plain integers, unlike
				// the PKCS#7 hash algorithm, which is stored as an OID.
				AddIntParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_SALT_SIZE, FSaltSize);
				AddIntParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_TRAILER_FIELD, FTrailerField);
				AddIntParam(ref localparams, SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_MGF_ALGORITHM, FMGFAlgorithm);
			}
		}

		/// <summary>
		/// Loads the parameters from a relative distinguished name.
		/// </summary>
		/// <param name="Rdn">Relative distinguished name to load parameters from.</param>
		public void LoadFromRDN(TElRelativeDistinguishedName Rdn)
		{
			int i;
			i = 0;
			// The loop runs over Count-1 with the same guarded do-while as the PKCS#7 loader, so
			// an empty RDN changes nothing.
			int stop = Rdn.Count - 1;
			if ( i <=  stop )
            do
			{
				// Entries are matched by exact OID. Unknown OIDs are ignored, and a repeated OID
				// lets the later entry win.
				if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_USE_PSS))
					FUsePSS = SBDC.__Global.DCByteArrayToBool(Rdn[i], FUsePSS);
				else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_FIXED_PSS_PARAMS))
					FFixedPSSParams = SBDC.__Global.DCByteArrayToBool(Rdn[i], FFixedPSSParams);
				else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_SALT_SIZE))
					FSaltSize = (int) SBUtils.__Global.GetInt64LEFromByteArray(Rdn[i], 0);
				else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_TRAILER_FIELD))
					FTrailerField = (int) SBUtils.__Global.GetInt64LEFromByteArray(Rdn[i], 0);
				else if (SBUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_MGF_ALGORITHM))
					FMGFAlgorithm = (int) SBUtils.__Global.GetInt64LEFromByteArray(Rdn[i], 0);
				i++;
			} while (  i !=  stop + 1 );
		}

        #region Accessors

		/// <summary>
		/// Specifies whether to use the PSS padding.
		/// </summary>
		public bool UsePSS
		{
			// Turning this off also stops SaveToRDN from writing the four PSS values below.
			get { return FUsePSS; }
			set { FUsePSS = value; }
		}

		/// <summary>
		/// Specifies whether to fill the PSS params with the default values or to NULL.
		/// </summary>
		public bool FixedPSSParams
		{
			get { return FFixedPSSParams; }
			set { FFixedPSSParams = value; }
		}

		/// <summary>
		/// Salt (nonce) length.
		/// </summary>
		public int SaltSize
		{
			// Saved only while UsePSS is true; 0 is the constructor default.
			get { return FSaltSize; }
			set { FSaltSize = value; }
		}

		/// <summary>
		/// This field is included for compatibility with IEEE P1363 standard.
		/// </summary>
		public int TrailerField
		{
			get { return FTrailerField; }
			set { FTrailerField = value; }
		}

		/// <summary>
		/// Mask generating function.
		/// </summary>
		public int MGFAlgorithm
		{
			get { return FMGFAlgorithm; }
			set { FMGFAlgorithm = value; }
		}

        #endregion
	}
}
