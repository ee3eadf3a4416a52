using System;
using System.ComponentModel;


namespace nsoftware.SecureBlackbox {
public class ArchivedFile : ICloneable, IDisposable, IDescriptiveObject
{
	private ArchivedFileObject obj;

	public ArchivedFile()
	{
		obj = new ArchivedFileObject();
	}

	internal ArchivedFile(ArchivedFileObject obj) {
		this.obj = obj;
	}

	internal ArchivedFileObject Unwrap() {
		return obj;
	}

	[System.ComponentModel.DefaultValue(Actions.atAdd)]
	public Actions Action {
		get {
			try {
				return (Actions)(obj.GetAction());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetAction((int)value);
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue(0)]
	public long CompressedSize {
		get {
			try {
				return (obj.GetCompressedSize());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue(FileDataSources.fdsFile)]
	public FileDataSources DataSource {
		get {
			try {
				return (FileDataSources)(obj.GetDataSource());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetDataSource((int)value);
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue(false)]
	public bool Directory {
		get {
			try {
				return (obj.GetDirectory());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue("")]
	public string EncryptionAlgorithm {
		get {
			try {
				return (obj.GetEncryptionAlgorithm());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue(0)]
	public int EncryptionKeyLength {
		get {
			try {
				return (obj.GetEncryptionKeyLength());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue(EncryptionTypes.aetDefault)]
	public EncryptionTypes EncryptionType {
		get {
			try {
				return (EncryptionTypes)(obj.GetEncryptionType());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue("")]
	public string FileName {
		get {
			try {
				return (obj.GetFileName());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetFileName(value);
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue("")]
	public string Folder {
		get {
			try {
				return (obj.GetFolder());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue("")]
	public string LocalPath {
		get {
			try {
				return (obj.GetLocalPath());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetLocalPath(value);
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue("")]
	public string MTime {
		get {
			try {
				return (obj.GetMTime());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				obj.SetMTime(value);
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue(false)]
	public bool NewFile {
		get {
			try {
				return (obj.GetNewFile());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue("")]
	public string Path {
		get {
			try {
				return (obj.GetPath());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue(0)]
	public int SignatureCount {
		get {
			try {
				return (obj.GetSignatureCount());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue(false)]
	public bool Signed {
		get {
			try {
				return (obj.GetSigned());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	[System.ComponentModel.DefaultValue(0)]
	public long Size {
		get {
			try {
				return (obj.GetSize());
			}catch (SecureBlackboxInternalException ex){ 
				throw new SecureBlackboxException(ex);
			}
		}
	}

	public void Dispose() {
		if (obj != null){
			if (obj != null) ((IDisposable)obj).Dispose();
		}
		
		obj = null;
	}

	public object Clone() {
		return new ArchivedFile((ArchivedFileObject)(obj.CloneObject()));
	}

	#if !WINCE && (!MONO || MONOHTTPLISTENER)
	[EditorBrowsable(EditorBrowsableState.Never)]
	#endif
	public string[] GetDescriptiveProps()
	{
		if ((object)obj is IDescriptiveObject){
			return ((IDescriptiveObject)(object)obj).GetDescriptiveProps();
		}else{
			return new string[0];
		}
	}

	#if !WINCE && (!MONO || MONOHTTPLISTENER)
	[EditorBrowsable(EditorBrowsableState.Never)]
	#endif
	public bool GetShouldSerialize()
	{
		return (object)obj is IDescriptiveObject && ((IDescriptiveObject)(object)obj).GetShouldSerialize();
	}
}
}
