/*
 * Response describing key archives. The archive name and the creation time each accept several
 * element spellings, chosen by a choice field. The archive list is exposed through Archives_Ele,
 * which gives every element the same name, taken from ArchiveType. The creation time is left out
 * of replies to GetKeyArchive.
 */
using ProtocolVersion = IRP.Common.Enumerator.ProtocolVersion;
using static IRP.Infrastructure.MessageTypes;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace IRP.Message.Response
{
    using IRP.Common.Enumerator;
    using IRP.Common.Interface;
    using IRP.Infrastructure;
    using IRP.Message.Base;
    using Item = Common.Enumerator.ArchiveItemChoice;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class KeyArchive : Response
    {
        [XmlIgnore]
        public ArchiveNameItemChoice ArchiveNameType;
        /// <summary>
        /// ArchiveNameType chooses among the three name spellings on writing and records the one
        /// found on reading.
        /// </summary>
        [XmlChoiceIdentifier("ArchiveNameType")]
        [XmlElement(ElementName = "PKCS12_Name")]
        [XmlElement(ElementName = "Pkcs12_Name")]
        [XmlElement(ElementName = "Archive_Name")]
        public string ArchiveName { get; set; }
        [XmlIgnore]
        public DateTime CreationTime { get; set; }
        [XmlIgnore]
        public CreationTimeChoice CreatedItemType;
        [XmlChoiceIdentifier("CreatedItemType")]
        [XmlElement(ElementName = "Created")]
        [XmlElement(ElementName = "Creation_Time")]
        public string Creation_Time_Ele
        {
            get
            {
                return CreationTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            }
            set
            {
                CreationTime = DateTime.Parse(value).ToUniversalTime();
            }
        }
        [XmlIgnore]
        public string[] Archives { get; set; }
        [XmlIgnore]
        public Item[] ArchiveTypes;
        [XmlIgnore]
        public Item ArchiveType;

        [XmlChoiceIdentifier("ArchiveTypes")]
        [XmlElement(ElementName = "PKCS12")]
        [XmlElement(ElementName = "Pkcs12")]
        [XmlElement(ElementName = "KeyArchive")]
        [XmlElement(ElementName = "Key_Archive")]
        public string[] Archives_Ele
        {
            get
            {
                if (Archives != null)
                {
                    // An array with XmlChoiceIdentifier needs a parallel choice array of the same
                    // length, so ArchiveTypes is rebuilt on each get. For example, three archives
                    // produce three elements, all named after the single ArchiveType value.
                    ArchiveTypes = Enumerable.Repeat(ArchiveType, Archives.Length).ToArray();
                }
                return Archives;
            }
            set
            {
                // Assigning null is ignored, so Archives keeps whatever it held before.
                if (value != null)
                {
                    Archives = value;
                }
            }
        }

        public bool ShouldSerializeCreation_Time_Ele()
        {
            // The creation time is written only when it is set and the request type is not
            // GetKeyArchive.
            return CreationTime != default(DateTime) && MessageRequestType != Default.GetKeyArchive;
        }
    }
}
