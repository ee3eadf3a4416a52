// Stand-in for the macOS API: the keychain, kept in a file in the user's home (~/.macos-standin/keychain.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Foundation;

namespace Security
{
    public enum SecStatusCode
    {
        Success = 0,
        IO = -36,
        Param = -50,
        NotAvailable = -25291,
        ReadOnly = -25292,
        AuthFailed = -25293,
        DuplicateItem = -25299,
        ItemNotFound = -25300,
        Decode = -26275,
    }

    public enum SecKind
    {
        GenericPassword,
        Certificate,
        Identity,
    }

    public enum SecAccessible
    {
        WhenUnlocked = 0,
    }

    [Flags]
    public enum SecAccessControlCreateFlags : long
    {
        UserPresence = 1 << 0,
    }

    public class SecAccessControl
    {
        public SecAccessControl(SecAccessible accessible, SecAccessControlCreateFlags flags)
        {
            Accessible = accessible;
            Flags = flags;
        }

        internal SecAccessible Accessible { get; }

        internal SecAccessControlCreateFlags Flags { get; }
    }

    public class SecRecord
    {
        public SecRecord(SecKind secKind)
        {
            Kind = secKind;
        }

        internal SecKind Kind { get; }

        public string Label { get; set; }

        public NSData ValueData { get; set; }

        public SecAccessControl AccessControl { get; set; }
    }

    public static class SecKeyChain
    {
        /// <summary>The first item of the record's kind whose given attributes (label) match.</summary>
        public static SecRecord QueryAsRecord(SecRecord query, out SecStatusCode result)
        {
            if (query == null)
            {
                result = SecStatusCode.Param;
                return null;
            }
            var items = Keychain.Load(out result);
            if (items == null)
                return null;
            var item = items.FirstOrDefault(i => i.Matches(query));
            if (item == null)
            {
                result = SecStatusCode.ItemNotFound;
                return null;
            }
            result = SecStatusCode.Success;
            return item.ToRecord();
        }

        /// <summary>Adds the item; an item of the same kind and label is a duplicate.</summary>
        public static SecStatusCode Add(SecRecord record)
        {
            if (record == null)
                return SecStatusCode.Param;
            return Keychain.Update(items =>
            {
                if (items.Any(i => i.Matches(record)))
                    return SecStatusCode.DuplicateItem;
                items.Add(Keychain.Item.From(record));
                return SecStatusCode.Success;
            });
        }
    }

    /// <summary>The keychain file: a JSON list of items, read and written whole under a lock file.</summary>
    internal static class Keychain
    {
        internal sealed class Item
        {
            public string Kind { get; set; }
            public string Label { get; set; }
            public string ValueData { get; set; }
            public string Accessible { get; set; }
            public long AccessFlags { get; set; }
            public string Certificate { get; set; }
            public string PrivateKey { get; set; }
            public bool Exportable { get; set; }

            internal bool Matches(SecRecord query)
            {
                return Kind == query.Kind.ToString() && (query.Label == null || Label == query.Label);
            }

            internal SecRecord ToRecord()
            {
                var kind = (SecKind)Enum.Parse(typeof(SecKind), Kind);
                var record = new SecRecord(kind) { Label = Label };
                if (ValueData != null)
                    record.ValueData = NSData.FromArray(Convert.FromBase64String(ValueData));
                if (Accessible != null)
                    record.AccessControl = new SecAccessControl((SecAccessible)Enum.Parse(typeof(SecAccessible), Accessible), (SecAccessControlCreateFlags)AccessFlags);
                return record;
            }

            internal static Item From(SecRecord record)
            {
                return new Item
                {
                    Kind = record.Kind.ToString(),
                    Label = record.Label,
                    ValueData = record.ValueData == null ? null : Convert.ToBase64String(record.ValueData.ToArray()),
                    Accessible = record.AccessControl?.Accessible.ToString(),
                    AccessFlags = (long)(record.AccessControl?.Flags ?? 0),
                };
            }
        }

        static readonly object sync = new object();

        static string FilePath => Path.Combine(AppKit.StandInHome.Path, "keychain.json");

        internal static List<Item> Load(out SecStatusCode status)
        {
            lock (sync)
            {
                try
                {
                    using (Lock())
                    {
                        status = SecStatusCode.Success;
                        return Read();
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
                {
                    status = Status(ex, SecStatusCode.NotAvailable);
                    return null;
                }
            }
        }

        /// <summary>An unreadable or unwritable keychain file gives a status, as the keychain services do.</summary>
        static SecStatusCode Status(Exception ex, SecStatusCode accessDenied)
        {
            if (ex is JsonException)
                return SecStatusCode.Decode;
            if (ex is UnauthorizedAccessException)
                return accessDenied;
            return SecStatusCode.IO;
        }

        internal static SecStatusCode Update(Func<List<Item>, SecStatusCode> change)
        {
            lock (sync)
            {
                try
                {
                    return Change(change);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
                {
                    return Status(ex, SecStatusCode.ReadOnly);
                }
            }
        }

        static SecStatusCode Change(Func<List<Item>, SecStatusCode> change)
        {
            using (Lock())
            {
                var items = Read();
                var status = change(items);
                if (status == SecStatusCode.Success)
                {
                    var tmp = FilePath + ".tmp";
                    File.WriteAllText(tmp, JsonSerializer.Serialize(items, new JsonSerializerOptions { WriteIndented = true }));
                    File.SetUnixFileMode(tmp, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                    File.Move(tmp, FilePath, true);
                }
                return status;
            }
        }

        static List<Item> Read()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Item>>(File.ReadAllText(FilePath)) ?? new List<Item>() : new List<Item>();
        }

        /// <summary>Keeps other stand-in processes of the user out while the file is read or written.</summary>
        static FileStream Lock()
        {
            var path = FilePath + ".lock";
            for (int i = 0; ; i++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (i < 100)
                {
                    System.Threading.Thread.Sleep(20);
                }
            }
        }

        /// <summary>A certificate (and its private key, if it has one) as an identity item; the same certificate twice is a duplicate.</summary>
        internal static SecStatusCode AddIdentity(X509Certificate2 cert, bool exportable)
        {
            string key = null;
            if (cert.HasPrivateKey)
            {
                AsymmetricAlgorithm k = (AsymmetricAlgorithm)cert.GetRSAPrivateKey() ?? (AsymmetricAlgorithm)cert.GetECDsaPrivateKey() ?? cert.GetDSAPrivateKey();
                key = k == null ? null : Convert.ToBase64String(k.ExportPkcs8PrivateKey());
            }
            var item = new Item
            {
                Kind = (key != null ? SecKind.Identity : SecKind.Certificate).ToString(),
                Label = cert.GetNameInfo(X509NameType.SimpleName, false),
                Certificate = Convert.ToBase64String(cert.RawData),
                PrivateKey = key,
                Exportable = exportable,
            };
            return Update(items =>
            {
                if (items.Any(i => i.Certificate == item.Certificate))
                    return SecStatusCode.DuplicateItem;
                items.Add(item);
                return SecStatusCode.Success;
            });
        }
    }
}
