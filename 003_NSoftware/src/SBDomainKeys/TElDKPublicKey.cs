/*
 * Abstract base for a DNS-published public key. It tracks whether a key is loaded, its key type
 * code and a revoked flag, which TElDKSignature.Verify checks in that order: revoked, then
 * available, then key type. Subclasses supply Load, Save, Clone and the key material.
 */
using System;
using System.Security.Cryptography;

using SBUtils;
using SBStrUtils;
using SBConstants;
using SBBaseClasses;

namespace SBDomainKeys
{
	public abstract class TElDKPublicKey : TSBDisposableBase
	{
		protected internal bool FAvailable;
		protected internal short FKeyType;
		protected internal bool FRevoked;
		
		public TElDKPublicKey()
		{
			FAvailable = false;
			FRevoked = false;
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
		
		public abstract TElDKPublicKey Clone();
		public virtual void Assign(TElDKPublicKey Source)
		{
			FAvailable = Source.FAvailable;
			FKeyType = Source.FKeyType;
			FRevoked = Source.FRevoked;
		}

		
		public abstract bool Load(string Data);
		public abstract bool Save(out string Data);
		/// <summary>
		/// Clear leaves FKeyType as it was.
		/// </summary>
		public virtual void Clear()
		{
			FAvailable = false;
			FRevoked = false;
		}
		
		/// <summary>
		/// Revoke also marks the key available, so a revoked record counts as loaded.
		/// </summary>
		public void Revoke()
		{
			FAvailable = true;
			FRevoked = true;
		}
		public bool Available { get { return FAvailable; } }
		public short KeyType { get { return FKeyType; } }
		public bool Revoked { get { return FRevoked; } }
		public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

		public class MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public virtual Type ActualType()
			{
				return typeof(TElDKPublicKey);
			}

			public virtual object @new()
			{
				// The base class is abstract, so its meta class has no instance to create and
				// throws.
				throw new Exception("abstract method");
			}
		}
}
}
