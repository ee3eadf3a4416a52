/*
 * Loads and saves a whole SAML metadata document. LoadFromStream parses the stream into the held
 * DOM document and chooses an EntityDescriptor or EntitiesDescriptor root object from the document
 * element's local name. That object then reads itself. SaveToStream writes RootElement into a
 * fresh document after passing it the current Handler. Loaded records whether the last load
 * finished, and the OwnHandler choice made at construction decides whether Destroy also frees the
 * handler.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBBoxedTypes;
using SBCustomCertStorage;
using SBHashtable;
using SBINIUtils;
using SBLDAPUtils;
using SBLists;
using SBPDF;
using SBPDFCore;
using SBPointers;
using SBRandom;
using SBSMIME;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBX509;
using SBXMLConsts;
using SBXMLCore;
using SBXMLSAMLCore;
using SBXMLSig;
using SBXMLUtils;
using SBDumper;

namespace SBXMLSAMLMetadata {
    public class TElSAMLMetadata : TSBDisposableBase {
        private TElXMLDOMDocument FDoc;
        private TElSAMLMetadataRootElement FRootElement;

        private bool FLoaded;

        /// <summary>
        /// When true, Destroy frees FHandler; Clear never touches it.
        /// </summary>
        private bool FOwnHandler;
        private TElSAMLSecurityHandler FHandler;

        /// <summary>
        /// The handler stays the caller's responsibility with this constructor.
        /// </summary>
        public TElSAMLMetadata()
        {
            FDoc = new TElXMLDOMDocument();
            FRootElement = null;

            FOwnHandler = false;
        }

        public TElSAMLMetadata(bool OwnHandler)
        {
            FDoc = new TElXMLDOMDocument();
            FRootElement = null;

            FOwnHandler = OwnHandler;
        }

        public override void Destroy()
        {
            object __tmpHolder0;
            if (FRootElement != null)
            {
                __tmpHolder0 = FRootElement;
                SBUtils.__Global.FreeAndNil(ref __tmpHolder0);
                FRootElement = (TElSAMLMetadataRootElement)__tmpHolder0;
            }
            if (FOwnHandler && FHandler != null)
            {
                __tmpHolder0 = FHandler;
                SBUtils.__Global.FreeAndNil(ref __tmpHolder0);
                FHandler = (TElSAMLSecurityHandler)__tmpHolder0;
            }
            __tmpHolder0 = FDoc;
            SBUtils.__Global.FreeAndNil(ref __tmpHolder0);
            FDoc = (TElXMLDOMDocument)__tmpHolder0;
            base.Destroy();
        }

        /// <summary>
        /// Frees the root element and swaps the DOM document for a new empty one, so a later
        /// LoadFromStream starts from a new document.
        /// </summary>
        public void Clear() {
            object __tmpHolder1;
            if (FRootElement != null) {
                __tmpHolder1 = FRootElement;
                SBUtils.__Global.FreeAndNil(ref __tmpHolder1);
                FRootElement = (TElSAMLMetadataRootElement)__tmpHolder1;
            }

            __tmpHolder1 = FDoc;
            SBUtils.__Global.FreeAndNil(ref __tmpHolder1);
            FDoc = (TElXMLDOMDocument)__tmpHolder1;

            FDoc = new TElXMLDOMDocument();

            FLoaded = false;
        }

        /// <summary>
        /// A document element with another local name throws 725009. Any exception clears Loaded
        /// and is rethrown, and a root object created before the failure stays in RootElement.
        /// </summary>
        public void LoadFromStream(Stream Strm) {
            try {
                FDoc.LoadFromStream(Strm);

                TSBSAMLMetaRootElementType DetectedType = TElSAMLMetadataRootElement.DetectType(FDoc.DocumentElement);
                if (DetectedType == TSBSAMLMetaRootElementType.mretSingleEntity) {
                    FRootElement = new TElSAMLEntityDescriptorElement();
                }
                else if (DetectedType == TSBSAMLMetaRootElementType.mretMultipleEntities) {
                    FRootElement = new TElSAMLEntitiesDescriptorElement();
                }
                else {
                    throw new EElSAMLError(725009, "Invalid XML element.");
                }

                FRootElement.LoadFromXML(FDoc.DocumentElement);

                FLoaded = true;
            }
            catch (Exception) {
                FLoaded = false;
                throw;
            }
        }

        /// <summary>
        /// Requires RootElement to be set, by a load or through the setter. The handler is handed
        /// to the root element here, so a Handler assigned after loading is still used on save. The
        /// temporary document is freed whether or not writing succeeds.
        /// </summary>
        public void SaveToStream(Stream Strm) {
            TElXMLDOMDocument ResultDoc = new TElXMLDOMDocument();
            try {
                FRootElement.Handler = FHandler;

                ResultDoc.AppendChild(FRootElement.SaveToXML(ResultDoc));
                ResultDoc.SaveToStream(Strm);
            }
            finally {
                object __tmpHolder2 = ResultDoc;
                SBUtils.__Global.FreeAndNil(ref __tmpHolder2);
                ResultDoc = (TElXMLDOMDocument)__tmpHolder2;
            }
        }

        public TElSAMLSecurityHandler Handler {
            get { return FHandler; }
            set { FHandler = value; }
        }

        public bool Loaded {
            get { return FLoaded; }
        }

        public TElSAMLMetadataRootElement RootElement {
            get { return FRootElement; }
            set { FRootElement = value; }
        }
    }
}
