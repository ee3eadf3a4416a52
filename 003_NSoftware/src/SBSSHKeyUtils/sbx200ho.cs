/*
 * Adds list helpers on top of the sbx200hp list: resizing to a given count, insert and append
 * wrappers, removal by value that reports success, reading the last element, an emptiness test,
 * bracketed text output and copying. Every helper works through the base list's public members
 * (Count, Add, Insert, RemoveAt, IndexOf, the indexer and the range removal b), so the base stays
 * the only owner of the stored items.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SBConverter;
using SBEWSParser;
using SBLicenseManager;
using SBUtils;
using SBLDAPUtils;

namespace SBSSHKeyUtils { 
    public class sbx200ho : sbx200hp {

        protected internal int a() {
            int count = Count;
            return count;
        }
        /// <summary>
        /// Shrinking removes the tail with one range removal, and growing appends nulls until Count
        /// reaches newCount. Example: with Count 5, newCount 2 removes indexes 2 to 4, and newCount
        /// 7 appends two nulls.
        /// </summary>
        protected internal void a(int newCount) {
            if (newCount < Count) {
                sbx200hp list = this;
                list.b(newCount, Count - newCount);
            } else             {
                while (newCount > Count) {
                    Add(null);
                }
            }
        }
        protected internal virtual void a(Object item, int index) {
            Insert(index, item);
        }
        protected internal virtual void a(Object item) {
            Add(item);
        }
        protected internal virtual void a(System.Collections.ICollection source) {
            sbx200hp list = this;
            list.b(source);
        }
        /// <summary>
        /// Same as a(item, index) with the arguments swapped; both end in Insert.
        /// </summary>
        protected internal virtual void a(int index, Object item) {
            a(item, index);
        }
        protected internal virtual void b(Object item, int index) {
            this[index] = item;
        }
        /// <summary>
        /// Removes only the first match found by IndexOf and reports whether one was found; later
        /// duplicates stay in the list.
        /// </summary>
        protected internal virtual Boolean b(Object item) {
            int index = IndexOf(item);
            bool found = !(index == -1);
            if (found) {
                RemoveAt(index);
            }
            return found;
        }
        protected internal virtual void b(int index) {
            RemoveAt(index);
        }
        /// <summary>
        /// Returns the last element without removing it; on an empty list it throws a plain
        /// Exception.
        /// </summary>
        protected internal Object b() {
            if (Count == 0) {
                throw new Exception();
            }
            Object last = this[Count - 1];
            return last;
        }
        protected internal Boolean c() {
            bool empty = Count == 0;
            return empty;
        }
        protected internal Object c(int index) {
            Object item = this[index];
            return item;
        }
        protected internal Object d(int index) {
            Object item = this[index];
            return item;
        }

        public sbx200ho() : base() {
        }

        public sbx200ho(System.Collections.ICollection source) : base(source) {
        }

        public sbx200ho(int capacity) : base(capacity) {
        }

        /// <summary>
        /// Produces text such as "[a, b, c]", using each element's ToString; an empty list gives
        /// "[]".
        /// </summary>
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append('[');
            {
                int index;
                int last = Count - 1;
                index = 0;
                // The guard skips the loop when Count is 0; last is then raised to Count so the
                // do-while stops after index Count-1.
                if (index <=last) {
                last+=1;
                do {
                    if (index > 0) {
                        builder.Append(", ");
                    }
                    builder.Append(this[index].ToString());
                    index++;
                } while (index != last);
                }
            }
            builder.Append(']');
            string text = builder.ToString();
            return text;
        }

        /// <summary>
        /// The copy is a new sbx200ho filled through the collection constructor, so it holds the
        /// same element references.
        /// </summary>
        public override Object ci() {
            Object copy = new sbx200ho(this);
            return copy;
        }
    }
}
