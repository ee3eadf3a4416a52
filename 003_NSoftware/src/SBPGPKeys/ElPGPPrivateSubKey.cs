/*
 * Models the two halves of a PGP subkey: a public subkey that holds signatures and reports
 * revocation, and a secret subkey paired with one. Each constructor replaces the inherited key
 * object with a subkey entity created with true and clears the parent-key link. The secret subkey
 * creates its own public subkey and sets that subkey's FSecretKey to itself, so each half reaches
 * the other through PublicKey and SecretKey. Assign copies the base data and then throws if the
 * source is not the same subkey type. AssignTo checks the destination type and then calls the
 * destination's Assign.
 */
using SBPGPEntities;
using SBUtils;
using SBTypes;
using SBPGPExceptions;

namespace SBPGPKeys
{
	#region TElPGPPublicSubkey

	[PopulateAsyncMethods(true)]
	public class TElPGPPublicSubkey : TElPGPCustomPublicKey
	{
		internal TElPGPPublicKey FSupkey;

		internal TElPGPSecretSubkey GetSecretKey()
		{
			// Returns null when there is no secret half or it is not a secret subkey.
			TElPGPSecretSubkey res = FSecretKey as TElPGPSecretSubkey;
			return res;
		}

		/// <summary>
		/// The subkey counts as revoked once any signature is a subkey revocation; with no
		/// signatures the result stays false.
		/// </summary>
		protected internal override bool GetRevoked()
		{
			int i;
			bool result = false; 
			
			i=0;
			while( i <= SignatureCount-1 )
			{
				if( this[i].IsSubkeyRevocation() )
				{
					result = true; 
					break;
				}
				i++;
			}
			return result; 
		}
		public TElPGPPublicSubkey()
		{
			object oldKey = FKey;
			SBUtils.__Global.FreeAndNil(ref oldKey);
			FKey = new TElPGPPublicKeyEntity(true);
			FSupkey = null; 
		}

		public override void  Destroy()
		{
			FSupkey = null; 
			base.Destroy();
		}

		public override void  Assign(TElPGPCustomPublicKey Source)
		{
			base.Assign(Source);
			if( !(Source is TElPGPPublicSubkey) )
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast"); 
			}
			// The copy is left without a parent key, even if the source had one.
			FSupkey = null; 
			// Lists are cleared first, then the source's signatures are added in the source's
			// order.
			ClearLists(); 
			int i;
			i=0;
			while( i <= (Source as TElPGPPublicSubkey).SignatureCount-1 )
			{
				AddSignature((Source as TElPGPPublicSubkey)[i]);
				i++;
			}
		}

		public override void  AssignTo(TElPGPCustomPublicKey Dest)
		{
			if( !(Dest is TElPGPPublicSubkey) )
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast"); 
			}
			(Dest as TElPGPPublicSubkey).Assign(this);
		}

		public TElPGPSecretSubkey SecretKey
		{
			get
			{
				return GetSecretKey();
			}
		}

		public TElPGPPublicKey Supkey
		{
			get
			{
				return FSupkey;
			}
		}

		public TElPGPTrust Trust
		{
			get
			{
				return FTrust;
			}
		}
	}

	#endregion

	#region TElPGPSecretSubkey

	[PopulateAsyncMethods(true)]
	public class TElPGPSecretSubkey : TElPGPCustomSecretKey
	{
		internal TElPGPSecretKey FSupkey;

		internal TElPGPPublicSubkey GetPublicKey()
		{
			TElPGPPublicSubkey res = FPublicKey as TElPGPPublicSubkey;
			return res;
		}

		public TElPGPSecretKey Supkey
		{
			get
			{
				return FSupkey;
			}
		}

		public TElPGPPublicSubkey PublicKey
		{
			get
			{
				return GetPublicKey();
			}
		}

		public TElPGPSecretSubkey()
		{
			object oldKey = FKey;
			SBUtils.__Global.FreeAndNil(ref oldKey);
			FKey = new TElPGPSecretKeyEntity(true);
			FSupkey = null; 
			// The back-link set on the next line makes PublicKey.SecretKey return this object.
			FPublicKey = new TElPGPPublicSubkey(); 
			(FPublicKey as TElPGPPublicSubkey).FSecretKey = this; 
		}

		public override void  Destroy()
		{
			base.Destroy();
		}

		public override void  Assign(TElPGPCustomSecretKey Source)
		{
			base.Assign(Source);
			if( !(Source is TElPGPSecretSubkey) )
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast"); 
			}
			// As with the public subkey, the copy is not attached to any parent key.
			FSupkey = null; 
		}

		public override void  AssignTo(TElPGPCustomSecretKey Dest)
		{
			if( !(Dest is TElPGPSecretSubkey) )
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast"); 
			}
			(Dest as TElPGPSecretSubkey).Assign(this);
		}
	}

	#endregion

}
