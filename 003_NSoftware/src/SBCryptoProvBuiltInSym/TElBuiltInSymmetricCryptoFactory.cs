using System;
using System.Collections.Generic;
using SBBaseClasses;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// Keeps the registered built-in cipher classes and creates the one that takes a given
	/// algorithm; CreateInstance gives null when no class takes it.
	/// </summary>
	public class TElBuiltInSymmetricCryptoFactory : TSBDisposableBase
	{
		protected internal List<TElBuiltInSymmetricCrypto.MetaClass> FRegisteredClasses;
		protected internal TSBHardwareCryptoUsePolicy FHardwareCryptoUsePolicy;

		public TElBuiltInSymmetricCryptoFactory() : this(TSBHardwareCryptoUsePolicy.hcupAuto)
		{
		}

		public TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy) : base()
		{
			FHardwareCryptoUsePolicy = HardwareCryptoUsePolicy;
			FRegisteredClasses = new List<TElBuiltInSymmetricCrypto.MetaClass>();
			RegisterDefaultClasses();
		}

		public override void Destroy()
		{
			FRegisteredClasses.Clear();
			base.Destroy();
		}

		protected internal virtual void RegisterDefaultClasses()
		{
			RegisterClass(TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInRC4SymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInDESSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInRC2SymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInAESSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInBlowfishSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInTwofishSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInCAST128SymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInSEEDSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInRabbitSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInGOST28147SymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance);
		}

		public void RegisterClass(TElBuiltInSymmetricCrypto.MetaClass Cls)
		{
			if (Cls != null && !FRegisteredClasses.Contains(Cls))
				FRegisteredClasses.Add(Cls);
		}

		public TElBuiltInSymmetricCrypto CreateInstance(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			foreach (TElBuiltInSymmetricCrypto.MetaClass cls in FRegisteredClasses)
				if (cls.IsAlgorithmSupported(AlgID))
					return (TElBuiltInSymmetricCrypto)cls.@new(AlgID, Mode);
			return null;
		}

		public TElBuiltInSymmetricCrypto CreateInstance(int AlgID, int MacAlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			foreach (TElBuiltInSymmetricCrypto.MetaClass cls in FRegisteredClasses)
				if (cls.IsAlgorithmSupported(AlgID, MacAlgID))
					return (TElBuiltInSymmetricCrypto)cls.@new(AlgID, Mode);
			return null;
		}

		public TElBuiltInSymmetricCrypto CreateInstance(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			foreach (TElBuiltInSymmetricCrypto.MetaClass cls in FRegisteredClasses)
				if (cls.IsAlgorithmSupported(AlgOID))
					return (TElBuiltInSymmetricCrypto)cls.@new(AlgOID, Mode);
			return null;
		}

		public bool IsAlgorithmSupported(int AlgID)
		{
			foreach (TElBuiltInSymmetricCrypto.MetaClass cls in FRegisteredClasses)
				if (cls.IsAlgorithmSupported(AlgID))
					return true;
			return false;
		}

		public bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			foreach (TElBuiltInSymmetricCrypto.MetaClass cls in FRegisteredClasses)
				if (cls.IsAlgorithmSupported(AlgID, MacAlgID))
					return true;
			return false;
		}

		public bool IsAlgorithmSupported(byte[] AlgOID)
		{
			foreach (TElBuiltInSymmetricCrypto.MetaClass cls in FRegisteredClasses)
				if (cls.IsAlgorithmSupported(AlgOID))
					return true;
			return false;
		}

		public bool GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			foreach (TElBuiltInSymmetricCrypto.MetaClass cls in FRegisteredClasses)
				if (cls.IsAlgorithmSupported(AlgID))
				{
					cls.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
					return true;
				}
			return false;
		}

		public bool GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			foreach (TElBuiltInSymmetricCrypto.MetaClass cls in FRegisteredClasses)
				if (cls.IsAlgorithmSupported(OID))
				{
					cls.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
					return true;
				}
			return false;
		}

		public TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy
		{
			get { return FHardwareCryptoUsePolicy; }
		}
	}
}
