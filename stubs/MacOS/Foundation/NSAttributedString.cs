// Stand-in for the macOS API: attributed strings (text with attribute runs such as links, colours and fonts).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    public class NSAttributedString : NSObject
    {
        internal readonly List<(NSString Key, object Value, NSRange Range)> Attributes = new List<(NSString, object, NSRange)>();

        public NSAttributedString(string str)
        {
            Value = str ?? throw new ArgumentNullException(nameof(str));
        }

        internal string Value { get; }

        /// <summary>The link runs, as "text -> url", for showing the text.</summary>
        internal IEnumerable<string> Links()
        {
            foreach (var a in Attributes.Where(a => a.Key.Equals(AppKit.NSStringAttributeKey.Link)))
            {
                var start = (int)Math.Min(Math.Max(0, (long)a.Range.Location), Value.Length);
                var len = (int)Math.Min(Math.Max(0, (long)a.Range.Length), Value.Length - start);
                yield return $"{Value.Substring(start, len)} -> {a.Value}";
            }
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public class NSMutableAttributedString : NSAttributedString
    {
        int editing;

        public NSMutableAttributedString(string str) : base(str)
        {
        }

        public void BeginEditing()
        {
            editing++;
        }

        public void EndEditing()
        {
            if (editing > 0)
                editing--;
        }

        public void AddAttribute(NSString attributeName, NSObject value, NSRange range)
        {
            CheckRange(range);
            Attributes.Add((attributeName, value, range));
        }

        /// <summary>Replaces every attribute over the range with the dictionary's.</summary>
        public void SetAttributes(NSDictionary attributes, NSRange range)
        {
            CheckRange(range);
            Attributes.RemoveAll(a => a.Range.Location >= range.Location && a.Range.Location + a.Range.Length <= range.Location + range.Length);
            foreach (var e in attributes.Entries)
                Attributes.Add(((NSString)e.Key, e.Value, range));
        }

        void CheckRange(NSRange range)
        {
            if (range.Location < 0 || range.Length < 0 || range.Location + range.Length > Value.Length)
                throw new IndexOutOfRangeException($"NSMutableAttributedString: range {range} out of bounds; string length {Value.Length}");
        }
    }
}
