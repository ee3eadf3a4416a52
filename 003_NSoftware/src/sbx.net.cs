/*
 * Holds shared helpers for the archive code: copying and encoding byte arrays, opening file and
 * memory streams, sending data to a file, a caller's stream or a returned array, and translating
 * between several sets of numeric status codes. It also defines typed list proxies over sbx200jp,
 * a collection wrapper that converts items through sbx200hm delegates, a comparer adapter, an
 * index-based enumerator over sbx200hp and a path comparer. CipherUtils maps cipher names to
 * numeric codes, back to names, and to key sizes. The integer constant classes list archive types,
 * actions, encryption types and data sources as consecutive values starting at 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

[sbx200jf("StringList", "string")]
public class StringListProxy : sbx200jp {
	#region properties
	[IndexerName("Strings")]
	public string this[int index] {
		get {
			return getString(index);
		}
	}
	public int Count {
		get {
			return getCount();
		}
	}
	#endregion
	#region methods
	protected internal string getString(int index) {
		string result = default;
		return result;
	}
	protected internal int getCount() {
		int result = default;
		return result;
	}
	/// <summary>
	/// Returns a new, separate StringListProxy typed as sbx200jp rather than a copy of this one.
	/// </summary>
	public override sbx200jp a() {
		sbx200jp result = new StringListProxy();
		return result;
	}
	public StringListProxy() : base() {
	}
	public override void cj() {
		base.cj();
	}
	#endregion
} // StringListProxy

[sbx200jf("ByteArrayList", "ByteArray")]
public class ByteArrayListProxy : sbx200jp {
	#region properties
	[IndexerName("ByteArrays")]
	public byte[] this[int index] {
		get {
			return getByteArray(index);
		}
	}
	public int Count {
		get {
			return getCount();
		}
	}
	#endregion
	#region methods
	protected internal byte[] getByteArray(int index) {
		byte[] result = default;
		return result;
	}
	protected internal int getCount() {
		int result = default;
		return result;
	}
	/// <summary>
	/// Returns a new, separate ByteArrayListProxy typed as sbx200jp, so callers holding only the
	/// base type can create another proxy of the same kind.
	/// </summary>
	public override sbx200jp a() {
		sbx200jp result = new ByteArrayListProxy();
		return result;
	}
	public ByteArrayListProxy() : base() {
	}
	public override void cj() {
		base.cj();
	}
	#endregion
} // ByteArrayListProxy

public class ByteArrayUtils {
	#region methods
	/// <summary>
	/// Allocates exactly count bytes and fills them from source starting at offset. It does no
	/// range checking itself, so callers must clamp offset and count first, as copyRange does.
	/// </summary>
	private static byte[] copy(byte[] source, int offset, int count) {
		byte[] result = new byte[count];
		PlatformUtils.arrayCopy(source, offset, result, 0, count);
		return result;
	}
	/// <summary>
	/// A null or zero-length source gives a new empty array, never null. Otherwise the result is a
	/// new array with the same bytes, so changing it does not affect the source.
	/// </summary>
	public static byte[] copyOf(byte[] source) {
		int length = source != null ? source.Length : 0;
		byte[] result;
		if (length == 0) {
			result = emptyBytes();
		} else {
			result = copy(source, 0, length);
		}
		return result;
	}
	/// <summary>
	/// Clamps the requested range into the source instead of throwing. For a 10-byte source, offset
	/// -3 becomes 0 and count 20 becomes 10, giving the whole array. Offset 12 becomes 10, then
	/// count is cut to 0, giving an empty array.
	/// </summary>
	public static byte[] copyRange(byte[] source, int offset, int count) {
		int length = source != null ? source.Length : 0;
		byte[] result;
		if (length == 0) {
			result = emptyBytes();
		} else {
			if (offset < 0) {
				offset = 0;
			} else if (offset > length) {
				offset = length;
			}
			if (count < 0) {
				count = 0;
			}
			// Runs after offset is clamped to [0, length], so length - offset is never negative
			// and count ends in [0, length - offset].
			if (count > length - offset) {
				count = length - offset;
			}
			result = copy(source, offset, count);
		}
		return result;
	}
	/// <summary>
	/// A null or empty encoding name selects UTF-8. Any failure is rethrown as sbx200n wrapping the
	/// original exception, including an encoding name the platform does not know or a null text.
	/// </summary>
	public static byte[] stringToBytes(string text, string encodingName) {
		try {
			int nameLength = encodingName != null ? encodingName.Length : 0;
			if (nameLength == 0) {
				return Encoding.UTF8.GetBytes(text);
			} else {
				return Encoding.GetEncoding(encodingName).GetBytes(text);
			}
		} catch (Exception error) {
			throw new sbx200n(error);
		}
	}
	public static byte[] emptyBytes() {
		byte[] result = new byte[0];
		return result;
	}
	public ByteArrayUtils() : base() {
	}
	#endregion
} // ByteArrayUtils

public class PlatformUtils {
	#region methods
	/// <summary>
	/// Array.Copy handles overlapping ranges within the same array correctly, and throws if either
	/// range runs past its array.
	/// </summary>
	public static void arrayCopy(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int count) {
		Array.Copy(source, sourceIndex, destination, destinationIndex, count);
	}
	/// <summary>
	/// The timeout is in milliseconds. The caller must already hold the lock on lockObject, or
	/// Monitor.Wait throws. The bool from Monitor.Wait is discarded, so the caller cannot tell a
	/// pulse from a timeout.
	/// </summary>
	public static void monitorWait(object lockObject, int timeout) {
		Monitor.Wait(lockObject, timeout);
	}
	public PlatformUtils() : base() {
	}
	#endregion
} // PlatformUtils

/// <summary>
/// Presents source as a read-only ICollection whose items pass through converter when enumerated or
/// copied. Count, IsSynchronized and SyncRoot come straight from source.
/// </summary>
public class ConvertingCollection : ICollection {
	#region fields
	private ICollection source;
	/// <summary>
	/// Stored by the constructor but not read by any code in this class.
	/// </summary>
	protected bool flag;
	protected internal sbx200hm converter;
	protected internal sbx200hm reverseConverter;
	#endregion
	#region methods
	/// <summary>
	/// A null item stays null without calling the converter, so converters never receive null.
	/// </summary>
	protected object convertItem(object item) {
		object result;
		if (item == null) {
			result = null;
		} else {
			result = converter.Invoke(item);
		}
		return result;
	}
	/// <summary>
	/// The reverse direction of convertItem, with the same null pass-through.
	/// </summary>
	protected object convertReverse(object item) {
		object result;
		if (item == null) {
			result = null;
		} else {
			result = reverseConverter.Invoke(item);
		}
		return result;
	}
	protected int getCount() {
		int result = source.Count;
		return result;
	}
	protected bool getIsSynchronized() {
		bool result = source.IsSynchronized;
		return result;
	}
	protected object getSyncRoot() {
		object result = source.SyncRoot;
		return result;
	}
	public ConvertingCollection(ICollection source, sbx200hm converter, sbx200hm reverseConverter, bool flag) {
		this.source = source;
		this.converter = converter;
		this.reverseConverter = reverseConverter;
		this.flag = flag;
	}
	/// <summary>
	/// Copies converted items into arr starting at index, stopping when the source ends or arr is
	/// full. Extra source items are dropped without an error.
	/// </summary>
	public void CopyTo(Array arr, int index) {
		IEnumerator enumerator = source.GetEnumerator();
		while (enumerator.MoveNext() && index < arr.Length) {
			arr.SetValue(convertItem(enumerator.Current), index);
			index++;
		}
	}
	public IEnumerator GetEnumerator() {
		// Enumeration goes through sbx200hn with the forward converter only; reverseConverter is
		// not used here.
		IEnumerator result = new sbx200hn(source.GetEnumerator(), converter);
		return result;
	}
	/// <summary>
	/// Number of elements in the collection
	/// </summary>
	public int Count {
		get {
			return getCount();
		}
	}
	/// <summary>
	/// Determines whether access to the underlying collection is synchronized (thread safe).
	/// </summary>
	public bool IsSynchronized {
		get {
			return getIsSynchronized();
		}
	}
	/// <summary>
	/// Gets an object that can be used to synchronize access to the underlying collection.
	/// </summary>
	public object SyncRoot {
		get {
			return getSyncRoot();
		}
	}
	#endregion
} // ConvertingCollection

/// <summary>
/// Presents either a non-generic IComparer or an IComparer&lt;object&gt; as
/// IComparer&lt;object&gt;. A non-generic comparer, when set, takes precedence in Compare.
/// </summary>
internal class ComparerAdapter : IComparer<object> {
	protected IComparer comparer;
	protected IComparer<object> genericComparer;
	public ComparerAdapter() : base() {
		this.comparer = null;
		this.genericComparer = null;
	}
	public void setComparer(IComparer value) {
		comparer = value;
	}
	/// <summary>
	/// Only comparers that also implement IComparer&lt;object&gt; can be stored. For any other
	/// value, sbx200jo.x is called with a message, and the as-cast would leave genericComparer
	/// null.
	/// </summary>
	public void setGenericComparer<T>(IComparer<T> value) {
		if (!(value is IComparer<object>)) {
			sbx200jo.x("Only IComparer<Object> parameter is supported");
		}
		genericComparer = value as IComparer<object>;
	}
	public int Compare(object X, object Y) {
		int result;
		if (comparer != null) {
			result = comparer.Compare(X, Y);
		} else {
			result = genericComparer.Compare(X, Y);
		}
		return result;
	}
} // ComparerAdapter

/// <summary>
/// Walks an sbx200hp by index. position starts at -1, so the first MoveNext moves to item 0.
/// </summary>
public class ListEnumerator : IEnumerator {
	#region fields
	protected internal sbx200hp list;
	protected internal int position;
	#endregion
	#region methods
	/// <summary>
	/// Past the end it returns null instead of throwing.
	/// </summary>
	protected object getCurrent() {
		object result;
		if (position < list.Count) {
			result = list[position];
		} else {
			result = null;
		}
		return result;
	}
	public ListEnumerator(sbx200hp list) {
		this.list = list;
		position = -1;
	}
	public void Reset() {
		position = -1;
	}
	/// <summary>
	/// Increments before checking, so after the last item each further call keeps returning false
	/// while position grows.
	/// </summary>
	public bool MoveNext() {
		position++;
		bool result = position < list.Count;
		return result;
	}
	public object Current {
		get {
			return getCurrent();
		}
	}
	#endregion
} // ListEnumerator

public class EmptyType {
	#region methods
	public EmptyType() : base() {
	}
	#endregion
} // EmptyType

public class ErrorCodeConstants {
	#region consts
	public const int Code1 = 40894465;
	public const int Code2 = 40894466;
	public const int Code3 = 40894467;
	public const int Code4 = 40894468;
	public const int Code5 = 40894469;
	public const int Code6 = 40894470;
	public const int Code7 = 40894471;
	public const int Code8 = 40894472;
	public const int Code9 = 40894473;
	public const int Code10 = 40894474;
	public const int Code11 = 40894475;
	public const int Code12 = 40894476;
	public const int Code13 = 40894477;
	public const int Code14 = 40894478;
	public const int Code15 = 40894479;
	public const int Code16 = 40894480;
	#endregion
	#region methods
	public ErrorCodeConstants() : base() {
	}
	#endregion
} // ErrorCodeConstants

public class ResultCodeConstants {
	#region consts
	public const int Code1 = 8704;
	public const int Code2 = 8705;
	public const int Code3 = 8706;
	public const int Code4 = 8707;
	public const int Code5 = 8708;
	public const int Code6 = 8709;
	#endregion
	#region methods
	public ResultCodeConstants() : base() {
	}
	#endregion
} // ResultCodeConstants

/// <summary>
/// The sbx200jk attribute tags each constant set with a name. The values are sequential from 0.
/// </summary>
[sbx200jk("ArchiveTypeEnum")]
public class ArchiveTypeConstants {
	#region consts
	public const int atZip = 0;
	public const int at7z = 1;
	public const int atTar = 2;
	public const int atGZip = 3;
	public const int atYenc = 4;
	public const int atXXencode = 5;
	public const int atUuencode = 6;
	#endregion
	#region methods
	public ArchiveTypeConstants() : base() {
	}
	#endregion
} // ArchiveTypeConstants

[sbx200jk("FileDataSource")]
public class FileDataSourceConstants {
	#region consts
	public const int fdStream = 0;
	public const int fdFile = 1;
	public const int fdBuffer = 2;
	#endregion
	#region methods
	public FileDataSourceConstants() : base() {
	}
	#endregion
} // FileDataSourceConstants

[sbx200jk("ArchiveActionType")]
public class ArchiveActionTypeConstants {
	#region consts
	public const int atNone = 0;
	public const int atAdd = 1;
	public const int atUpdate = 2;
	public const int atDelete = 3;
	public const int atExtract = 4;
	public const int atList = 5;
	#endregion
	#region methods
	public ArchiveActionTypeConstants() : base() {
	}
	#endregion
} // ArchiveActionTypeConstants

[sbx200jk("ArchiveEncryptionType")]
public class ArchiveEncryptionTypeConstants {
	#region consts
	public const int aetNone = 0;
	public const int aetPKWare = 1;
	public const int aetAES128 = 2;
	public const int aetAES192 = 3;
	public const int aetAES256 = 4;
	#endregion
	#region methods
	public ArchiveEncryptionTypeConstants() : base() {
	}
	#endregion
} // ArchiveEncryptionTypeConstants

public class CipherUtils {
	#region methods
	/// <summary>
	/// Matches case-insensitively either the name returned by sbx200jo.a for a code, or one or more
	/// literal aliases. For example, "3des168" and "3DES" both give 26115. Names that match nothing
	/// give 65535.
	/// </summary>
	public static uint getAlgorithmByName(string name) {
		uint result;
		if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26113), true) || SBStrUtils.__Global.StringEquals(name, "DES", true)) {
			result = 26113;
		} else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26115), true) || SBStrUtils.__Global.StringEquals(name, "3DES168", true) || SBStrUtils.__Global.StringEquals(name, "3DES", true)) {
			result = 26115;
		} else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26121), true) || SBStrUtils.__Global.StringEquals(name, "3DES112", true)) {
			result = 26121;
		} else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26126), true) || SBStrUtils.__Global.StringEquals(name, "AES128", true)) {
			result = 26126;
		} else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26127), true) || SBStrUtils.__Global.StringEquals(name, "AES192", true)) {
			result = 26127;
		} else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26128), true) || SBStrUtils.__Global.StringEquals(name, "AES256", true)) {
			result = 26128;
		} else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26370), true) || SBStrUtils.__Global.StringEquals(name, "RC2", true)) {
			result = 26370;
		} else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26400), true) || SBStrUtils.__Global.StringEquals(name, "BLOWFISH", true)) {
			result = 26400;
		} else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26401), true) || SBStrUtils.__Global.StringEquals(name, "TWOFISH", true)) {
			result = 26401;
		} else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(26625), true) || SBStrUtils.__Global.StringEquals(name, "RC4", true)) {
			result = 26625;
		} else {
			result = 65535;
		}
		return result;
	}
	/// <summary>
	/// Both 26114 and 26370 give "RC2", and getAlgorithmByName("RC2") returns 26370, so 26114 does
	/// not survive a name round trip. Unlisted codes give "Unknown".
	/// </summary>
	public static string getAlgorithmName(uint algorithm) {
		string result;
		switch (algorithm) {
		case 26113:
			result = "DES";
			break;
		case 26114:
			result = "RC2";
			break;
		case 26115:
			result = "3DES";
			break;
		case 26121:
			result = "3DES112";
			break;
		case 26126:
			result = "AES128";
			break;
		case 26127:
			result = "AES192";
			break;
		case 26128:
			result = "AES256";
			break;
		case 26370:
			result = "RC2";
			break;
		case 26400:
			result = "BLOWFISH";
			break;
		case 26401:
			result = "TWOFISH";
			break;
		case 26625:
			result = "RC4";
			break;
		default:
			result = "Unknown";
			break;
		}
		return result;
	}
	/// <summary>
	/// Key length in bits for each code. Codes not listed give 0.
	/// </summary>
	public static uint getKeyBits(uint algorithm) {
		uint result;
		switch (algorithm) {
		case 26113:
			result = 64;
			break;
		case 26114:
			result = 64;
			break;
		case 26115:
			result = 192;
			break;
		case 26121:
			result = 128;
			break;
		case 26126:
			result = 128;
			break;
		case 26127:
			result = 192;
			break;
		case 26128:
			result = 256;
			break;
		case 26370:
			result = 64;
			break;
		case 26400:
			result = 128;
			break;
		case 26401:
			result = 128;
			break;
		case 26625:
			result = 64;
			break;
		default:
			result = 0;
			break;
		}
		return result;
	}
	/// <summary>
	/// Lengths are compared first, treating null as length 0, so null and an empty array count as
	/// equal. When the lengths match and are non-zero, both arrays are non-null and are compared
	/// byte by byte.
	/// </summary>
	public static bool compareBytes(byte[] first, byte[] second) {
		int firstLength = first != null ? first.Length : 0;
		int secondLength = second != null ? second.Length : 0;
		if (firstLength != secondLength) {
			return false;
		}
		if (first != null) {
			for (int i = 0; i < first.Length; i++) {
				if (first[i] != second[i]) {
					return false;
				}
			}
		}
		return true;
	}
	public CipherUtils() : base() {
	}
	#endregion
} // CipherUtils

internal class PathDescendingComparer : IComparer {
	/// <summary>
	/// Swaps the arguments to CompareOrdinal, which gives descending ordinal order of Path. For
	/// example, "a/b" sorts before "a", because "a" is a prefix of "a/b".
	/// </summary>
	public int Compare(object Item1, object Item2) {
		sbx200hq first = Item1 as sbx200hq;
		sbx200hq second = Item2 as sbx200hq;
		int result = string.CompareOrdinal(second.Path, first.Path);
		return result;
	}
	public PathDescendingComparer() : base() {
	}
} // PathDescendingComparer

public partial class StreamUtils {
	#region methods
	/// <summary>
	/// Opens an existing file read-only. FileShare.Read lets other readers open the file at the
	/// same time but blocks writers.
	/// </summary>
	public static Stream openRead(string path) {
		Stream result = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		return result;
	}
	/// <summary>
	/// FileMode.Create makes a new file or truncates an existing one to zero length.
	/// </summary>
	public static Stream createWrite(string path) {
		Stream result = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
		return result;
	}
	public static Stream createReadWrite(string path) {
		Stream result = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
		return result;
	}
	public static Stream openReadWrite(string path) {
		Stream result = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
		return result;
	}
	/// <summary>
	/// Copies the slice into a growable MemoryStream and rewinds it, so later changes to data do
	/// not show in the stream.
	/// </summary>
	public static Stream byteStreamArr(byte[] data, int offset, int count) {
		Stream result = new MemoryStream();
		result.Write(data, offset, count);
		result.Position = 0;
		return result;
	}
	/// <summary>
	/// A null array gives an empty stream at position 0.
	/// </summary>
	public static Stream byteStream(byte[] data) {
		Stream result = new MemoryStream();
		if (data != null) {
			result.Write(data, 0, data.Length);
		}
		result.Position = 0;
		return result;
	}
	public static Stream byteStreamWrap(byte[] data) {
		Stream result = byteStream(data);
		return result;
	}
	/// <summary>
	/// A null stream gives the result of sbx200jo.h(). Otherwise the stream is rewound to 0 and
	/// read in a single Read call into a buffer sized from Length cast to int, so the stream must
	/// support seeking and Length.
	/// </summary>
	public static byte[] readStream(Stream stream) {
		byte[] result = null;
		if (stream == null) {
			result = sbx200jo.h();
		} else {
			stream.Position = 0;
			result = sbx200jo.a(result, (int) stream.Length);
			stream.Read(result, 0, result != null ? result.Length : 0);
		}
		return result;
	}
	public static byte[] readAll(Stream stream) {
		byte[] result = readStream(stream);
		return result;
	}
	/// <summary>
	/// The stream is passed to sbx200jo.a in the finally block, so that runs even if reading
	/// throws.
	/// </summary>
	public static byte[] fileBytes(string path) {
		Stream stream = openRead(path);
		try {
			return readStream(stream);
		} finally {
			object disposable = stream;
			sbx200jo.a(ref disposable);
		}
	}
	/// <summary>
	/// sbx200jo.b is called with an error code when a file name and a stream are both given. A file
	/// name takes precedence over a stream; with neither, the source's bytes are returned. With a
	/// file name the file is created or truncated even when size is 0.
	/// </summary>
	public static byte[] copyToOutput(Stream source, string outputFile, Stream outputStream, string extra) {
		byte[] result = sbx200jo.h();
		if (!sbx200jo.y(outputFile) && outputStream != null) {
			sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
		}
		long size;
		if (source != null) {
			size = SBStreams.__Global.StreamSize(source);
		} else {
			size = 0;
		}
		if (!sbx200jo.y(outputFile)) {
			Stream output = createWrite(outputFile);
			try {
				if (size > 0) {
					// The copy length comes from StreamSize taken above. The last argument is
					// false here and true for the caller's stream below.
					SBStreams.__Global.CopyStream(source, output, 0, size, false);
				}
			} finally {
				object disposable = output;
				sbx200jo.a(ref disposable);
			}
		} else if (outputStream != null) {
			if (size > 0) {
				SBStreams.__Global.CopyStream(source, outputStream, 0, size, true);
			}
		} else if (size > 0) {
			result = readStream(source);
		}
		return result;
	}
	/// <summary>
	/// Works like copyToOutput but writes data from memory. With neither target, the result comes
	/// from sbx200jo.a(data), and an empty or null data still creates or truncates the named file.
	/// </summary>
	public static byte[] writeToOutput(byte[] data, string outputFile, Stream outputStream, string extra) {
		byte[] result = sbx200jo.h();
		int length = data != null ? data.Length : 0;
		if (!sbx200jo.y(outputFile) && outputStream != null) {
			sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
		}
		if (!sbx200jo.y(outputFile)) {
			Stream output = createWrite(outputFile);
			try {
				if (length > 0) {
					output.Write(data, 0, length);
				}
			} finally {
				object disposable = output;
				sbx200jo.a(ref disposable);
			}
		} else if (outputStream != null) {
			if (length > 0) {
				outputStream.Write(data, 0, length);
			}
		} else {
			result = sbx200jo.a(data);
		}
		return result;
	}
	/// <summary>
	/// Maps an error code to a status. Codes 2 and 10 both give 2, codes 20 and 23 both give 6, and
	/// any unlisted code gives 5. Because fromFileStatus(2) returns 2, an input of 10 does not
	/// round trip.
	/// </summary>
	public static int toFileStatus(int errorCode) {
		int result;
		switch (errorCode) {
		case 0:
			result = 1;
			break;
		case 1:
			result = 7;
			break;
		case 2:
		case 10:
			result = 2;
			break;
		case 3:
			result = 3;
			break;
		case 12:
			result = 4;
			break;
		case 20:
		case 23:
			result = 6;
			break;
		default:
			result = 5;
			break;
		}
		return result;
	}
	/// <summary>
	/// Partial inverse of toFileStatus. Status 5 gives 8 and any unlisted status gives 4, so a code
	/// that toFileStatus sent to 5 comes back as 8.
	/// </summary>
	public static int fromFileStatus(int status) {
		int result;
		switch (status) {
		case 1:
			result = 0;
			break;
		case 2:
			result = 2;
			break;
		case 3:
			result = 3;
			break;
		case 4:
			result = 12;
			break;
		case 5:
			result = 8;
			break;
		case 6:
			result = 23;
			break;
		case 7:
			result = 1;
			break;
		default:
			result = 4;
			break;
		}
		return result;
	}
	/// <summary>
	/// Status 1 and any unlisted status give no text.
	/// </summary>
	public static string fileStatusText(int status) {
		string result;
		switch (status) {
		case 1:
			result = "";
			break;
		case 2:
			result = "No such file";
			break;
		case 3:
			result = "Access denied";
			break;
		case 4:
			result = "Write protect";
			break;
		case 5:
			result = "Unsupported";
			break;
		case 6:
			result = "Invalid parameter";
			break;
		case 7:
			result = "Eof";
			break;
		default:
			result = "";
			break;
		}
		return result;
	}
	/// <summary>
	/// Codes 103426 and 103427 both give 2, and unlisted codes give 5. Going back through
	/// fromStatusCode turns 5 into 103474, so unlisted codes come back as 103474.
	/// </summary>
	public static int toStatusCode(int errorCode) {
		int result;
		switch (errorCode) {
		case 0:
			result = 1;
			break;
		case 103426:
		case 103427:
			result = 2;
			break;
		case 103429:
			result = 3;
			break;
		case 103443:
			result = 4;
			break;
		case 103511:
			result = 6;
			break;
		default:
			result = 5;
			break;
		}
		return result;
	}
	/// <summary>
	/// Unlisted status values give 104448.
	/// </summary>
	public static int fromStatusCode(int status) {
		int result;
		switch (status) {
		case 1:
			result = 0;
			break;
		case 2:
			result = 103426;
			break;
		case 3:
			result = 103429;
			break;
		case 4:
			result = 103443;
			break;
		case 5:
			result = 103474;
			break;
		case 6:
			result = 103511;
			break;
		default:
			result = 104448;
			break;
		}
		return result;
	}
	/// <summary>
	/// The only overload that can return normally: a null error is ignored. Otherwise it throws
	/// sbx200n wrapping error, with the code taken from sbx200me.c(error) and the message built by
	/// sbx200me.a with code 0 and the text from sbx200jo.i().
	/// </summary>
	public static void raise(Exception error) {
		if (error == null) {
			return;
		}
		throw new sbx200n(error, sbx200me.c(error), sbx200me.a(0, sbx200jo.i(), error));
	}
	public static void raise(Exception error, string message) {
		throw new sbx200n(error, sbx200me.c(error), sbx200me.a(0, message, error));
	}
	public static void raise(Exception error, string format, params object[] args) {
		throw new sbx200n(error, sbx200me.c(error), sbx200me.a(0, string.Format(format, args), error));
	}
	/// <summary>
	/// A code of 0 is replaced by the code derived from error, so the thrown code and the message
	/// builder see the same value.
	/// </summary>
	public static void raise(Exception error, int code, string message) {
		if (code == 0) {
			code = sbx200me.c(error);
		}
		throw new sbx200n(error, code, sbx200me.a(code, message, error));
	}
	/// <summary>
	/// Same as the overload above, but the message is formatted with string.Format first, so a
	/// malformed format string throws FormatException before sbx200n is created.
	/// </summary>
	public static void raise(Exception error, int code, string format, params object[] args) {
		if (code == 0) {
			code = sbx200me.c(error);
		}
		throw new sbx200n(error, code, sbx200me.a(code, string.Format(format, args), error));
	}
	public StreamUtils() : base() {
	}
	#endregion
} // StreamUtils
