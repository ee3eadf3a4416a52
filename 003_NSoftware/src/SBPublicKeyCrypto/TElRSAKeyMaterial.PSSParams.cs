using System;
using SBAlgorithmIdentifier;

namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial
	{
		public new partial class MetaClass
		{
			/// <summary>
			/// Reads RSASSA-PSS-params (RFC 4055 3.1), the parameters field of an RSA-PSS algorithm
			/// identifier. Absent fields take the RFC defaults (SHA-1, MGF1 with SHA-1, salt 20, trailer 1).
			/// False when the parameters are malformed or name an unsupported mask function.
			/// </summary>
			public bool ReadPSSParams(byte[] Buffer, int StartIndex, int Size, ref int HashAlgorithm, ref int SaltSize,
				ref int MGFAlgorithm, ref int MGFHashAlgorithm, ref int TrailerField)
			{
				TElRSAPSSAlgorithmIdentifier AlgID = new TElRSAPSSAlgorithmIdentifier();
				try
				{
					SBLists.TElByteArrayList Items = new SBLists.TElByteArrayList();
					Items.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_RSAPSS));
					if (Size > 0)
						Items.Add(SBUtils.__Global.CloneArray(Buffer, StartIndex, Size));
					AlgID.LoadFromBuffer(SBASN1.__Global.WriteListSequence(Items));
					HashAlgorithm = AlgID.HashAlgorithm;
					SaltSize = AlgID.SaltSize;
					MGFAlgorithm = AlgID.MGF;
					MGFHashAlgorithm = AlgID.MGFHashAlgorithm;
					TrailerField = AlgID.TrailerField;
					return true;
				}
				catch (EElAlgorithmIdentifierError)
				{
					return false;
				}
				finally
				{
					AlgID.Free();
				}
			}

			/// <summary>
			/// Writes RSASSA-PSS-params for the hash, salt size, mask function (MGF1 with the same hash) and trailer.
			/// </summary>
			public byte[] WritePSSParams(int HashAlgorithm, int SaltSize, int MGFAlgorithm, int TrailerField)
			{
				TElRSAPSSAlgorithmIdentifier AlgID = new TElRSAPSSAlgorithmIdentifier();
				try
				{
					AlgID.HashAlgorithm = HashAlgorithm;
					AlgID.SaltSize = SaltSize;
					AlgID.MGF = MGFAlgorithm;
					AlgID.MGFHashAlgorithm = HashAlgorithm;
					AlgID.TrailerField = TrailerField;
					return AlgID.WriteParameters();
				}
				finally
				{
					AlgID.Free();
				}
			}

			/// <summary>
			/// Writes RSAES-OAEP-params (RFC 4055 4.1) for the hash, mask function (MGF1 with the same hash) and label.
			/// </summary>
			public byte[] WriteOAEPParams(int HashAlgorithm, int MGFAlgorithm, string StrLabel)
			{
				TElRSAOAEPAlgorithmIdentifier AlgID = new TElRSAOAEPAlgorithmIdentifier();
				try
				{
					AlgID.HashAlgorithm = HashAlgorithm;
					AlgID.MGF = MGFAlgorithm;
					AlgID.MGFHashAlgorithm = HashAlgorithm;
					AlgID.StrLabel = StrLabel;
					return AlgID.WriteParameters();
				}
				finally
				{
					AlgID.Free();
				}
			}
		}
	}
}
