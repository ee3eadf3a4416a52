// The PGP reader core stands in namespace secureblackbox; Pgpreader (nsoftware.SecureBlackbox) names it unqualified, and it
// names the signature list sbx200er (nsoftware.SecureBlackbox) unqualified.
global using sbx200eq = global::secureblackbox.sbx200eq;
global using sbx200er = global::nsoftware.SecureBlackbox.sbx200er;

using System;

// The PGP reader core (secureblackbox.sbx200eq) declares events of its own under these delegate types; it never raises
// them (it raises its owner's events through sbx200ep). Their parameters are those of the owner's Fire* calls, after
// the sender, as the glue's other core event delegates.

/// <summary>EncryptionInfo: key IDs (";"-separated), integrity protected, passphrase used.</summary>
public delegate void sbx200q0(object Sender, string KeyIDs, bool IntegrityProtected, bool PassphraseUsed);

/// <summary>FileExtractionStart: file name, time stamp text.</summary>
public delegate void sbx200q1(object Sender, string FileName, string Timestamp);

/// <summary>KeyPassphraseNeeded: key ID, user ID, main key; the handler's passphrase and skip in the one-element arrays.</summary>
public delegate void sbx200qy(object Sender, string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);

/// <summary>PassphraseNeeded: the handler's passphrase and skip in the one-element arrays.</summary>
public delegate void sbx200q2(object Sender, string[] Passphrase, bool[] Skip);

/// <summary>Progress: total, current; the handler's cancel in the one-element array.</summary>
public delegate void sbx200qz(object Sender, long Total, long Current, bool[] Cancel);

/// <summary>Signed: key IDs (";"-separated), signature type.</summary>
public delegate void sbx200q3(object Sender, string KeyIDs, int SignatureType);

/// <summary>MultipleFilesFound: tar file name; the handler's proceed (extract all) in the one-element array.</summary>
public delegate void sbx200q4(object Sender, string TarFileName, bool[] Proceed);

namespace nsoftware.SecureBlackbox.GlueObjects
{
	/// <summary>The short names the PGP reader core (sbx200eq.cs) gives the glue PGP signature (sbx200ii).</summary>
	public partial class PGPSignature
	{
		/// <summary>Takes the fields of a library signature (Assign).</summary>
		public void a(SBPGPKeys.TElPGPSignature signature)
		{
			Assign(signature);
		}

		/// <summary>The validity the reader found for the signature (a component PGPSignatureValidity value).</summary>
		public int eej
		{
			get { return validity; }
			set { validity = value; }
		}
	}
}
