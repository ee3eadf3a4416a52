/*
 * Serializes a collection of string-keyed pairs as XML, writing each pair as a child element named
 * after its key with the value as invariant text. XmlExtension connects IXmlSerializable to the
 * helper's ReadXml and WriteXml, picking a TypeConverter for the value type on each call.
 * CollectionWrapper forwards every ICollection member to a collection obtained through a delegate
 * on each access. CopyTo moves pairs out of a wrapper into another collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace IRP.Infrastructure
{
    public class XmlExtension<TValue> : CollectionWrapper<KeyValuePair<string, TValue>>, IXmlSerializable
    {
        /// <summary>
        /// Wraps a new List, which keeps insertion order and allows duplicate keys.
        /// </summary>
        public XmlExtension() :
            base(new List<KeyValuePair<string, TValue>>())
        {
        }

        public XmlExtension(ICollection<KeyValuePair<string, TValue>> baseCollection)
            : base(baseCollection)
        {
        }

        /// <summary>
        /// The delegate is called on every member access, so reads and writes go to whatever
        /// collection it returns at that moment.
        /// </summary>
        public XmlExtension(Func<ICollection<KeyValuePair<string, TValue>>> getCollection)
            : base(getCollection)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The converter is chosen from TValue, for example Int32Converter for int, so values
            // travel as invariant-culture strings.
            TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(TValue));
            XmlKeyValueListHelper.ReadXml<TValue>(reader, this, typeConverter);
        }

        public void WriteXml(XmlWriter writer)
        {
            TypeConverter typeConverter = TypeDescriptor.GetConverter(typeof(TValue));
            XmlKeyValueListHelper.WriteXml<TValue>(writer, this, typeConverter);
        }
    }

    public static class XmlKeyValueListHelper
    {
        public static void WriteXml<T>(XmlWriter writer, ICollection<KeyValuePair<string, T>> collection, TypeConverter typeConverter)
        {
            foreach (KeyValuePair<string, T> keyPair in collection)
            {
                // EncodeName escapes characters not allowed in element names, so a key such as "a
                // b" becomes a_x0020_b, and DecodeName in ReadXml restores it.
                writer.WriteStartElement(XmlConvert.EncodeName(keyPair.Key));
                writer.WriteValue(typeConverter.ConvertToInvariantString(keyPair.Value));
                writer.WriteEndElement();
            }
        }

        public static void ReadXml<T>(XmlReader reader, ICollection<KeyValuePair<string, T>> collection, TypeConverter typeConverter)
        {
            // An empty wrapper element is consumed and adds nothing.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.ReadStartElement();
            // Stops at the first non-element node; whitespace between child elements is skipped.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                string key = XmlConvert.DecodeName(reader.Name);
                string strValue;

                // A self-closing child produces an empty string, which goes to the converter like
                // any other text.
                if (reader.IsEmptyElement)
                {
                    strValue = string.Empty;
                    reader.Read();
                }
                else
                {
                    strValue = reader.ReadElementContentAsString();
                }

                // Pairs are appended in document order through Add, and entries already in the
                // collection are kept.
                collection.Add(new KeyValuePair<string, T>(key, (T)typeConverter.ConvertFromInvariantString(strValue)));
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Replaces dictionary's contents with the wrapper's pairs. A null wrapper just clears the
        /// target; a wrapper over the same collection returns at once, because clearing would erase
        /// the source.
        /// </summary>
        public static void CopyTo<TValue>(this XmlExtension<TValue> collection, ICollection<KeyValuePair<string, TValue>> dictionary)
        {
            if (dictionary == null) throw new ArgumentNullException("dictionary");

            if (collection == null)
            {
                dictionary.Clear();
                return;
            }

            if (collection.IsWrapperFor(dictionary)) return;

            // The snapshot taken before Clear preserves the pairs even if clearing the target also
            // changes what the wrapper enumerates.
            List<KeyValuePair<string, TValue>> xrefs = collection.ToList();
            dictionary.Clear();

            foreach (KeyValuePair<string, TValue> keyValuePair in xrefs)
            {
                dictionary.Add(keyValuePair);
            }
        }
    }

    public class CollectionWrapper<T> : ICollection<T>
    {
        public CollectionWrapper(ICollection<T> baseCollection)
        {
            if (baseCollection == null) throw new ArgumentNullException();
            getCollection = () => baseCollection;
        }

        public CollectionWrapper(Func<ICollection<T>> getCollection)
        {
            if (getCollection == null) throw new ArgumentNullException();
            this.getCollection = getCollection;
        }

        public bool IsWrapperFor(ICollection<T> other)
        {
            // Reference check against the collection this wrapper returns right now.
            if (other == this.Collection) return true;

            CollectionWrapper<T> wrapper = other as CollectionWrapper<T>;
            // If other is itself a wrapper, it is asked whether it wraps this wrapper's
            // collection, so two wrappers over one collection match.
            return wrapper != null && wrapper.IsWrapperFor(this.Collection);
        }

        private readonly Func<ICollection<T>> getCollection;

        private ICollection<T> Collection
        {
            get
            {
                return this.getCollection();
            }
        }

        #region ICollection<T> Members

        /// <summary>
        /// This and the members below forward directly to the current underlying collection,
        /// including its read-only behaviour and exceptions.
        /// </summary>
        public void Add(T item)
        {
            this.Collection.Add(item);
        }

        public void Clear()
        {
            this.Collection.Clear();
        }

        public bool Contains(T item)
        {
            return this.Collection.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this.Collection.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return this.Collection.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.Collection.IsReadOnly;
            }
        }

        public bool Remove(T item)
        {
            return this.Collection.Remove(item);
        }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return this.Collection.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
