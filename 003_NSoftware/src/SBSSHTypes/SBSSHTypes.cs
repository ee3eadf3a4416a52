using System;
using System.Collections.Generic;
using System.IO;
using SBSecureBlackboxTypes;
using SBCustomCertStorage;


namespace SBSSHTypes
{
	[sbx200jd("SFTPListEntry", 1282, "")]
	public class SFTPListEntry : sbx200hl
	{
		public string name;

		public string longName;

		public string path;

		public long size;

		public string owner;

		public DateTime aTime;

		public DateTime mTime;

		public DateTime cTime;

		public int fileType;

		public bool userRead;

		public bool userWrite;

		public bool userExecute;

		public bool groupRead;

		public bool groupWrite;

		public bool groupExecute;

		public bool otherRead;

		public bool otherWrite;

		public bool otherExecute;

		public bool directory;

		public string GetName()
		{
			string result = name;
			return result;
		}

		public void SetName(string value)
		{
			name = value;
		}

		public string GetLongName()
		{
			string result = longName;
			return result;
		}

		public void SetLongName(string value)
		{
			longName = value;
		}

		public string GetPath()
		{
			string result = path;
			return result;
		}

		public void SetPath(string value)
		{
			path = value;
		}

		public long GetSize()
		{
			long result = size;
			return result;
		}

		public void SetSize(long value)
		{
			size = value;
		}

		public int GetFileType()
		{
			int result = fileType;
			return result;
		}

		public void SetFileType([sbx200jl("SftpFileType")] int value)
		{
			fileType = value;
		}

		public string GetOwner()
		{
			string result = owner;
			return result;
		}

		public void SetOwner(string value)
		{
			owner = value;
		}

		public string GetCTime()
		{
			string result = sbx200jo.d(cTime);
			return result;
		}

		public void SetCTime(string value)
		{
			cTime = sbx200jo.w(value);
		}

		public string GetATime()
		{
			string result = sbx200jo.d(aTime);
			return result;
		}

		public void SetATime(string value)
		{
			aTime = sbx200jo.w(value);
		}

		public string GetMTime()
		{
			string result = sbx200jo.d(mTime);
			return result;
		}

		public void SetMTime(string value)
		{
			mTime = sbx200jo.w(value);
		}

		/// <summary>
		/// Shows whether file is readable by user.
		/// </summary>
		public bool GetUserRead()
		{
			bool result = userRead;
			return result;
		}

		/// <summary>
		/// Shows whether file is readable by user.
		/// </summary>
		public void SetUserRead(bool value)
		{
			userRead = value;
		}

		/// <summary>
		/// Shows whether file is writeable by user.
		/// </summary>
		public bool GetUserWrite()
		{
			bool result = userWrite;
			return result;
		}

		/// <summary>
		/// Shows whether file is writeable by user.
		/// </summary>
		public void SetUserWrite(bool value)
		{
			userWrite = value;
		}

		/// <summary>
		/// Shows whether file is executable by user.
		/// </summary>
		public bool GetUserExecute()
		{
			bool result = userExecute;
			return result;
		}

		/// <summary>
		/// Shows whether file is executable by user.
		/// </summary>
		public void SetUserExecute(bool value)
		{
			userExecute = value;
		}

		/// <summary>
		/// Shows whether file is readable by group.
		/// </summary>
		public bool GetGroupRead()
		{
			bool result = groupRead;
			return result;
		}

		/// <summary>
		/// Shows whether file is readable by group.
		/// </summary>
		public void SetGroupRead(bool value)
		{
			groupRead = value;
		}

		/// <summary>
		/// Shows whether file is writeable by group.
		/// </summary>
		public bool GetGroupWrite()
		{
			bool result = groupWrite;
			return result;
		}

		/// <summary>
		/// Shows whether file is writeable by group.
		/// </summary>
		public void SetGroupWrite(bool value)
		{
			groupWrite = value;
		}

		/// <summary>
		/// Shows whether file is executable by group.
		/// </summary>
		public bool GetGroupExecute()
		{
			bool result = groupExecute;
			return result;
		}

		/// <summary>
		/// Shows whether file is executable by group.
		/// </summary>
		public void SetGroupExecute(bool value)
		{
			groupExecute = value;
		}

		/// <summary>
		/// Shows whether file is readable by other users and groups.
		/// </summary>
		public bool GetOtherRead()
		{
			bool result = otherRead;
			return result;
		}

		/// <summary>
		/// Shows whether file is readable by other users and groups.
		/// </summary>
		public void SetOtherRead(bool value)
		{
			otherRead = value;
		}

		/// <summary>
		/// Shows whether file is writeable by other users and groups.
		/// </summary>
		public bool GetOtherWrite()
		{
			bool result = otherWrite;
			return result;
		}

		/// <summary>
		/// Shows whether file is writeable by other users and groups.
		/// </summary>
		public void SetOtherWrite(bool value)
		{
			otherWrite = value;
		}

		/// <summary>
		/// Shows whether file is executable by other users and groups.
		/// </summary>
		public bool GetOtherExecute()
		{
			bool result = otherExecute;
			return result;
		}

		/// <summary>
		/// Shows whether file is executable by other users and groups.
		/// </summary>
		public void SetOtherExecute(bool value)
		{
			otherExecute = value;
		}

		/// <summary>
		/// Detects whether or not an object is a directory.
		/// </summary>
		public bool GetDirectory()
		{
			bool result = directory;
			return result;
		}

		/// <summary>
		/// Detects whether or not an object is a directory.
		/// </summary>
		public void SetDirectory(bool value)
		{
			directory = value;
		}

		public SFTPListEntry()
		{
			name = "";
			longName = "";
			path = "";
			owner = "";
			fileType = 4;
		}

		public SFTPListEntry(string entryName, string entryLongName, string entryPath, long entrySize, SBSftpCommon.TSBSftpFileType entryFileType, byte[] entryOwner, DateTime entryCTime, DateTime entryATime, DateTime entryMTime, bool entryUserRead, bool entryUserWrite, bool entryUserExecute, bool entryGroupRead, bool entryGroupWrite, bool entryGroupExecute, bool entryOtherRead, bool entryOtherWrite, bool entryOtherExecute, bool entryDirectory) : this()
		{
			name = entryName;
			longName = entryLongName;
			path = entryPath;
			size = entrySize;
			fileType = sbx200tm.a(entryFileType);
			owner = SBUtils.__Global.StringOfBytes(entryOwner);
			aTime = entryATime;
			mTime = entryMTime;
			cTime = entryCTime;
			userRead = entryUserRead;
			userWrite = entryUserWrite;
			userExecute = entryUserExecute;
			groupRead = entryGroupRead;
			groupWrite = entryGroupWrite;
			groupExecute = entryGroupExecute;
			otherRead = entryOtherRead;
			otherWrite = entryOtherWrite;
			otherExecute = entryOtherExecute;
			directory = entryDirectory;
		}

		public override void cj()
		{
			base.cj();
		}

		public override void j(sbx200hl source)
		{
			if (!(source is SFTPListEntry))
			{
				sbx200jo.c();
			}
			name = ((SFTPListEntry) source).name;
			longName = ((SFTPListEntry) source).longName;
			path = ((SFTPListEntry) source).path;
			size = ((SFTPListEntry) source).size;
			owner = ((SFTPListEntry) source).owner;
			fileType = ((SFTPListEntry) source).fileType;
			cTime = ((SFTPListEntry) source).cTime;
			aTime = ((SFTPListEntry) source).aTime;
			mTime = ((SFTPListEntry) source).mTime;
			userRead = ((SFTPListEntry) source).userRead;
			userWrite = ((SFTPListEntry) source).userWrite;
			userExecute = ((SFTPListEntry) source).userExecute;
			groupRead = ((SFTPListEntry) source).groupRead;
			groupWrite = ((SFTPListEntry) source).groupWrite;
			groupExecute = ((SFTPListEntry) source).groupExecute;
			otherRead = ((SFTPListEntry) source).otherRead;
			otherWrite = ((SFTPListEntry) source).otherWrite;
			otherExecute = ((SFTPListEntry) source).otherExecute;
			directory = ((SFTPListEntry) source).directory;
		}

		/// <summary>
		/// The name of the file.
		/// </summary>
		public string Name
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetName();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetName(value);
			}
		}

		public string LongName
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetLongName();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetLongName(value);
			}
		}

		/// <summary>
		/// Full file path.
		/// </summary>
		public string Path
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetPath();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetPath(value);
			}
		}

		/// <summary>
		/// Size of the object in bytes.
		/// </summary>
		public long Size
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetSize();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetSize(value);
			}
		}

		/// <summary>
		/// FileType of the object.
		/// </summary>
		[sbx200jl("SftpFileType")]
		public int FileType
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetFileType();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetFileType(value);
			}
		}

		/// <summary>
		/// The owner of object.
		/// </summary>
		public string Owner
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetOwner();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetOwner(value);
			}
		}

		/// <summary>
		/// Gets the creation date and time of the file/directory.
		/// </summary>
		public string CTime
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetCTime();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetCTime(value);
			}
		}

		/// <summary>
		/// Gets the last date and time the file/directory was viewed.
		/// </summary>
		public string ATime
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetATime();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetATime(value);
			}
		}

		/// <summary>
		/// Gets the last date and time the file/directory was modified.
		/// </summary>
		public string MTime
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetMTime();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetMTime(value);
			}
		}

		/// <summary>
		/// Shows whether the file is readable by the user.
		/// </summary>
		public bool UserRead
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetUserRead();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetUserRead(value);
			}
		}

		/// <summary>
		/// Shows whether the file is writeable by the user.
		/// </summary>
		public bool UserWrite
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetUserWrite();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetUserWrite(value);
			}
		}

		/// <summary>
		/// Shows whether the file is executable by the user.
		/// </summary>
		public bool UserExecute
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetUserExecute();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetUserExecute(value);
			}
		}

		/// <summary>
		/// Shows whether the file is readable by the group.
		/// </summary>
		public bool GroupRead
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetGroupRead();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetGroupRead(value);
			}
		}

		/// <summary>
		/// Shows whether the file is writeable by the group.
		/// </summary>
		public bool GroupWrite
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetGroupWrite();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetGroupWrite(value);
			}
		}

		/// <summary>
		/// Shows whether the file is executable by the group.
		/// </summary>
		public bool GroupExecute
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetGroupExecute();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetGroupExecute(value);
			}
		}

		/// <summary>
		/// Shows whether the file is readable by all other users and groups.
		/// </summary>
		public bool OtherRead
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetOtherRead();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetOtherRead(value);
			}
		}

		/// <summary>
		/// Shows whether the file is writeable by all other users and groups.
		/// </summary>
		public bool OtherWrite
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetOtherWrite();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetOtherWrite(value);
			}
		}

		/// <summary>
		/// Shows whether the file is executable by all other users and groups.
		/// </summary>
		public bool OtherExecute
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetOtherExecute();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetOtherExecute(value);
			}
		}

		/// <summary>
		/// Whether or not an object is a directory.
		/// </summary>
		public bool Directory
		{
			get
			{
				SFTPListEntry entry = this;
				return entry.GetDirectory();
			}
			set
			{
				SFTPListEntry entry = this;
				entry.SetDirectory(value);
			}
		}
	}

	[sbx200jd("SSHKey", 1537, "")]
	public partial class SSHKey : sbx200hl
	{
		protected internal SBSSHKeyStorage.TElSSHKey nativeKey;

		public override void j(sbx200hl source)
		{
			SSHKey self = this;
			if (!(source is SSHKey))
			{
				sbx200jo.c();
			}
			self.AssignNativeKey(((SSHKey) source).NativeKey);
		}

		public override sbx200hl i()
		{
			sbx200hl result = new SSHKey();
			return result;
		}

		public void AssignNativeKey(SBSSHKeyStorage.TElSSHKey key)
		{
			if (nativeKey != null)
			{
				object oldKey = nativeKey;
				sbx200jo.a(ref oldKey);
				nativeKey = (SBSSHKeyStorage.TElSSHKey) oldKey;
			}
			nativeKey = key.Clone();
		}

		public byte[] GetRSAExponent()
		{
			byte[] result = nativeKey.RSAPublicExponent;
			return result;
		}

		public byte[] GetRSAModulus()
		{
			byte[] result = nativeKey.RSAPublicModulus;
			return result;
		}

		public byte[] GetRSAPrivateExponent()
		{
			byte[] result = nativeKey.RSAPrivateExponent;
			return result;
		}

		public byte[] GetDSSP()
		{
			byte[] result = nativeKey.DSSP;
			return result;
		}

		public byte[] GetDSSQ()
		{
			byte[] result = nativeKey.DSSQ;
			return result;
		}

		public byte[] GetDSSG()
		{
			byte[] result = nativeKey.DSSG;
			return result;
		}

		public byte[] GetDSSY()
		{
			byte[] result = nativeKey.DSSY;
			return result;
		}

		public byte[] GetDSSX()
		{
			byte[] result = nativeKey.DSSX;
			return result;
		}

		public string GetCurve()
		{
			string result = sbx200tl.b(nativeKey.CurveID);
			return result;
		}

		public byte[] GetECCD()
		{
			byte[] result = nativeKey.ECCD;
			return result;
		}

		public byte[] GetECCQX()
		{
			byte[] result = nativeKey.ECCQX;
			return result;
		}

		public byte[] GetECCQY()
		{
			byte[] result = nativeKey.ECCQY;
			return result;
		}

		public byte[] GetEdPublic()
		{
			byte[] result = nativeKey.EdPublic;
			return result;
		}

		public byte[] GetEdPrivate()
		{
			byte[] result = nativeKey.EdPrivate;
			return result;
		}

		public string GetFingerprintMD5()
		{
			string result = nativeKey.FingerprintMD5String;
			return result;
		}

		public string GetFingerprintSHA1()
		{
			string result = nativeKey.FingerprintSHA1String;
			return result;
		}

		/// <summary>
		/// Obtains SHA-256 fingerprint of the key.
		/// </summary>
		public string GetFingerprintSHA256()
		{
			string result = nativeKey.FingerprintSHA256String;
			return result;
		}

		public string GetAlgorithm()
		{
			string result = sbx200tl.c(nativeKey.Algorithm);
			return result;
		}

		public int GetBits()
		{
			int result = nativeKey.Bits;
			return result;
		}

		public int GetKeyFormat()
		{
			int result = sbx200tl.a(nativeKey.KeyFormat);
			return result;
		}

		public string GetKeyProtectionAlgorithm()
		{
			string result = sbx200kj.e(nativeKey.KeyProtectionAlgorithm);
			return result;
		}

		public bool GetIsPrivate()
		{
			bool result = nativeKey.IsPrivate;
			return result;
		}

		public bool GetIsPublic()
		{
			bool result = nativeKey.IsPublic;
			return result;
		}

		public bool GetIsExtractable()
		{
			bool result = nativeKey.IsExtractable;
			return result;
		}

		public int GetKDFRounds()
		{
			int result = nativeKey.KDFRounds;
			return result;
		}

		public byte[] GetKDFSalt()
		{
			byte[] result = nativeKey.KDFSalt;
			return result;
		}

		public byte[] GetRSAIQMP()
		{
			byte[] result = nativeKey.RSAIQMP;
			return result;
		}

		public byte[] GetRSAP()
		{
			byte[] result = nativeKey.RSAP;
			return result;
		}

		public byte[] GetRSAQ()
		{
			byte[] result = nativeKey.RSAQ;
			return result;
		}

		public string GetComment()
		{
			string result = nativeKey.Comment;
			return result;
		}

		public void SetComment(string value)
		{
			nativeKey.Comment = value;
		}

		public string GetSubject()
		{
			string result = nativeKey.Subject;
			return result;
		}

		public void SetSubject(string value)
		{
			nativeKey.Subject = value;
		}

		public SSHKey()
		{
			nativeKey = new SBSSHKeyStorage.TElSSHKey();
		}

		[sbx200jg("", true)]
		public SSHKey(string fileName)
			: this()
		{
			sbx200gp loader = new sbx200gp(null, null);
			try
			{
				loader.a(fileName, "");
				j((sbx200hl) loader.Key);
			}
			finally
			{
				object loaderObject = loader;
				sbx200jo.a(ref loaderObject);
				loader = (sbx200gp) loaderObject;
			}
		}

		[sbx200jg("", true)]
		public SSHKey(string fileName, string password)
			: this()
		{
			sbx200gp loader = new sbx200gp(null, null);
			try
			{
				loader.a(fileName, password);
				j((sbx200hl) loader.Key);
			}
			finally
			{
				object loaderObject = loader;
				sbx200jo.a(ref loaderObject);
				loader = (sbx200gp) loaderObject;
			}
		}

		[sbx200jg("", true)]
		public SSHKey(Stream stream)
			: this()
		{
			sbx200gp loader = new sbx200gp(null, null);
			try
			{
				loader.a(stream, "");
				j((sbx200hl) loader.Key);
			}
			finally
			{
				object loaderObject = loader;
				sbx200jo.a(ref loaderObject);
				loader = (sbx200gp) loaderObject;
			}
		}

		[sbx200jg("", true)]
		public SSHKey(Stream stream, string password)
			: this()
		{
			sbx200gp loader = new sbx200gp(null, null);
			try
			{
				loader.a(stream, password);
				j((sbx200hl) loader.Key);
			}
			finally
			{
				object loaderObject = loader;
				sbx200jo.a(ref loaderObject);
				loader = (sbx200gp) loaderObject;
			}
		}

		[sbx200jg("", true)]
		public SSHKey(byte[] buffer, int startIndex, int count)
			: this()
		{
			sbx200gp loader = new sbx200gp(null, null);
			try
			{
				loader.a(SBUtils.__Global.CloneArray(buffer, startIndex, count), "");
				j((sbx200hl) loader.Key);
			}
			finally
			{
				object loaderObject = loader;
				sbx200jo.a(ref loaderObject);
				loader = (sbx200gp) loaderObject;
			}
		}

		[sbx200jg("", true)]
		public SSHKey(byte[] buffer, int startIndex, int count, string password)
			: this()
		{
			sbx200gp loader = new sbx200gp(null, null);
			try
			{
				loader.a(SBUtils.__Global.CloneArray(buffer, startIndex, count), password);
				j((sbx200hl) loader.Key);
			}
			finally
			{
				object loaderObject = loader;
				sbx200jo.a(ref loaderObject);
				loader = (sbx200gp) loaderObject;
			}
		}

		public override void cj()
		{
			object keyObject = nativeKey;
			sbx200jo.a(ref keyObject);
			nativeKey = (SBSSHKeyStorage.TElSSHKey) keyObject;
			base.cj();
		}

		/// <summary>
		/// Public exponent of RSA key.
		/// </summary>
		public byte[] RSAExponent
		{
			get
			{
				SSHKey key = this;
				return key.GetRSAExponent();
			}
		}

		/// <summary>
		/// Modulus of RSA key.
		/// </summary>
		public byte[] RSAModulus
		{
			get
			{
				SSHKey key = this;
				return key.GetRSAModulus();
			}
		}

		/// <summary>
		/// Private exponent of RSA key.
		/// </summary>
		public byte[] RSAPrivateExponent
		{
			get
			{
				SSHKey key = this;
				return key.GetRSAPrivateExponent();
			}
		}

		/// <summary>
		/// P parameter of DSS key.
		/// </summary>
		public byte[] DSSP
		{
			get
			{
				SSHKey key = this;
				return key.GetDSSP();
			}
		}

		/// <summary>
		/// Q parameter of DSS key.
		/// </summary>
		public byte[] DSSQ
		{
			get
			{
				SSHKey key = this;
				return key.GetDSSQ();
			}
		}

		/// <summary>
		/// G parameter of DSS key.
		/// </summary>
		public byte[] DSSG
		{
			get
			{
				SSHKey key = this;
				return key.GetDSSG();
			}
		}

		/// <summary>
		/// Y parameter of DSS key.
		/// </summary>
		public byte[] DSSY
		{
			get
			{
				SSHKey key = this;
				return key.GetDSSY();
			}
		}

		/// <summary>
		/// X parameter of DSS key.
		/// </summary>
		public byte[] DSSX
		{
			get
			{
				SSHKey key = this;
				return key.GetDSSX();
			}
		}

		/// <summary>
		/// Curve name of ECDSA key.
		/// </summary>
		public string Curve
		{
			get
			{
				SSHKey key = this;
				return key.GetCurve();
			}
		}

		/// <summary>
		/// Private key of ECDSA key.
		/// </summary>
		public byte[] ECCD
		{
			get
			{
				SSHKey key = this;
				return key.GetECCD();
			}
		}

		/// <summary>
		/// Point Q x coordinate of ECDSA key.
		/// </summary>
		public byte[] ECCQX
		{
			get
			{
				SSHKey key = this;
				return key.GetECCQX();
			}
		}

		/// <summary>
		/// Point Q y coordinate of ECDSA key.
		/// </summary>
		public byte[] ECCQY
		{
			get
			{
				SSHKey key = this;
				return key.GetECCQY();
			}
		}

		/// <summary>
		/// Public key of Ed25519/Ed448 key.
		/// </summary>
		public byte[] EdPublic
		{
			get
			{
				SSHKey key = this;
				return key.GetEdPublic();
			}
		}

		/// <summary>
		/// Private key of Ed25519/Ed448 key.
		/// </summary>
		public byte[] EdPrivate
		{
			get
			{
				SSHKey key = this;
				return key.GetEdPrivate();
			}
		}

		/// <summary>
		/// MD5 fingerprint of the key.
		/// </summary>
		public string FingerprintMD5
		{
			get
			{
				SSHKey key = this;
				return key.GetFingerprintMD5();
			}
		}

		/// <summary>
		/// SHA-1 fingerprint of the key.
		/// </summary>
		public string FingerprintSHA1
		{
			get
			{
				SSHKey key = this;
				return key.GetFingerprintSHA1();
			}
		}

		/// <summary>
		/// SHA-256 fingerprint of the key.
		/// </summary>
		public string FingerprintSHA256
		{
			get
			{
				SSHKey key = this;
				return key.GetFingerprintSHA256();
			}
		}

		/// <summary>
		/// Algorithm of the key as a string.
		/// </summary>
		public string Algorithm
		{
			get
			{
				SSHKey key = this;
				return key.GetAlgorithm();
			}
		}

		/// <summary>
		/// Size of the key in bits.
		/// </summary>
		public int Bits
		{
			get
			{
				SSHKey key = this;
				return key.GetBits();
			}
		}

		/// <summary>
		/// Storage format of the key.
		/// </summary>
		[sbx200jl("SSHKeyFormat")]
		public int KeyFormat
		{
			get
			{
				SSHKey key = this;
				return key.GetKeyFormat();
			}
		}

		/// <summary>
		/// Private key protection algorithm.
		/// </summary>
		public string KeyProtectionAlgorithm
		{
			get
			{
				SSHKey key = this;
				return key.GetKeyProtectionAlgorithm();
			}
		}

		/// <summary>
		/// Shows whether this SSH key is a private key.
		/// </summary>
		public bool IsPrivate
		{
			get
			{
				SSHKey key = this;
				return key.GetIsPrivate();
			}
		}

		/// <summary>
		/// Shows whether this SSH key is a public key.
		/// </summary>
		public bool IsPublic
		{
			get
			{
				SSHKey key = this;
				return key.GetIsPublic();
			}
		}

		/// <summary>
		/// Shows whether this SSH key can be extracted (if IsPrivate is True).
		/// </summary>
		public bool IsExtractable
		{
			get
			{
				SSHKey key = this;
				return key.GetIsExtractable();
			}
		}

		/// <summary>
		/// Number of rounds used in the key derivation function.
		/// </summary>
		public int KDFRounds
		{
			get
			{
				SSHKey key = this;
				return key.GetKDFRounds();
			}
		}

		/// <summary>
		/// Salt used in the key derivation function.
		/// </summary>
		public byte[] KDFSalt
		{
			get
			{
				SSHKey key = this;
				return key.GetKDFSalt();
			}
		}

		/// <summary>
		/// IQMP parameter of RSA key.
		/// </summary>
		public byte[] RSAIQMP
		{
			get
			{
				SSHKey key = this;
				return key.GetRSAIQMP();
			}
		}

		/// <summary>
		/// P parameter of RSA key.
		/// </summary>
		public byte[] RSAP
		{
			get
			{
				SSHKey key = this;
				return key.GetRSAP();
			}
		}

		/// <summary>
		/// Q parameter of RSA key.
		/// </summary>
		public byte[] RSAQ
		{
			get
			{
				SSHKey key = this;
				return key.GetRSAQ();
			}
		}

		/// <summary>
		/// Comment for the key.
		/// </summary>
		public string Comment
		{
			get
			{
				SSHKey key = this;
				return key.GetComment();
			}
			set
			{
				SSHKey key = this;
				key.SetComment(value);
			}
		}

		/// <summary>
		/// Subject of the key.
		/// </summary>
		public string Subject
		{
			get
			{
				SSHKey key = this;
				return key.GetSubject();
			}
			set
			{
				SSHKey key = this;
				key.SetSubject(value);
			}
		}

		/// <summary>
		/// The native SBSSHKeyStorage.TElSSHKey object.
		/// </summary>
		[sbx200je(false)]
		public SBSSHKeyStorage.TElSSHKey NativeKey
		{
			get
			{
				return nativeKey;
			}
		}
	}
}

