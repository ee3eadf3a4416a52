/*
 * Encodes and decodes the CMS signer-location property, a SEQUENCE of an optional country name,
 * locality name and postal address lines, each a directory string. GetValue re-encodes these into
 * FValue when FRecalculateValue is set and otherwise returns a copy of the cached bytes. SetValue
 * clears everything, parses a buffer and turns recalculation off, while Clear and the postal-line
 * methods turn it back on. Postal lines live in an ArrayList of TElASN1DirectoryString objects
 * that AddPostalAddressLine creates and callers then fill through the indexer.
 */
using System;
using SBASN1Tree;
using SBCMSStructures;
using SBConstants;
using SBUtils;


namespace SBCMS
{
	public class TElCMSSignerLocation : TElCMSProperty
	{
		protected internal TElASN1DirectoryString FCountryName;

		protected internal TElASN1DirectoryString FLocalityName;

		// array of TElASN1DirectoryString
		protected internal SBLists.ArrayList FPostalAddress;

		protected internal override byte[] GetObjectID()
		{
			byte[] Result = SBConstants.__Global.SB_OID_SIGNER_LOCATION;
			return Result;
		}

		protected internal override byte[] GetValue()
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag;
			SBASN1Tree.TElASN1ConstrainedTag nullTag = null;
			SBASN1Tree.TElASN1ConstrainedTag subTag = null;
			SBASN1Tree.TElASN1SimpleTag util = null;
			int I;
			int J;
			int N;
			byte[] Buffer = null;

			if (FRecalculateValue) {
				Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try {
					Tag.TagId = ((byte) 48);
					// A name is written only when its string value is non-empty, as a [0] tag
					// whose content is the whole encoded directory string, which matches the
					// [0]-with-one-primitive-child form SetValue reads.
					if ((FCountryName.FValue != null ? FCountryName.FValue.Length : 0) > 0) {
						util = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
						util.TagId = ((byte) 160);
						util.Content = FCountryName.Encode();
					}
					if ((FLocalityName.FValue != null ? FLocalityName.FValue.Length : 0) > 0) {
						util = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
						util.TagId = ((byte) 161);
						util.Content = FLocalityName.Encode();
					}
					if (FPostalAddress.Count > 0) {
						nullTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
						nullTag.TagId = ((byte) 162);
						subTag = ((SBASN1Tree.TElASN1ConstrainedTag)(nullTag.GetField(nullTag.AddField(true))));
						subTag.TagId = ((byte) 48);
						// At most six lines are written: with eight lines, N = Min(7, 5) = 5 and
						// indices 0 to 5 are encoded; with one line, N = 0.
						N = (int) SBUtils.__Global.Min(( FPostalAddress.Count - 1 ), 5);
						for (I = 0; I <= N; I ++)
						{
							util = ((SBASN1Tree.TElASN1SimpleTag)(subTag.GetField(subTag.AddField(false))));
							// Each encoded string already has its own header, so the wrapper tag
							// adds none.
							util.WriteHeader = false;
							util.Content = ( FPostalAddress[I] as TElASN1DirectoryString ).Encode();
						}
					}
					// The first SaveToBuffer reports the needed length in J, the buffer is sized
					// to it, and the second call writes the bytes.
					J = 0;
					Tag.SaveToBuffer(ref Buffer, ref J);
					SBUtils.__Global.SetLength(ref Buffer, J);
					Tag.SaveToBuffer(ref Buffer, ref J);
					SBUtils.__Global.SetLength(ref Buffer, J);
				}
				finally {
					object TempObjectP = Tag;
					SBUtils.__Global.FreeAndNil(ref TempObjectP);
					Tag = (SBASN1Tree.TElASN1ConstrainedTag) TempObjectP;
				}
				FValue = SBUtils.__Global.CloneArray(Buffer);
			}
			else
				Buffer = SBUtils.__Global.CloneArray(FValue);
			return Buffer;
		}

		/// <summary>
		/// Anything other than one top-level SEQUENCE, or more than three elements inside it,
		/// raises EElCMSError 9238; elements that fit no expected form are skipped rather than
		/// rejected.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag = null;
			SBASN1Tree.TElASN1ConstrainedTag F = null;
			SBASN1Tree.TElASN1ConstrainedTag N = null;
			byte[] Buffer = null;
			int J;
			int I = 0;
			Clear();
			base.SetValue(Value);
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!Tag.LoadFromBuffer(Value))
					throw new EElCMSError(9238, "Invalid signer location");
				if ((Tag.Count != 1) || (!Tag.GetField(0).CheckType(((byte) 48), true)))
					throw new EElCMSError(9238, "Invalid signer location");
				F = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));
				if (F.Count > 3)
					throw new EElCMSError(9238, "Invalid signer location");
				// Each optional part is checked at position I, and parsing stops early with
				// recalculation off once the elements run out, so an empty SEQUENCE leaves every
				// field empty.
				if (I >= F.Count)
				{
					FRecalculateValue = false;
					return;
				}
				// id-at-countryName
				if (F.GetField(I).CheckType(((byte) 160), true))
				{
					N = ((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I)));
					// The primitive child is re-encoded with its header so Decode receives a
					// complete directory string element.
					if ((N.Count == 1) && (!N.GetField(0).IsConstrained))
					{
						J = 0;
						N.GetField(0).SaveToBuffer(ref Buffer, ref J);
						SBUtils.__Global.SetLength(ref Buffer, J);
						N.GetField(0).SaveToBuffer(ref Buffer, ref J);
						SBUtils.__Global.SetLength(ref Buffer, J);
						FCountryName.Decode(Buffer);
						SBUtils.__Global.ReleaseArray(ref Buffer);
					}
					I++;
				}
				else
				{
					// Besides the tagged form, a bare UTF8String, PrintableString, UniversalString
					// or BMPString at this position is accepted as the country name.
					if ((!F.GetField(I).IsConstrained) && ((F.GetField(I).TagId == ((byte) 0x0C))      // utf8string
						|| (F.GetField(I).TagId == ((byte) 0x13))	  // printablestring
						|| (F.GetField(I).TagId == ((byte) 0x1C))     // universalstring
						|| (F.GetField(I).TagId == ((byte) 0x1E))     // bmpstring
						))
					{
						FCountryName.Decode(((SBASN1Tree.TElASN1SimpleTag)(F.GetField(I))));
						I++;
					}
				}
				// The same stop check and tagged-or-bare choice now apply to the locality name at
				// position I.
				if (I >= F.Count)
				{
					FRecalculateValue = false;
					return;
				}
				// id-at-localityName
				if (F.GetField(I).CheckType(((byte) 161), true))
				{
					N = ((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I)));
					if ((N.Count == 1) && (!N.GetField(0).IsConstrained))
					{
						J = 0;
						N.GetField(0).SaveToBuffer(ref Buffer, ref J);
						SBUtils.__Global.SetLength(ref Buffer, J);
						N.GetField(0).SaveToBuffer(ref Buffer, ref J);
						SBUtils.__Global.SetLength(ref Buffer, J);
						FLocalityName.Decode(Buffer);
						SBUtils.__Global.ReleaseArray(ref Buffer);
					}
					I++;
				}
				else
				{
					if ((!F.GetField(I).IsConstrained) && ((F.GetField(I).TagId == ((byte) 0x0C))      // utf8string
						|| (F.GetField(I).TagId == ((byte) 0x13))	  // printablestring
						|| (F.GetField(I).TagId == ((byte) 0x1C))     // universalstring
						|| (F.GetField(I).TagId == ((byte) 0x1E))     // bmpstring
						))
					{
						FLocalityName.Decode(((SBASN1Tree.TElASN1SimpleTag)(F.GetField(I))));
						I++;
					}
				}
				if (I >= F.Count)
				{
					FRecalculateValue = false;
					return;
				}
				// id-aa_ets_postalAddress
				if (F.GetField(I).CheckType(((byte) 162), true))
				{
					// Postal lines come either as [2] wrapping one SEQUENCE or as a bare SEQUENCE;
					// every primitive element inside becomes a new line, constructed ones are
					// skipped, and no count limit applies when reading.
					N = ((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I)));
					if ((N.Count == 1) && (N.GetField(0).CheckType(((byte) 48), true)))
					{
						F = ((SBASN1Tree.TElASN1ConstrainedTag)(N.GetField(0)));
						int upperBound = F.Count-1;
						for (J = 0; J <= upperBound; J ++)
						{
							if (!F.GetField(J).IsConstrained)
							{
								I = 0;
								F.GetField(J).SaveToBuffer(ref Buffer, ref I);
								SBUtils.__Global.SetLength(ref Buffer, I);
								F.GetField(J).SaveToBuffer(ref Buffer, ref I);
								SBUtils.__Global.SetLength(ref Buffer, I);
								// AddPostalAddressLine returns the new index, which the indexer
								// uses to decode the string into that line.
								I = AddPostalAddressLine();
								this[I].Decode(Buffer);
								SBUtils.__Global.ReleaseArray(ref Buffer);
							}
						}
					}
				}
				else
					if (F.GetField(I).CheckType(((byte) 48), true))
				{
					F = ((SBASN1Tree.TElASN1ConstrainedTag)(F.GetField(I)));
					int upperBound = F.Count-1;
					for (J = 0; J <= upperBound; J ++)
					{
						if (!F.GetField(J).IsConstrained)
						{
							I = 0;
							F.GetField(J).SaveToBuffer(ref Buffer, ref I);
							SBUtils.__Global.SetLength(ref Buffer, I);
							F.GetField(J).SaveToBuffer(ref Buffer, ref I);
							SBUtils.__Global.SetLength(ref Buffer, I);
							I = AddPostalAddressLine();
							this[I].Decode(Buffer);
							SBUtils.__Global.ReleaseArray(ref Buffer);
						}
					}
				}
			}
			finally {
				object TempObjectP = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObjectP);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag) TempObjectP;
			}
			FRecalculateValue = false;
		}
		protected internal int GetPostalAddressLineCount()
		{
			int Result = FPostalAddress.Count;
			return Result;
		}

		public TElASN1DirectoryString GetPostalAddressLine(int Index)
		{
			TElASN1DirectoryString Result = FPostalAddress[Index] as TElASN1DirectoryString;
			return Result;
		}

		public TElCMSSignerLocation() : base()
		{
			FCountryName = new TElASN1DirectoryString();
			FLocalityName = new TElASN1DirectoryString();
			FPostalAddress = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			// Clear runs first so the postal list is emptied before the containers are freed.
			Clear();
			object TempObjectP = FCountryName;
			SBUtils.__Global.FreeAndNil(ref TempObjectP);
			FCountryName = (TElASN1DirectoryString) TempObjectP;
			TempObjectP = FLocalityName;
			SBUtils.__Global.FreeAndNil(ref TempObjectP);
			FLocalityName = (TElASN1DirectoryString) TempObjectP;
			TempObjectP = FPostalAddress;
			SBUtils.__Global.FreeAndNil(ref TempObjectP);
			FPostalAddress = (SBLists.ArrayList) TempObjectP;
			base.Destroy();
		}

		public void Clear()
		{
			// A name counts as absent when its value is empty, which GetValue checks before
			// writing it.
			FCountryName.FValue = "";
			FLocalityName.FValue = "";
			ClearPostalAddressLines();
			// Setting the flag makes the next GetValue re-encode from the now empty fields instead
			// of returning cached bytes.
			FRecalculateValue = true;
		}

		public int AddPostalAddressLine()
		{
			// The new line starts empty; callers fill it through the returned index.
			int Result = FPostalAddress.Add(new TElASN1DirectoryString());
			FRecalculateValue = true;
			return Result;
		}

		public void RemovePostalAddressLine(int Index)
		{
			FPostalAddress.RemoveAt(Index);
			FRecalculateValue = true;
		}

		public void ClearPostalAddressLines()
		{
			FPostalAddress.Clear();
			FRecalculateValue = true;
		}

		public TElASN1DirectoryString CountryName
		{
			get { return FCountryName; }
		}

		public TElASN1DirectoryString LocalityName
		{
			get { return FLocalityName; }
		}

		/// <summary>
		/// IndexerName exposes this indexer as PostalAddressLines to other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("PostalAddressLines")]
		public TElASN1DirectoryString this[int Index]
		{
			get { return GetPostalAddressLine(Index); }
		}

		public int PostalAddressLineCount
		{
			get { return GetPostalAddressLineCount(); }
		}
	}
}
