// Stand-in for the macOS API: NSString, NSData, NSArray, NSDictionary, NSUrl and the small Foundation value types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ObjCRuntime;

namespace Foundation
{
    public enum NSStringEncoding : ulong
    {
        UTF8 = 4,
    }

    public class NSString : NSObject
    {
        readonly string value;

        public NSString(string str)
        {
            value = str ?? throw new ArgumentNullException(nameof(str));
        }

        public static implicit operator string(NSString str)
        {
            return str?.value;
        }

        /// <summary>The path without its last component: "/a/b.app/" gives "/a"; "/a" gives "/".</summary>
        public NSString DeleteLastPathComponent()
        {
            var p = value;
            while (p.Length > 1 && p.EndsWith("/"))
                p = p.Substring(0, p.Length - 1);
            var i = p.LastIndexOf('/');
            if (i < 0)
                return new NSString("");
            if (i == 0)
                return new NSString("/");
            return new NSString(p.Substring(0, i));
        }

        public static void ReleaseNative(IntPtr handle)
        {
            Runtime.Release(handle);
        }

        public override bool Equals(object obj)
        {
            var other = obj as NSString;
            return other != null && other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value;
        }
    }

    public class NSData : NSObject
    {
        readonly byte[] bytes;

        NSData(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public static NSData FromArray(byte[] buffer)
        {
            return new NSData((byte[])buffer.Clone());
        }

        public static NSData FromString(string s, NSStringEncoding encoding)
        {
            return new NSData(GetEncoding(encoding).GetBytes(s));
        }

        internal byte[] ToArray()
        {
            return (byte[])bytes.Clone();
        }

        internal string ToString(NSStringEncoding encoding)
        {
            return GetEncoding(encoding).GetString(bytes);
        }

        public override string ToString()
        {
            return ToString(NSStringEncoding.UTF8);
        }

        static Encoding GetEncoding(NSStringEncoding encoding)
        {
            return Encoding.UTF8;
        }
    }

    internal class NSArray : NSObject
    {
        internal readonly object[] Items;

        internal NSArray(IEnumerable<object> items)
        {
            Items = items.ToArray();
        }

        internal NSArray(string[] strings) : this(strings.Select(s => (object)new NSString(s)))
        {
        }

        public override string ToString()
        {
            return "(" + string.Join(", ", Items.Select(i => i?.ToString())) + ")";
        }
    }

    public class NSDictionary : NSObject
    {
        internal readonly Dictionary<object, object> Entries = new Dictionary<object, object>();

        internal NSDictionary()
        {
        }

        public NSDictionary(object key, object value)
        {
            Entries[key] = value;
        }

        internal NSDictionary(IDictionary<object, object> entries)
        {
            foreach (var e in entries)
                Entries[e.Key] = e.Value;
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{\n");
            foreach (var e in Entries)
                sb.Append("    ").Append(e.Key).Append(" = ").Append(e.Value).Append(";\n");
            return sb.Append('}').ToString();
        }
    }

    public class NSDictionary<TKey, TValue> : NSDictionary where TKey : class where TValue : class
    {
        public NSDictionary(TKey[] keys, TValue[] values)
        {
            if (keys.Length != values.Length)
                throw new ArgumentException("keys and values arrays have different sizes");
            for (int i = 0; i < keys.Length; i++)
                Entries[keys[i]] = values[i];
        }
    }

    public class NSUrl : NSObject
    {
        readonly Uri uri;

        NSUrl(Uri uri)
        {
            this.uri = uri;
        }

        /// <summary>Null for a string that is not a valid URL, as on macOS.</summary>
        public static NSUrl FromString(string s)
        {
            Uri u;
            return Uri.TryCreate(s, UriKind.Absolute, out u) ? new NSUrl(u) : null;
        }

        public static NSUrl FromFilename(string path)
        {
            return new NSUrl(new Uri(System.IO.Path.GetFullPath(path)));
        }

        internal string AbsoluteString => uri.AbsoluteUri;

        internal string Path => uri.IsFile ? uri.LocalPath : uri.AbsolutePath;

        internal bool IsFileUrl => uri.IsFile;

        public override string ToString()
        {
            return AbsoluteString;
        }
    }

    public struct NSRange
    {
        public nint Location;
        public nint Length;

        public NSRange(nint start, nint len)
        {
            Location = start;
            Length = len;
        }

        public override string ToString()
        {
            return $"[Location={Location}, Length={Length}]";
        }
    }

    public class NSNotification : NSObject
    {
        internal NSNotification(string name, NSObject obj)
        {
            Name = name;
            Object = obj;
        }

        internal string Name { get; }

        internal NSObject Object { get; }
    }

    public class NSError : NSObject
    {
        internal NSError(string domain, nint code, string description)
        {
            Domain = domain;
            Code = code;
            LocalizedDescription = description;
        }

        internal string Domain { get; }

        internal nint Code { get; }

        internal string LocalizedDescription { get; }

        public override string ToString()
        {
            return $"Error Domain={Domain} Code={Code} \"{LocalizedDescription}\"";
        }
    }

    public class NSCoder : NSObject
    {
    }
}
