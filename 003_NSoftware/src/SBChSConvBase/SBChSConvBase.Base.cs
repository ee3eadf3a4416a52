/*
 * Encodes Unicode code points into bytes through conversion tables, and holds the shared state for
 * the charset classes. TPlCharset defines the per-character contract and writes bytes into an
 * attached IPlConvBuffer. TPlTableCharset implements encoding with a table loaded from embedded
 * assembly resources. Loaded tables sit in one shared string list keyed by a resource ID built
 * from the charset name and class name; the list is created lazily, read without locking and
 * filled under a monitor. __Global keeps a registry of charset metaclasses, and every creation
 * goes through the metaclass's @new followed by InitOnCreate with a source code that decides how
 * much setup is done.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBConstants;
using SBLists;
using SBStringList;
using SBStrUtils;
using SBUtils;

namespace SBChSConvBase 
{

  /// <include file='CPPascalDocs/SBChSConvBase.TPlTableCharset.xml' path='doc/class[@name="TPlTableCharset"]/*'/>
  public partial class TPlTableCharset : TPlCharset
  {
    
    /// <summary>
    /// Table in use by this instance. It is set by InitOnCreate and reset to cNilConvTable by
    /// FinalizeCharset. CanConvert and ConvertFromUCS read it without checks, so InitOnCreate with
    /// source 0, 1 or 3 must run before either is called.
    /// </summary>
    private TPlConversionTable fTable;
    
    /// <summary>
    /// Looks up this charset's table by GetResID in the shared cache. On a miss it loads the table
    /// from the assembly's resources, parses it with MakeConversionTableFromStream and caches it.
    /// The unlocked lookup serves the common hit. The second lookup under the monitor stops two
    /// threads from both loading and adding the same ID.
    /// </summary>
    protected TPlConversionTable GetConversionTableFromResource()
    {
      Assembly AssemblyRef = null;
      ResourceManager ResourceManagerRef = null;
      Stream Stream = null;
      Object Table = null;
      int Idx = 0;
      String ResID = null;
      TPlConversionTable Result = default(TPlConversionTable);
      Result = __Global.cNilConvTable;
      // Makes sure the shared list exists before IndexOf is called on it. The returned reference
      // is dropped because the global field is read directly.
      TPlTableCharset.MetaClass.Instance.GetConversionTablesHashTable();
      ResID = this.GetResID();
      Idx = __Global.ConversionTablesHashTable.IndexOf(ResID);
      if (Idx >= 0) Table = (TPlConversionTable)__Global.ConversionTablesHashTable.get_Objects(Idx); else Table = null;
      if (Table == null)
      {
        // Locks on the list itself, the same object FinalizeCharset locks when it removes entries.
        System.Threading.Monitor.Enter(__Global.ConversionTablesHashTable);
        try
        {
          Idx = __Global.ConversionTablesHashTable.IndexOf(ResID);
          if (Idx >= 0) Table = (TPlConversionTable)__Global.ConversionTablesHashTable.get_Objects(Idx); else Table = null;
          if (Table == null)
          {
            AssemblyRef = typeof(TPlTableCharset).GetTypeInfo().Assembly;
            ResourceManagerRef = new ResourceManager(__Global.cBaseResNameSpace, AssemblyRef);
            try
            {
              // GetObject can throw, for example when the resource set is missing from the
              // assembly; the catch decides whether that exception propagates as is or is wrapped
              // as CHARSET_UNDEFINED.
              Stream = ResourceManagerRef.GetObject(ResID) as Stream;
            }
            catch (Exception E)
            {
              // When DefaultExceptionHandler returns true the original exception is rethrown
              // unchanged; otherwise it is wrapped with the resource ID in the message.
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) throw;
              else
              throw new ESecureBlackboxError(__Global.SB_CHS_ERROR_CHARSET_UNDEFINED, "Charset ID: \"" + ResID + "\" not defined in resource", E);
            }
            // A resource that exists but is not a Stream also lands here, because the as cast
            // yields null.
            if (Stream == null)
            throw new ESecureBlackboxError(__Global.SB_CHS_ERROR_CHARSET_UNDEFINED, "Charset ID: \"" + ResID + "\" not defined in resource");
            // Rewinds before the length check and the parse, so the table is read from its first
            // byte.
            Stream.Position = 0;
            // An empty resource returns the nil table without caching it, so each later call for
            // the same ID reads the resource again. The finally block still releases the monitor
            // on this early return.
            if (Stream.Length == 0)
            {
              Result = __Global.cNilConvTable;
              return Result;
            }
            Result = TPlTableCharset.MetaClass.Instance.MakeConversionTableFromStream(Stream);
            // Added only after parsing succeeds and while the lock is held; if parsing throws,
            // nothing is cached.
            __Global.ConversionTablesHashTable.AddObject(ResID, Result);
          }
          else Result = (TPlConversionTable)Table;
        }
        finally
        {System.Threading.Monitor.Exit(__Global.ConversionTablesHashTable);}
      }
      else Result = (TPlConversionTable)Table;
      return Result;
    }
    
    /// <summary>
    /// Reads only what is already cached: it never creates the list or loads a resource. It returns
    /// cNilConvTable when the list does not exist yet or has no entry for this ResID.
    /// InitOnCreate(3) uses it, so unregistering or finalizing never triggers a load.
    /// </summary>
    protected TPlConversionTable GetConversionTableFromCache()
    {
      int Idx = 0;
      String ResID = null;
      TPlConversionTable Result = default(TPlConversionTable);
      if (__Global.ConversionTablesHashTable == null)
      {
        Result = __Global.cNilConvTable;
        return Result;
      }
      ResID = this.GetResID();
      Idx = __Global.ConversionTablesHashTable.IndexOf(ResID);
      if (Idx >= 0) Result = (TPlConversionTable)__Global.ConversionTablesHashTable.get_Objects(Idx); else Result = __Global.cNilConvTable;
      return Result;
    }

    /// <summary>
    /// These static counterparts route through TPlTableCharset.MetaClass.Instance, so they agree
    /// with the metaclass's virtual methods. This one returns true through
    /// DoAllowTableSerializationData.
    /// </summary>
    protected internal static bool AllowSerializationData()
    {
      return DoAllowTableSerializationData(TPlTableCharset.MetaClass.Instance);
    }
    
    protected internal static TPlConversionTable MakeConversionTableFromStream(Stream Stream)
    {
      return hjr(TPlTableCharset.MetaClass.Instance, Stream);
    }
    
    /// <summary>
    /// Compares the scalar fields by value and the Pages and ToSingleByte arrays by reference.
    /// InitOnCreate uses it to detect the cNilConvTable sentinel, whose arrays are null.
    /// </summary>
    protected internal static bool IsEqualConversionTables(TPlConversionTable Tab1, TPlConversionTable Tab2)
    {
      return DoIsEqualConversionTables(TPlTableCharset.MetaClass.Instance, Tab1, Tab2);
    }
    
    protected internal virtual byte[] GetAdditionalFromUCS()
    {
      byte[] Result = null;
      SBUtils.__Global.SetLength(ref Result, 0);
      return Result;
    }
    
    /// <summary>
    /// Asks the metaclass's virtual AllowSerializationData. For TPlTableCharset that is true, so
    /// the table comes from resources; a metaclass that answers false gets cNilConvTable.
    /// </summary>
    protected internal virtual TPlConversionTable GetConversionTable()
    {
      TPlConversionTable Result = default(TPlConversionTable);
      if (TPlTableCharset.MetaClass.Instance.AllowSerializationData())
      Result = this.GetConversionTableFromResource();
      else Result = __Global.cNilConvTable;
      return Result;
    }
    
    /// <summary>
    /// Drops this charset's cached table, so the next GetConversionTableFromResource reloads it,
    /// and clears fTable on this instance only. It returns at once when the cache was never
    /// created.
    /// </summary>
    protected internal override void FinalizeCharset()
    {
      if (__Global.ConversionTablesHashTable == null)
      {
        return;
      }
      System.Threading.Monitor.Enter(__Global.ConversionTablesHashTable);
      try
      {
        String ResID = this.GetResID();
        __Global.ConversionTablesHashTable.Remove(ResID);
        fTable = __Global.cNilConvTable;
      }
      finally
      {System.Threading.Monitor.Exit(__Global.ConversionTablesHashTable);}
    }
    
    /// <summary>
    /// Source picks the setup. Sources 0 and 1 load the full table and build the back table when
    /// needed. Source 2 skips table work, since RegisterCharsetLibrary only reads metadata. Source
    /// 3 takes only what is cached; UnregisterCharset and FinalizeCharsets use it just before
    /// FinalizeCharset. CreateCharset passes 0.
    /// </summary>
    public override void InitOnCreate(int Source)
    {
      base.InitOnCreate(Source);
      if ((Source == 0) || (Source == 1))
      {
        fTable = this.GetConversionTable();
        // A charset whose table could not be obtained keeps the nil table and skips back-table
        // generation.
        if (TPlTableCharset.MetaClass.Instance.IsEqualConversionTables(fTable, __Global.cNilConvTable))
        return;
        // A table with pages but no back items gets GenerateBackTable before use; a table that
        // already has back items, or has no pages, is used as loaded.
        if ((fTable.BackItemsCount == 0) && (!(fTable.Pages == null)))
        this.GenerateBackTable();
      }
      else if (Source == 2)
      {
      }
      else if (Source == 3)
      fTable = this.GetConversionTableFromCache();
    }

    /// <summary>
    /// Creates new instance of TPlTableCharset
    /// </summary>
    public TPlTableCharset() : base()
    {
    }
    
    /// <summary>
    /// A code point is convertible only if it is at or below MaxDirectMapped, where it maps to
    /// itself plus fShift and must land in 0..255, or below BackItemsCount, where ToSingleByte
    /// holds its mapping. Example: MaxDirectMapped 127 and fShift 0 turn Char 65 into byte 65, so
    /// the result is true; with fShift -100 the byte would be -35, so it is false.
    /// </summary>
    public override bool CanConvert(uint Char)
    {
      bool Result = default(bool);
      Result = (Char < fTable.BackItemsCount) || (Char <= fTable.MaxDirectMapped);
      if (!Result)
      return Result;
      // With fewer than two pages, ToSingleByte has one entry per code point, nonzero when mapped.
      // Otherwise it has two entries per code point, the page index at offset 0 and the last byte
      // at offset 1, and either one being set means mapped.
      if (Char <= fTable.MaxDirectMapped)
      Result = (int)Char + fShift >= 0 && ((int)Char + fShift) <= 255;
      else if (fTable.PagesCount < 2)
      Result = fTable.ToSingleByte[(int)Char] != 0;
      else Result = (fTable.ToSingleByte[(int)Char * 2 + 0] > 0) || (fTable.ToSingleByte[(int)Char * 2 + 1] != 0);
      return Result;
    }
    
    /// <summary>
    /// Writes the encoded bytes of one code point into Buffer and returns the byte count, or -1
    /// when the code point has no mapping. Code point 0 is written as one byte even when
    /// MaxDirectMapped is lower.
    /// </summary>
    public override int ConvertFromUCS(uint Char)
    {
      byte[] Cur = null;
      byte[] Buf = null;
      int Page = default(int);
      TPlConversionPage PageRec = default(TPlConversionPage); 
      int Result = 0;
      SBUtils.__Global.SetLength(ref Cur, 1);
      SBUtils.__Global.SetLength(ref Buf, 32);
      if ((Char == 0) || (Char <= fTable.MaxDirectMapped))
      {
        Result = 1;
        // Direct mapping: the byte is the code point plus fShift, truncated to a byte.
        Cur[0] = (byte)(Char + fShift);
        Buffer.Put(Cur, 0, 1);
      }
      else if (Char < fTable.BackItemsCount)
      {
        Result = -1;
        if (fTable.PagesCount < 2)
        {
          // A zero entry marks an unmapped code point; Result stays -1 and nothing is written.
          Cur[0] = (byte)fTable.ToSingleByte[(int)Char];
          if (Cur[0] != 0)
          {
            Result = 1;
            Cur[0] = (byte)(Cur[0] + (byte)fShift);
            Buffer.Put(Cur, 0, 1);
          }
        }
        else
        {
          // Multi-byte sequences are stored as a chain. The code point's entry names its last byte
          // and the page it sits on, and each page records the byte and page before it. The loop
          // fills Buf backwards from index 31 until it meets page 0 or below with byte 0, so the
          // output comes out in order. Example: entry (page 3, 0x41), Pages[3] = (prior byte 0x82,
          // prior page 0) and Pages[0] = (0, 0) give 0x82 0x41 with fShift 0, and Result 2.
          Page = fTable.ToSingleByte[(int)Char * 2 + 0];
          Cur[0] = (byte)fTable.ToSingleByte[(int)Char * 2 + 1];
          Result = 0;
          while (!((Page <= 0) && (Cur[0] == 0)))
          {
            Result = Result + 1;
            Buf[32 - Result] = (byte)(Cur[0] + fShift);
            PageRec = fTable.Pages[Page];
            Cur[0] = (byte)PageRec.PriorPageChar;
            Page = PageRec.PriorPageIndex;
          }
          // An entry of page 0 and byte 0 never enters the loop and is reported as -1.
          if (Result > 0)
          Buffer.Put(Buf, 32 - Result, Result);
          else Result = -1;
        }
      }
      else Result = -1;
      SBUtils.__Global.ReleaseArray(ref Cur);
      SBUtils.__Global.ReleaseArray(ref Buf);
      return Result;
    }

    public override string GetClassNameStr()
    {
      string result = "TPlTableCharset";
      return result;
    }

    public override TPlCharset.MetaClass GetMetaClass() { return TPlTableCharset.MetaClass.Instance; }

    /// <summary>
    /// This true is what lets TPlTableCharset load tables, while the TPlCharset default from
    /// DoAllowSerializationData is false.
    /// </summary>
    protected internal static bool DoAllowTableSerializationData(TPlCharset.MetaClass a)
    {
      bool result = true;
      return result;
    }

    protected internal static bool DoIsEqualConversionTables(TPlTableCharset.MetaClass a, TPlConversionTable Tab1, TPlConversionTable Tab2)
    {
      bool result = Tab1.MaxDirectMapped == Tab2.MaxDirectMapped && Tab1.PagesCount == Tab2.PagesCount && Tab1.Pages == Tab2.Pages && Tab1.BackItemsCount == Tab2.BackItemsCount && Tab1.ToSingleByte == Tab2.ToSingleByte;
      return result;
    }

    /// <summary>
    /// Singleton standing for the TPlTableCharset class. Its virtual methods and the static
    /// wrappers call the same Do* helpers. Instance hides the base Instance with new, so the one
    /// you get depends on which class you name.
    /// </summary>
    public class MetaClass : TPlCharset.MetaClass
    {
      public new static readonly TPlTableCharset.MetaClass Instance;
      
      protected MetaClass() : base() {}
      
      static MetaClass()
      {
        Instance = new TPlTableCharset.MetaClass();
      }

      public override Type ActualType() { return typeof(TPlTableCharset); }

      protected internal override bool AllowSerializationData()
      {
        return TPlTableCharset.DoAllowTableSerializationData(this);
      }

      protected internal virtual TPlConversionTable MakeConversionTableFromStream(Stream Stream)
      {
        return TPlTableCharset.hjr(this, Stream);
      }

      protected internal virtual bool IsEqualConversionTables(TPlConversionTable Tab1, TPlConversionTable Tab2)
      {
        return TPlTableCharset.DoIsEqualConversionTables(this, Tab1, Tab2);
      }

      /// <summary>
      /// Lets CreateCharset and the registry loops create instances without knowing the concrete
      /// type; the caller follows it with InitOnCreate.
      /// </summary>
      public override object @new() { return new TPlTableCharset(); }
    }

  }

  /// <summary>
  /// Shared state for the charset classes: the metaclass registry, the lazily created table cache,
  /// the nil sentinels, error codes and Unicode constants.
  /// </summary>
  public class __Global
  {
    
    public const int ERROR_FACILITY_CHS = unchecked((int)0x00023000);
    
    public const int ERROR_CHS_ERROR_FLAG = unchecked((int)0x00000800);
    
    /// <summary>
    /// Each code adds the error flag, the facility and a number: 0x800 + 0x23000 + 1 = 0x23801
    /// here, and 0x23802 for CHARSET_UNDEFINED.
    /// </summary>
    public const int SB_CHS_ERROR_INVALID_INPUT_DATA = unchecked((int)(ERROR_CHS_ERROR_FLAG + ERROR_FACILITY_CHS + 0x0001));
    
    public const int SB_CHS_ERROR_CHARSET_UNDEFINED = unchecked((int)(ERROR_CHS_ERROR_FLAG + ERROR_FACILITY_CHS + 0x0002));
    
    public readonly static byte[] cNilHiBytes = new byte[0];
    
    public readonly static System.Collections.BitArray cNilPrefixes = new System.Collections.BitArray(256, false);
    
    /// <summary>
    /// Sentinel meaning no table. Methods return it when no table is available, and callers test
    /// for it with IsEqualConversionTables rather than against null.
    /// </summary>
    public readonly static TPlConversionTable cNilConvTable = new TPlConversionTable(0, 0, null, 0, null);
    
    public const string rsWriteError = "Stream write error";
    
    public const string rsReadError = "Stream read error";
    
    public static TCriticalSection BackGeneratorLock = new TCriticalSection();
    
    /// <summary>
    /// Table cache, with GetResID strings as keys and tables as objects. It stays null until
    /// DoGetConversionTablesHashTable first creates it and is freed by FinalizeCharsets, so readers
    /// that must not create it check for null first.
    /// </summary>
    internal static SBStringList.TElStringList ConversionTablesHashTable;
    
    internal const string rsAbstractNotImplemented = "Abstract Error: method \"{0}.{1}\" not implemented";
    internal static SBLists.ArrayList CharsetsList = new SBLists.ArrayList();
    /// <summary>
    /// Base name handed to ResourceManager; the resource names looked up inside it are GetResID
    /// strings.
    /// </summary>
    public const string cBaseResNameSpace = "MivaZo.SecureBlackbox.Unicode";

    /// <summary>
    /// Number of Unicode code points; ConvertBufferToUTF16 replaces any value at or above it with
    /// '?'.
    /// </summary>
    public const int UCS_Count = unchecked((int)0x110000);
    
    public const int UCSCharByteOrderLE32 = unchecked((int)0xFEFF);
    
    public const uint UCSCharByteOrderBE32 = unchecked((uint)0xFFFE0000);

    public const int UCSCharByteOrderLE16 = unchecked((int)0xFEFF);

    public const int UCSCharByteOrderBE16 = unchecked((int)0xFFFE);
    
    /// <summary>
    /// A decoded value equal to this consumes its source bytes in ConvertBufferToUTF16 but writes
    /// no char.
    /// </summary>
    public const int UCSCharIgnore = unchecked((int)0xFFFF);
    
    /// <summary>
    /// The Unicode replacement character, assigned to the out Char before the abstract decoding
    /// methods throw.
    /// </summary>
    public const int UCSCharIllegal = unchecked((int)0xFFFD);

    public const int SB_MAX_CHARACTER_LENGTH = 16;
    
    /// <summary>
    /// Adds a metaclass once; registering the same metaclass again is ignored.
    /// </summary>
    public static void RegisterCharset(TPlCharset.MetaClass CharsetClass)
    {
      if (CharsetsList == null)
      Initialize();
      if (CharsetsList.IndexOf(CharsetClass) >= 0)
      return;
      CharsetsList.Add(CharsetClass);
    }
    
    /// <summary>
    /// Builds a throwaway instance with source 3, so it picks up only an already cached table.
    /// FinalizeCharset then drops that cache entry before the metaclass leaves the list. A
    /// metaclass that was never registered is ignored.
    /// </summary>
    public static void UnregisterCharset(TPlCharset.MetaClass CharsetClass)
    {
      TPlCharset Cset = null;
      int Idx = 0;
      if (CharsetsList == null)
      return;
      Idx = CharsetsList.IndexOf(CharsetClass);
      if (Idx >= 0)
      {
        Cset = (CharsetsList[Idx] as TPlCharset.MetaClass).@new() as TPlCharset;
        Cset.InitOnCreate(3);
        Cset.FinalizeCharset();
        CharsetsList.RemoveAt(Idx);
      }
    }
    
    /// <summary>
    /// Reports each registered charset to RegistrationProc with its category, description, aliases,
    /// metaclass and CreateCharset as the factory. Instances are made with source 2, so no table is
    /// loaded just to read metadata. An exception from the metadata getters or the callback is
    /// swallowed and the loop moves on, including the AbstractError thrown by the base GetCategory.
    /// </summary>
    public static void RegisterCharsetLibrary(TCharsetLibraryRegProc RegistrationProc)
    {
      int Idx = 0;
      TPlCharset Cset = null;
      // The bound starts as the last index and is raised to Count for the do-while test; an empty
      // list gives -1 and the block is skipped.
      int stv0 = CharsetsList.Count - 1;
      Idx = 0;
      if (Idx <= stv0)
      {
        stv0 = stv0 + 1;
        do
        {
          Cset = (CharsetsList[Idx] as TPlCharset.MetaClass).@new() as TPlCharset;
          Cset.InitOnCreate(2);
          try
          {
            RegistrationProc((Cset).GetCategory(), (Cset).GetDescription(), (Cset).GetAliases(), CharsetsList[Idx] as TPlCharset.MetaClass, new TCharsetCreateProc(CreateCharset));
          }
          catch (Exception)
          {{}}
          Idx = Idx + 1;
        }
        while (!(Idx == stv0));
      }
    }
    
    /// <summary>
    /// Always throws an error naming the class and method, so the default return after each call in
    /// TPlCharset is never reached.
    /// </summary>
    public static void AbstractError(string ClassName, string Method)
    {
      throw new ESecureBlackboxError(String.Format(rsAbstractNotImplemented, new object[] {ClassName, Method}));
    }
    
    /// <summary>
    /// RunClassConstructor runs __Global's static initializers if they have not run yet, and does
    /// nothing if they have.
    /// </summary>
    public static void Initialize()
    {
      RuntimeHelpers.RunClassConstructor(typeof(__Global).TypeHandle);
    }
    
    /// <summary>
    /// Factory passed to library registration. It builds a fully set up instance with source 0, so
    /// the table is loaded, or returns null for a null handle.
    /// </summary>
    internal static IPlCharset CreateCharset(TPlCharset.MetaClass Handle)
    {
      TPlCharset NewCharset = null;
      IPlCharset Result = null;
      if (Handle != null)
      {
        NewCharset = Handle.@new() as TPlCharset;
        NewCharset.InitOnCreate(0);
        Result = NewCharset;
      }
      else Result = null;
      return Result;
    }

    /// <summary>
    /// These describe the two-entries-per-code-point layout of ToSingleByte and the 32-byte buffer
    /// that TPlTableCharset.CanConvert and ConvertFromUCS use as literal numbers.
    /// </summary>
    internal const int cToMultiByteSize = 2;
    internal const int cToMultiByte_Page_Offset = 0;
    internal const int cToMultiByte_Char_Offset = 1;
    internal const int CFUBufferSize = 32;
    internal static readonly TByteArrayConst ASCIIAdditionalFromUCS = (TByteArrayConst)"\u00A0\0 ¡\0!¢\0c¤\0$¥\0Y¦\0|©\0Cª\0a«\0<\u00AD\0-®\0R²\02³\03·\0.¸\0,¹\01º\0o»\0>À\0AÁ\0AÂ\0AÃ\0AÄ\0AÅ\0AÆ\0AÇ\0CÈ\0EÉ\0EÊ\0EË\0EÌ\0IÍ\0IÎ\0IÏ\0IÐ\0DÑ\0NÒ\0OÓ\0OÔ\0OÕ\0OÖ\0OØ\0OÙ\0UÚ\0UÛ\0UÜ\0UÝ\0Yà\0aá\0aâ\0aã\0aä\0aå\0aæ\0aç\0cè\0eé\0eê\0eë\0eì\0ií\0iî\0iï\0iñ\0nò\0oó\0oô\0oõ\0oö\0oø\0où\0uú\0uû\0uü\0uý\0yÿ\0y\0\u0001A\u0001\u0001a\u0002\u0001A\u0003\u0001a\u0004\u0001A\u0005\u0001a\u0006\u0001C\u0007\u0001c\u0008\u0001C\t\u0001c\n\u0001C\u000B\u0001c\u000C\u0001C\r\u0001c\u000E\u0001D\u000F\u0001d\u0010\u0001D\u0011\u0001d\u0012\u0001E\u0013\u0001e\u0014\u0001E\u0015\u0001e\u0016\u0001E\u0017\u0001e\u0018\u0001E\u0019\u0001e\u001A\u0001E\u001B\u0001e\u001C\u0001G\u001D\u0001g\u001E\u0001G\u001F\u0001g \u0001G!\u0001g\"\u0001G#\u0001g$\u0001H%\u0001h&\u0001H'\u0001h(\u0001I)\u0001i*\u0001I+\u0001i,\u0001I-\u0001i.\u0001I/\u0001i0\u0001I1\u0001i4\u0001J5\u0001j6\u0001K7\u0001k9\u0001L:\u0001l;\u0001L<\u0001l=\u0001L>\u0001lA\u0001LB\u0001lC\u0001ND\u0001nE\u0001NF\u0001nG\u0001NH\u0001nL\u0001OM\u0001oN\u0001OO\u0001oP\u0001OQ\u0001oR\u0001OS\u0001oT\u0001RU\u0001rV\u0001RW\u0001rX\u0001RY\u0001rZ\u0001S[\u0001s\\\u0001S]\u0001s^\u0001S_\u0001s`\u0001Sa\u0001sb\u0001Tc\u0001td\u0001Te\u0001tf\u0001Tg\u0001th\u0001Ui\u0001uj\u0001Uk\u0001ul\u0001Um\u0001un\u0001Uo\u0001up\u0001Uq\u0001ur\u0001Us\u0001ut\u0001Wu\u0001wv\u0001Yw\u0001yx\u0001Yy\u0001Zz\u0001z{\u0001Z|\u0001z}\u0001Z~\u0001z\u0080\u0001b\u0089\u0001D\u0091\u0001F\u0092\u0001f\u0097\u0001I\u009A\u0001l\u009F\u0001O\u00A0\u0001O¡\u0001o«\u0001t®\u0001T¯\u0001U°\u0001u¶\u0001zÍ\u0001AÎ\u0001aÏ\u0001IÐ\u0001iÑ\u0001OÒ\u0001oÓ\u0001UÔ\u0001uÕ\u0001UÖ\u0001u×\u0001UØ\u0001uÙ\u0001UÚ\u0001uÛ\u0001UÜ\u0001uÞ\u0001Aß\u0001aä\u0001Gå\u0001gæ\u0001Gç\u0001gè\u0001Ké\u0001kê\u0001Oë\u0001oì\u0001Oí\u0001oð\u0001ja\u0002g¹\u0002'º\u0002\"¼\u0002'Ä\u0002^Æ\u0002^È\u0002'Ë\u0002`Í\u0002_Ü\u0002~\0\u0003`\u0002\u0003^\u0003\u0003~\u000E\u0003\"1\u0003_2\u0003_\0  \u0001  \u0002  \u0003  \u0004  \u0005  \u0006  \u0010 -\u0011 -\u0013 -\u0014 -\u0018 '\u0019 '\u001A ,\u001C \"\u001D \"\u001E \"\" .& .2 '5 `9 <: >\"!T\u0001ÿ!\u0002ÿ\"\u0003ÿ#\u0004ÿ$\u0005ÿ%\u0006ÿ&\u0007ÿ'\u0008ÿ(\tÿ)\nÿ*\u000Bÿ+\u000Cÿ,\rÿ-\u000Eÿ.\u000Fÿ/\u0010ÿ0\u0011ÿ1\u0012ÿ2\u0013ÿ3\u0014ÿ4\u0015ÿ5\u0016ÿ6\u0017ÿ7\u0018ÿ8\u0019ÿ9\u001Aÿ:\u001Bÿ;\u001Cÿ<\u001Dÿ=\u001Eÿ> ÿ@!ÿA\"ÿB#ÿC$ÿD%ÿE&ÿF'ÿG(ÿH)ÿI*ÿJ+ÿK,ÿL-ÿM.ÿN/ÿO0ÿP1ÿQ2ÿR3ÿS4ÿT5ÿU6ÿV7ÿW8ÿX9ÿY:ÿZ;ÿ[<ÿ\\=ÿ]>ÿ^?ÿ_@ÿ`AÿaBÿbCÿcDÿdEÿeFÿfGÿgHÿhIÿiJÿjKÿkLÿlMÿmNÿnOÿoPÿpQÿqRÿrSÿsTÿtUÿuVÿvWÿwXÿxYÿyZÿz[ÿ{\\ÿ|]ÿ}^ÿ~";
    
    /// <summary>
    /// Finalizes and removes every registered charset from last to first, so RemoveAt never shifts
    /// an entry not yet visited, then frees the table cache. The cache goes last because
    /// FinalizeCharset removes entries from it.
    /// </summary>
    internal static void FinalizeCharsets()
    {
      int Idx = 0;
      TPlCharset Cset = null;
      int stv1 = 0;
      Idx = CharsetsList.Count - 1;
      if (Idx >= stv1)
      {
        stv1 = stv1 - 1;
        do
        {
          Cset = (CharsetsList[Idx] as TPlCharset.MetaClass).@new() as TPlCharset;
          Cset.InitOnCreate(3);
          Cset.FinalizeCharset();
          CharsetsList.RemoveAt(Idx);
          Idx = Idx - 1;
        }
        while (!(Idx == stv1));
      }
      if (ConversionTablesHashTable != null)
      {
        object tmp_ConversionTablesHashTable = ConversionTablesHashTable;
        SBUtils.__Global.FreeAndNil(ref tmp_ConversionTablesHashTable);
        ConversionTablesHashTable = (SBStringList.TElStringList)tmp_ConversionTablesHashTable;
      }
    }
    
    /// <summary>
    /// Replaces the lock and registry made by the field initializers with new objects and passes
    /// both to RegisterGlobalObject.
    /// </summary>
    internal static void InternalInitialize()
    {
      BackGeneratorLock = new TCriticalSection();
      CharsetsList = new SBLists.ArrayList();
      SBUtils.__Global.RegisterGlobalObject(BackGeneratorLock);
      SBUtils.__Global.RegisterGlobalObject(CharsetsList);
    }
    
    /// <summary>
    /// FinalizeCharsets needs CharsetsList, so the list is freed only after it. The object
    /// temporaries exist because FreeAndNil takes an object by ref while the fields have narrower
    /// types.
    /// </summary>
    internal static void InternalFinalize()
    {
      FinalizeCharsets();
      object tmp_CharsetsList = CharsetsList;
      SBUtils.__Global.FreeAndNil(ref tmp_CharsetsList);
      CharsetsList = (SBLists.ArrayList)tmp_CharsetsList;
      object tmp_BackGeneratorLock = BackGeneratorLock;
      SBUtils.__Global.FreeAndNil(ref tmp_BackGeneratorLock);
      BackGeneratorLock = (TCriticalSection)tmp_BackGeneratorLock;
    }
  }

  

  

  /// <include file='CPPascalDocs/SBChSConvBase.TPlCharset.xml' path='doc/class[@name="TPlCharset"]/*'/>
  public partial class TPlCharset : IPlCharset
  {
    /// <summary>
    /// Destination for encoded bytes, reached through Buffer. It must be set with SetBuffer before
    /// ConvertFromUCS or WriteString write to it; Reset alone checks for null.
    /// </summary>
    internal IPlConvBuffer fBuffer;
    
    /// <summary>
    /// Signed offset added to every byte that WriteString and TPlTableCharset write; with 0, bytes
    /// are written unchanged.
    /// </summary>
    internal int fShift;
    
    protected internal virtual void SetBuffer(IPlConvBuffer Value)
    {
      fBuffer = Value;
    }
    void IPlCharset.SetBuffer(IPlConvBuffer Value) { this.SetBuffer(Value); }
    
    protected internal virtual String GetAliases()
    {
      String Result = "";
      return Result;
    }
    String IPlCharset.GetAliases() { return this.GetAliases(); }
    
    /// <summary>
    /// '?' is code point 63; WriteDefaultChar encodes it through ConvertFromUCS.
    /// </summary>
    protected internal virtual uint GetDefaultChar()
    {
      uint Result = default(uint);
      Result = '?';
      return Result;
    }
    uint IPlCharset.GetDefaultChar() { return this.GetDefaultChar(); }
    
    protected internal virtual void Reset()
    {
      if (Buffer != null)
      Buffer.Clear(false);
    }
    void IPlCharset.Reset() { this.Reset(); }
    
    protected internal virtual void FinalizeCharset()
    {
    }

    /// <include file='CPPascalDocs/TPlCharset.xml' path='doc/method[@name="TPlCharset.GetResID"]/*'/>
    protected internal String GetResID()
    {
      // Example: aliases "ISO-8859-1,latin1" in TPlTableCharset give "ISO-8859-1:TPlTableCharset",
      // and a null or empty name gives "@:TPlTableCharset". The class-name part keeps two classes
      // with the same charset name apart in the table cache.
      string Name = GetName();
      if (Name?.Length > 0)
      Name = Name + ":" + this.GetClassNameStr();
      else Name = "@:" + this.GetClassNameStr();
      return Name;
    }
    
    /// <summary>
    /// ConvertFromUCS returns -1 for an unmapped character, which this cast turns into 0xFFFFFFFF;
    /// otherwise the value is the byte count.
    /// </summary>
    protected internal virtual uint WriteDefaultChar()
    {
      uint Result = (uint)ConvertFromUCS(GetDefaultChar());
      return Result;
    }
    uint IPlCharset.WriteDefaultChar() { return this.WriteDefaultChar(); }
    
    /// <summary>
    /// These hooks write nothing in the base class and report 0 bytes.
    /// </summary>
    protected internal virtual uint WriteFileHeader()
    {
      uint Result = 0;
      return Result;
    }
    uint IPlCharset.WriteFileHeader() { return this.WriteFileHeader(); }
    
    protected internal virtual uint WriteLineBegin()
    {
      uint Result = 0;
      return Result;
    }
    uint IPlCharset.WriteLineBegin() { return this.WriteLineBegin(); }
    
    protected internal virtual uint WriteLineEnd()
    {
      uint Result = 0;
      return Result;
    }
    uint IPlCharset.WriteLineEnd() { return this.WriteLineEnd(); }
    
    /// <summary>
    /// Writes each byte plus fShift one at a time and returns the input length; null input returns
    /// 0 and writes nothing.
    /// </summary>
    protected internal uint WriteString(byte[] Str)
    {
      int Ch = 0;
      byte[] Chr = new byte[1]; 
      int LenVar0 = Str != null ? ((System.Array)Str).Length : 0;
      uint Result = (uint)LenVar0;
      if (Result > 0)
      {
        int stv2 = (int)(Result-1);
        Ch = 0;
        if (Ch <= stv2)
        {
          stv2++;
          do
          {
            Chr[0] = (byte)(Str[Ch + 0] + fShift);
            Buffer.Put(Chr, 0, 1);
            Ch++;
          }
          while (!(Ch == stv2));
        }
      }
      return Result;
    }
    uint IPlCharset.WriteString(byte[] Str) { return this.WriteString(Str); }
    
    /// <summary>
    /// The setter goes through the virtual SetBuffer, so overrides see every assignment.
    /// </summary>
    protected internal IPlConvBuffer Buffer
    {
      get
      {
        return fBuffer;
      }
      set
      {
        SetBuffer(value);
      }
    }

    /// <summary>
    /// The static wrappers call the Do* helpers with TPlCharset.MetaClass.Instance, matching what
    /// the base metaclass's virtual methods return.
    /// </summary>
    protected internal static SBStringList.TElStringList GetConversionTablesHashTable()
    {
      return DoGetConversionTablesHashTable(TPlCharset.MetaClass.Instance);
    }

    protected internal static bool AllowSerializationData()
    {
      return DoAllowSerializationData(TPlCharset.MetaClass.Instance);
    }

    protected internal static int IntegerFromBytes(byte[] B, int iOffset)
    {
      return hjv(TPlCharset.MetaClass.Instance, B, iOffset);
    }
    
    /// <summary>
    /// Creates new instance of TPlCharset
    /// </summary>
    public TPlCharset() : base()
    {
    }
    
    /// <summary>
    /// The base setup does nothing for any source; TPlTableCharset.InitOnCreate gives the codes
    /// their meaning.
    /// </summary>
    public virtual void InitOnCreate(int Source)
    {
    }
    
    /// <summary>
    /// The base answer is true for every code point.
    /// </summary>
    public virtual bool CanConvert(uint Char)
    {
      bool Result = default(bool);
      Result = true;
      return Result;
    }
    
    /// <summary>
    /// Effectively abstract: AbstractError throws, so a usable subclass overrides this method and
    /// both decoding methods below.
    /// </summary>
    public virtual int ConvertFromUCS(uint Char)
    {
      __Global.AbstractError(this.GetType().Name, "ConvertFromUCS");
      int Result = 0;
      return Result;
    }
    
    public virtual int ConvertToUCS(Stream Stream, out uint Char)
    {
      Char = (uint)__Global.UCSCharIllegal;
      __Global.AbstractError(this.GetType().Name, "ConvertToUCS");
      int Result = 0;
      return Result;
    }
    
    public virtual int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
    {
      Char = (uint)__Global.UCSCharIllegal;
      __Global.AbstractError(this.GetType().Name, "ConvertBufferToUCS");
      int Result = 0;
      return Result;
    }
    
    /// <summary>
    /// Decodes bytes into UTF-16 at DstOffset, one code point per ConvertBufferToUCS call, and
    /// returns the source bytes consumed. DstCount is the free room on input and the chars written
    /// on output. Decoding stops when the source runs out, when ConvertBufferToUCS returns 0 or
    /// less, or when the next char does not fit; in the last case that code point's bytes are not
    /// counted, so the caller can pass them again.
    /// </summary>
    public int ConvertBufferToUTF16(byte[] SrcBuffer, int SrcOffset, int SrcCount, bool IsLastChunk, ref char[] DstBuffer, int DstOffset, ref int DstCount)
    {
      uint Char = default(uint); int Ret = default(int);  int tmpDstCount = 0;
      int Result = 0;
      if (SrcCount <= 0)
      {
        DstCount = 0;
        return Result;
      }
      tmpDstCount = 0;
      while (SrcCount > 0)
      {
        Ret = ConvertBufferToUCS(SrcBuffer, SrcOffset, SrcCount, IsLastChunk, out Char);
        if (Ret <= 0)
        break;
        Result = Result + Ret;
        SrcOffset = SrcOffset + Ret;
        SrcCount = SrcCount - Ret;
        if (Char != __Global.UCSCharIgnore)
        {
          // Values beyond the Unicode range are written as '?'.
          if (Char >= __Global.UCS_Count)
          Char = '?'; /* custom char: '?' */
          if (Char > 0xFFFF)
          {
            // A supplementary code point needs two chars; if only one slot is left it is not
            // split, and its source bytes are taken back out of the result so nothing is lost.
            if (tmpDstCount + 2 > DstCount)
            {
              Result = Result - Ret;
              break;
            }
            // Surrogate split. Example: 0x1F600 - 0x10000 = 0xF600. Its high ten bits are 0x3D,
            // giving 0xD83D, and its low ten bits are 0x200, giving 0xDE00.
            Char = Char - 0x00010000;
            DstBuffer[DstOffset] = (char)(((ushort)((ushort)((Char >> 10) & 0x3FF) | 0xD800)));
            DstBuffer[DstOffset + 1] = (char)(((ushort)((ushort)(Char & 0x3FF) | 0xDC00)));
            DstOffset = DstOffset + 2;
            tmpDstCount = tmpDstCount + 2;
          }
          else
          {
            if (tmpDstCount + 1 > DstCount)
            {
              Result = Result - Ret;
              break;
            }
            DstBuffer[DstOffset] = (char)(((ushort)(Char)));
            DstOffset = DstOffset + 1;
            tmpDstCount = tmpDstCount + 1;
          }
        }
      }
      DstCount = tmpDstCount;
      return Result;
    }
    
    public virtual string GetCategory()
    {
      __Global.AbstractError(this.GetType().Name, "GetCategory");
      string Result = "";
      return Result;
    }
    
    public virtual String GetDescription()
    {
      String Result = "";
      return Result;
    }
    
    /// <summary>
    /// The name is the first alias, cut at the first comma: "a,b" gives "a", and an alias string
    /// without a comma is returned whole.
    /// </summary>
    public virtual String GetName()
    {
      String Result = GetAliases();
      int DelPos = SBStrUtils.__Global.StringIndexOf(Result, ',');
      if (DelPos >= 0)
      Result = SBStrUtils.__Global.StringSubstring(Result, 0, DelPos-0);
      return Result;
    }
    
    public virtual String GetClassNameStr()
    {
      String Result = "TPlCharset";
      return Result;
    }

    public virtual TPlCharset.MetaClass GetMetaClass() { return TPlCharset.MetaClass.Instance; }

    /// <summary>
    /// Double-checked lazy creation of the shared table cache. The lock is
    /// TPlTableCharset.MetaClass.Instance rather than the list, because the list may not exist yet.
    /// </summary>
    protected internal static SBStringList.TElStringList DoGetConversionTablesHashTable(TPlCharset.MetaClass a)
    {

      if (__Global.ConversionTablesHashTable == null)
      {
        System.Threading.Monitor.Enter(TPlTableCharset.MetaClass.Instance);
        try
        {
          if (__Global.ConversionTablesHashTable == null)
              __Global.ConversionTablesHashTable = new TElStringList();
        }
        finally
        {System.Threading.Monitor.Exit(TPlTableCharset.MetaClass.Instance);}
      }
      TElStringList result = __Global.ConversionTablesHashTable;
      return result;
    }

    /// <summary>
    /// False for the base class; TPlTableCharset's metaclass overrides AllowSerializationData to
    /// return true.
    /// </summary>
    protected internal static bool DoAllowSerializationData(TPlCharset.MetaClass a)
    {
      bool result = false;
      return result;
    }

    public class MetaClass
    {
      public static readonly TPlCharset.MetaClass Instance;
      
      protected MetaClass() { }
      
      static MetaClass()
      {
        Instance = new TPlCharset.MetaClass();
      }

      public virtual Type ActualType() { return typeof(TPlCharset); }

      protected internal virtual SBStringList.TElStringList GetConversionTablesHashTable()
      {
        return TPlCharset.DoGetConversionTablesHashTable(this);
      }

      protected internal virtual bool AllowSerializationData()
      {
        return TPlCharset.DoAllowSerializationData(this);
      }

      protected internal virtual int IntegerFromBytes(byte[] B, int iOffset)
      {
        return TPlCharset.hjv(this, B, iOffset);
      }

      public virtual object @new() { return new TPlCharset(); }
    }
  }


}
