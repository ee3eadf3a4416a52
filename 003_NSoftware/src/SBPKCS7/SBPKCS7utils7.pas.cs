/*
 * Holds a PKCS7 encrypted-data structure as a version plus an owned encrypted-content object. It
 * is saved by having the owning message write it into a temporary tag, whose first field is copied
 * into the caller's buffer.
 */
using System;
using SBASN1Tree;
using SBASN1;
using SBUtils;

namespace SBPKCS7
{

	public class TElPKCS7EncryptedData : SBBaseClasses.TSBDisposableBase
	{
		internal int FVersion;

		internal TElPKCS7EncryptedContent FEncryptedContent;

		/// <summary>
		/// Never assigned here, but SaveToBuffer dereferences it, so it must be set before saving.
		/// </summary>
		internal TElPKCS7Message FOwner;

		public TElPKCS7EncryptedData()
			: base()
		{
			FEncryptedContent = new TElPKCS7EncryptedContent();
		}

		public override void Destroy()
		{
			object temp_1 = FEncryptedContent;
			SBUtils.__Global.FreeAndNil(ref temp_1);
			FEncryptedContent = (TElPKCS7EncryptedContent)temp_1;
			base.Destroy();
		}

		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag A = null;
			byte[] Sequence = null;
			bool result = false;
			A = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveEncryptedData(A);
				// When the owner writes nothing, the method returns false and Buffer is untouched.
				// Otherwise Size goes in as the scratch length and comes back from the field's
				// save; on success that many bytes are copied to Buffer at StartIndex.
				if (A.Count > 0)
				{
					SBUtils.__Global.SetLength(ref Sequence, Size);
					result = A.GetField(0).SaveToBuffer(ref Sequence, ref Size);
					if (result)
					{
						SBUtils.__Global.SBMove(Sequence, 0, Buffer, StartIndex, Size);
					}
					SBUtils.__Global.ReleaseArray(ref Sequence);
				}
			}
			finally
			{
				object temp_1 = A;
				SBUtils.__Global.FreeAndNil(ref temp_1);
				A = (SBASN1Tree.TElASN1ConstrainedTag)temp_1;
			}
			return result;
		}

		public int Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

		public TElPKCS7EncryptedContent EncryptedContent
		{
			get
			{
				return FEncryptedContent;
			}
		}
	}
}
