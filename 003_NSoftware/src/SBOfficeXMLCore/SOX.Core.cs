/*
 * Holds the shared vocabulary and string helpers for package-based document formats (Office Open
 * XML, OpenXPS and OpenDocument), as one static part of the __Global class. Constants name XML
 * namespaces, prefixes, relationship types, content types and MIME types. The methods handle part
 * names. Relative targets are joined to a base folder and normalized, GetRelativePartURI works out
 * the reverse path, and GetRelationshipURI derives the relationships part that belongs to a part.
 * Other helpers split names into folder, name, extension and query, read and write the "[n].piece"
 * suffixes of split items, and map a content or MIME type to a document-type enum.
 */
namespace SBOfficeXMLCore
{
    public partial class __Global
    {
        /// <summary>
        /// Re-exports the two target-mode enum values as constants, so callers of this class can
        /// write Internal or External without naming the enum type.
        /// </summary>
        public const TSBOfficeOpenXMLTargetMode Internal = TSBOfficeOpenXMLTargetMode.Internal;
        public const TSBOfficeOpenXMLTargetMode External = TSBOfficeOpenXMLTargetMode.External;

        /// <summary>
        /// Namespace URIs are compared as exact strings by XML readers, so changing one of these
        /// literals stops matching the elements it names.
        /// </summary>
        public const string ooxmlRelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";
        public const string ooxmlOfficeRelationshipsNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        public const string ooxmlContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";
        public const string ooxmlCorePropertiesNamespace = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
        public const string ooxmlDigitalSignatureNamespace = "http://schemas.openxmlformats.org/package/2006/digital-signature";
        public const string ooxmlMarkupCompatibilityNamespace = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        public const string ooxmlDublinCoreTermsNamespace = "http://purl.org/dc/terms/";
        public const string ooxmlDublinCoreNamespace = "http://purl.org/dc/elements/1.1/";
        public const string ooxmlOfficeEncryptionNamespace = "http://schemas.microsoft.com/office/2006/encryption";
        public const string ooxmlKeyEncryptorPasswordNamespace = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";
        public const string ooxmlOfficeDigitalSignatureNamespace = "http://schemas.microsoft.com/office/2006/digsig";
        /// <summary>
        /// Each _200506 and _V1 pair covers the two namespace generations a document may use. The
        /// _Latest value is identical to the _200506 string, not to _V1.
        /// </summary>
        public const string oxpsNamespace_200506 = "http://schemas.microsoft.com/xps/2005/06";
        public const string oxpsNamespace_V1 = "http://schemas.openxps.org/oxps/v1.0";
        public const string oxpsNamespace_Latest = "http://schemas.microsoft.com/xps/2005/06";
        public const string oxpsSignatureDefinitionsNamespace_200506 = "http://schemas.microsoft.com/xps/2005/06/signature-definitions";
        public const string oxpsSignatureDefinitionsNamespace_V1 = "http://schemas.openxps.org/oxps/v1.0/signature-definitions";
        public const string oxpsSignatureDefinitionsNamespace_Latest = "http://schemas.microsoft.com/xps/2005/06/signature-definitions";
        public const string ooxmlMSVMLNamespace = "urn:schemas-microsoft-com:vml";
        public const string ooxmlMSOfficeNamespace = "urn:schemas-microsoft-com:office:office";
        public const string ooxmlMSOfficeWordNamespace = "urn:schemas-microsoft-com:office:word";
        public const string ooxmlMSOfficeExcelNamespace = "urn:schemas-microsoft-com:office:excel";
        public const string ooxmlMSOfficePowerpointNamespace = "urn:schemas-microsoft-com:office:powerpoint";
        public const string ooxmlMSOfficeSpreadSheetMLNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        public const string odfManifestNamespace = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0";
        public const string odfSignatureNamespace = "urn:oasis:names:tc:opendocument:xmlns:digitalsignature:1.0";
        public const string odfPackageNamespace = "http://docs.oasis-open.org/ns/office/1.2/meta/pkg#";

        /// <summary>
        /// Fixed prefixes used when writing qualified names. They only matter on output, since
        /// readers resolve elements by the namespace URI rather than by prefix.
        /// </summary>
        public const string ooxmlDublinCoreTermsPrefix = "dcterms";
        public const string ooxmlDublinCorePrefix = "dc";
        /// <summary>
        /// Unlike the other prefixes this one is a char, so any code that needs it as a string has
        /// to convert it.
        /// </summary>
        public const char ooxmlKeyEncryptorPasswordPrefix = 'p';
        public const string odfManifestPrefix = "manifest";

        /// <summary>
        /// Relationship type URIs are matched against the Type attribute of relationship entries to
        /// find the main document, properties, signatures, thumbnail and custom XML parts.
        /// </summary>
        public const string ooxmlOfficeDocumentRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        public const string ooxmlCorePropertiesRelationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
        public const string ooxmlDigitalSignatureRelationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/signature";
        public const string ooxmlDigitalSignatureOriginRelationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/origin";
        public const string ooxmlDigitalSignatureCertificateRelationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/certificate";
        public const string ooxmlThumbnailRelationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail";
        public const string ooxmlApplicationPropertiesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties";
        public const string ooxmlCustomXMLPropertiesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXmlProps";
        public const string ooxmlCustomXMLRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml";

        /// <summary>
        /// The content types below are the exact strings GetOpenXMLDocumentTypeFromContentType
        /// compares against. The macro-enabled and plain variants of the same document kind map to
        /// one enum value there.
        /// </summary>
        public const string ooxmlCorePropertiesContentType = "application/vnd.openxmlformats-package.core-properties+xml";
        public const string ooxmlApplicationPropertiesContentType = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
        public const string ooxmlDigitalSignatureCertificateContentType = "application/vnd.openxmlformats-package.digital-signature-certificate";
        public const string ooxmlDigitalSignatureOriginContentType = "application/vnd.openxmlformats-package.digital-signature-origin";
        public const string ooxmlDigitalSignatureXMLSignatureContentType = "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml";
        public const string ooxmlRelationshipsContentType = "application/vnd.openxmlformats-package.relationships+xml";
        public const string ooxmlCustomXMLPropertiesContentType = "application/vnd.openxmlformats-officedocument.customXmlProperties+xml";
        public const string ooxmlWordprocessingMLContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
        public const string ooxmlWordMacroEnabledContentType = "application/vnd.ms-word.document.macroEnabled.main+xml";
        public const string ooxmlWordprocessingMLTemplateContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml";
        public const string ooxmlWordTemplateMacroEnabledContentType = "application/vnd.ms-word.template.macroEnabledTemplate.main+xml";
        public const string ooxmlSpreadsheetMLContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
        public const string ooxmlSpreadsheetMLWorksheetContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
        public const string ooxmlExcelMacroEnabledContentType = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
        public const string ooxmlSpreadsheetMLTemplateContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml";
        public const string ooxmlExcelTemplateMacroEnabledContentType = "application/vnd.ms-excel.template.macroEnabled.main+xml";
        /// <summary>
        /// This is the only content type in the group without a "+xml" suffix, so it must be
        /// matched exactly as written.
        /// </summary>
        public const string ooxmlExcelBinaryMacroEnabledContentType = "application/vnd.ms-excel.sheet.binary.macroEnabled.main";
        public const string ooxmlExcelAddInMacroEnabledContentType = "application/vnd.ms-excel.addin.macroEnabled.main+xml";
        public const string ooxmlPresentationMLContentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation.main+xml";
        public const string ooxmlPowerPointMacroEnabledContentType = "application/vnd.ms-powerpoint.presentation.macroEnabled.main+xml";
        public const string ooxmlPresentationMLTemplateContentType = "application/vnd.openxmlformats-officedocument.presentationml.template.main+xml";
        public const string ooxmlPowerPointTemplateMacroEnabledContentType = "application/vnd.ms-powerpoint.template.macroEnabled.main+xml";
        public const string ooxmlPresentationMLSlideshowContentType = "application/vnd.openxmlformats-officedocument.presentationml.slideshow.main+xml";
        public const string ooxmlPowerPointSlideshowMacroEnabledContentType = "application/vnd.ms-powerpoint.slideshow.macroEnabled.main+xml";
        public const string ooxmlPowerPointAddInMacroEnabledContentType = "application/vnd.ms-powerpoint.addin.macroEnabled.main+xml";

        public const string oxpsSignatureDefinitionsContentType = "application/vnd.ms-package.xpssignaturedefinitions+xml";
        public const string oxpsFixedDocumentContentType = "application/vnd.ms-package.xps-fixeddocument+xml";
        public const string oxpsFixedDocumentSequenceContentType = "application/vnd.ms-package.xpsfixeddocumentsequence+xml";
        public const string oxpsFixedPageContentType = "application/vnd.ms-package.xps-fixedpage+xml";
        public const string oxpsDiscardControlContentType = "application/vnd.ms-package.xps-discard-control+xml";
        public const string oxpsDocumentStructureContentType = "application/vnd.ms-package.xpsdocumentstructure+xml";
        public const string oxpsFontContentType = "application/vnd.ms-opentype";
        public const string oxpsICCProfileContentType = "application/vnd.ms-color.iccprofile";
        public const string oxpsObfuscatedFontContentType = "application/vnd.ms-package.obfuscated-opentype";
        public const string oxpsStoryFragmentsContentType = "application/vnd.ms-package.xps-storyfragments+xml";
        public const string oxpsPrintTicketContentType = "application/vnd.ms-printing.printticket+xml";

        /// <summary>
        /// XPS relationship types share one base path. The signature-definitions type is the same
        /// string as oxpsSignatureDefinitionsNamespace_200506.
        /// </summary>
        public const string oxpsDigitalSignatureDefinitionsRelationshipType = "http://schemas.microsoft.com/xps/2005/06/signature-definitions";
        public const string oxpsDiscardControlRelationshipType = "http://schemas.microsoft.com/xps/2005/06/discard-control";
        public const string oxpsDocumentStructureRelationshipType = "http://schemas.microsoft.com/xps/2005/06/documentstructure";
        public const string oxpsPrintTicketRelationshipType = "http://schemas.microsoft.com/xps/2005/06/printticket";
        public const string oxpsRequiredResourceRelationshipType = "http://schemas.microsoft.com/xps/2005/06/required-resource";
        public const string oxpsRestrictedFontRelationshipType = "http://schemas.microsoft.com/xps/2005/06/restricted-font";
        public const string oxpsStartPartRelationshipType = "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation";
        public const string oxpsStoryFragmentsRelationshipType = "http://schemas.microsoft.com/xps/2005/06/storyfragments";

        /// <summary>
        /// ooxmlTransformRelationship_Latest repeats the _2006 string. Both versions are listed
        /// again in ooxmlTransformRelationshipVers.
        /// </summary>
        public const string ooxmlTransformRelationship_2006 = "http://schemas.openxmlformats.org/package/2006/RelationshipTransform";
        public const string ooxmlTransformRelationship_200506 = "http://schemas.openxmlformats.org/package/2005/06/RelationshipTransform";
        public const string ooxmlTransformRelationship_Latest = "http://schemas.openxmlformats.org/package/2006/RelationshipTransform";

        public const string oxJPEGImageContentType = "image/jpeg";
        public const string oxPNGImageContentType = "image/png";
        public const string oxTIFFImageContentType = "image/tiff";

        /// <summary>
        /// Exact MIME types that GetOpenDocumentTypeFromMimeType maps one-to-one onto
        /// TSBOpenOfficeDocumentType values.
        /// </summary>
        public const string odfOpenDocumentTextMimeType = "application/vnd.oasis.opendocument.text";
        public const string odfOpenDocumentTextTemplateMimeType = "application/vnd.oasis.opendocument.text-template";
        public const string odfOpenDocumentTextMasterMimeType = "application/vnd.oasis.opendocument.text-master";
        public const string odfOpenDocumentTextWebMimeType = "application/vnd.oasis.opendocument.text-web";
        public const string odfOpenDocumentSpreadsheetMimeType = "application/vnd.oasis.opendocument.spreadsheet";
        public const string odfOpenDocumentSpreadsheetTemplateMimeType = "application/vnd.oasis.opendocument.spreadsheet-template";
        public const string odfOpenDocumentDrawingMimeType = "application/vnd.oasis.opendocument.graphics";
        public const string odfOpenDocumentDrawingTemplateMimeType = "application/vnd.oasis.opendocument.graphic-template";
        public const string odfOpenDocumentPresentationMimeType = "application/vnd.oasis.opendocument.presentation";
        public const string odfOpenDocumentPresentationTemplateMimeType = "application/vnd.oasis.opendocument.presentation-template";
        public const string odfOpenDocumentChartMimeType = "application/vnd.oasis.opendocument.chart";
        public const string odfOpenDocumentChartTemplateMimeType = "application/vnd.oasis.opendocument.chart-template";
        public const string odfOpenDocumentImageMimeType = "application/vnd.oasis.opendocument.image";
        public const string odfOpenDocumentImageTemplateMimeType = "application/vnd.oasis.opendocument.image-template";
        public const string odfOpenDocumentFormulaMimeType = "application/vnd.oasis.opendocument.formula";
        public const string odfOpenDocumentFormulaTemplateMimeType = "application/vnd.oasis.opendocument.formula-template";
        public const string odfOpenDocumentDatabaseMimeType = "application/vnd.oasis.opendocument.base";

        /// <summary>
        /// Algorithm identifiers as they appear in OpenDocument manifest encryption entries. Each
        /// one is the manifest namespace followed by a fragment.
        /// </summary>
        public const string odfEncryptionMethodBlowfish = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#blowfish";
        public const string odfDigestMethodSHA1 = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#sha1";
        public const string odfDigestMethodSHA1_1K = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#sha1-1k";
        public const string odfDigestMethodSHA256_1K = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#sha256-1k";
        public const string odfDerivationMethodPBKDF2 = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#pbkdf2";

        /// <summary>
        /// Format text for every parse error thrown by ParseLogicalItemSuffixName. The {0}
        /// placeholder is paired with the suffix name passed as the argument after it.
        /// </summary>
        private const string SInvalidLogicalItemSuffixName = "Invalid suffix name for a logical item ({0})";

        /// <summary>
        /// Each array lists every accepted string for one versioned URI. The TElVersionURI objects
        /// below repeat the same literals, so a new version has to be added to both the array and
        /// the matching constants to keep them in step.
        /// </summary>
        public static string[] ooxmlTransformRelationshipVers = new string[] { "http://schemas.openxmlformats.org/package/2006/RelationshipTransform", "http://schemas.openxmlformats.org/package/2005/06/RelationshipTransform" };
        public static string[] oxpsNamespaceVers = new string[] { "http://schemas.microsoft.com/xps/2005/06", "http://schemas.openxps.org/oxps/v1.0" };
        public static string[] oxpsSignatureDefinitionsNamespaceVers = new string[] { "http://schemas.microsoft.com/xps/2005/06/signature-definitions", "http://schemas.openxps.org/oxps/v1.0/signature-definitions" };
        /// <summary>
        /// Each TElVersionURI receives the _Latest string in both of its first two arguments,
        /// together with the array of all versions declared just above.
        /// </summary>
        public static SBXMLDefs.TElVersionURI ooxmlTransformRelationship = new SBXMLDefs.TElVersionURI("http://schemas.openxmlformats.org/package/2006/RelationshipTransform", "http://schemas.openxmlformats.org/package/2006/RelationshipTransform", ooxmlTransformRelationshipVers);
        public static SBXMLDefs.TElVersionURI oxpsNamespace = new SBXMLDefs.TElVersionURI("http://schemas.microsoft.com/xps/2005/06", "http://schemas.microsoft.com/xps/2005/06", oxpsNamespaceVers);
        public static SBXMLDefs.TElVersionURI oxpsSignatureDefinitionsNamespace = new SBXMLDefs.TElVersionURI("http://schemas.microsoft.com/xps/2005/06/signature-definitions", "http://schemas.microsoft.com/xps/2005/06/signature-definitions", oxpsSignatureDefinitionsNamespaceVers);

        internal static bool Initialized = false;

        public __Global()
        {
        }

        /// <summary>
        /// Passes the part IRI to the general IRI-to-URI conversion in SBXMLUtils. Part names get
        /// no extra handling here.
        /// </summary>
        public static string ConvertPartIRIToURI(string IRI)
        {
            return SBXMLUtils.__Global.ConvertIRIToURI(IRI);
        }

        /// <summary>
        /// Reverse of ConvertPartIRIToURI, again passed straight to SBXMLUtils.
        /// </summary>
        public static string ConvertPartURIToIRI(string URI)
        {
            return SBXMLUtils.__Global.ConvertURIToIRI(URI);
        }

        /// <summary>
        /// IRIs are compared ignoring case under the current culture. The result follows
        /// string.Compare: negative, zero or positive.
        /// </summary>
        public static int ComparePartIRI(string X, string Y)
        {
            return string.Compare(X, Y, System.StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// URI comparison takes its option from entry 1 of the shared BoolStringCompareOption
        /// table. Every part-URI match in this class, including the prefix test in
        /// GetRelativePartURI, depends on that option.
        /// </summary>
        public static int ComparePartURI(string X, string Y)
        {
            return string.Compare(X, Y, SBConstants.__Global.BoolStringCompareOption[1]);
        }

        /// <summary>
        /// An IRI is normalized by a round trip: convert to URI form, normalize there, then convert
        /// back. Only the URI form has a normalizer.
        /// </summary>
        public static string NormalizePartIRI(string IRI)
        {
            return ConvertPartURIToIRI(NormalizePartURI(ConvertPartIRIToURI(IRI)));
        }

        /// <summary>
        /// BaseIRI is treated as a folder, not as a part name. A target that starts with '/' is
        /// already absolute and is kept as is. The target is also kept unchanged when either string
        /// is null or empty.
        /// </summary>
        public static string ResolveRelativePartIRI(string BaseIRI, string TargetIRI)
        {
            string result;
            if ((TargetIRI?.Length ?? 0) > 0 && (BaseIRI?.Length ?? 0) > 0 && TargetIRI[0] != '/')
            {
                // Only one slash is inserted between base and target. For example, base "/word" or
                // "/word/" with target "media/a.png" both give "/word/media/a.png" before
                // normalization.
                if (BaseIRI[BaseIRI.Length - 1] == '/')
                    result = BaseIRI + TargetIRI;
                else
                    result = BaseIRI + "/" + TargetIRI;
            }
            else
                result = TargetIRI;

            // Normalization runs on every path, so "." and ".." segments in a relative target are
            // resolved only as far as NormalizePartIRI does it.
            return NormalizePartIRI(result);
        }

        /// <summary>
        /// Same join rules as ResolveRelativePartIRI, but on URI strings and normalized with
        /// NormalizePartURI. Base "/ppt/slides" with target "../media/x.png" joins to
        /// "/ppt/slides/../media/x.png" before normalization.
        /// </summary>
        public static string ResolveRelativePartURI(string BaseURI, string TargetURI)
        {
            string result;
            if ((TargetURI?.Length ?? 0) > 0 && (BaseURI?.Length ?? 0) > 0 && TargetURI[0] != '/')
            {
                if (BaseURI[BaseURI.Length - 1] == '/')
                    result = BaseURI + TargetURI;
                else
                    result = BaseURI + "/" + TargetURI;
            }
            else
                result = TargetURI;

            return NormalizePartURI(result);
        }

        /// <summary>
        /// Builds the path that leads from folder BaseURI to URI. It climbs the base one folder at
        /// a time, adding "../" for each step, until the base is a prefix of URI. Example: URI
        /// "/word/media/a.png" with base "/word/_rels" fails the first test, climbs to "/word" with
        /// result "../", then matches and returns "../media/a.png".
        /// </summary>
        public static string GetRelativePartURI(string URI, string BaseURI)
        {
            string result = "";
            string basePath = BaseURI;
            try
            {
                // The trailing slash is dropped so that every later test can append exactly one
                // "/" to the base.
                if ((basePath?.Length ?? 0) > 0 && basePath[basePath.Length - 1] == '/')
                    basePath = basePath.Substring(0, basePath.Length - 1);

                while ((basePath?.Length ?? 0) > 0)
                {
                    int baseLength = basePath.Length;
                    // The length check keeps StringSubstring within URI. Comparing against base +
                    // "/" stops "/word" from matching "/wordx/a.xml".
                    if (baseLength < (URI?.Length ?? 0) &&
                        ComparePartURI(SBStrUtils.__Global.StringSubstring(URI, 0, baseLength + 1), basePath + "/") == 0)
                    {
                        result += SBStrUtils.__Global.StringSubstring(URI, baseLength + 1);
                        // Returning inside try still runs the finally block, so basePath is handed
                        // to ReleaseString on this path too.
                        return result;
                    }

                    // GetPartURIPath removes the last segment. For "/word" it yields "", which
                    // ends the loop.
                    basePath = GetPartURIPath(basePath);
                    result += "../";
                }

                // Nothing in common was found below the root, so the whole URI is appended without
                // its leading slash. Example: URI "/docProps/core.xml" with base "/word" gives
                // "../docProps/core.xml".
                basePath = URI;
                if ((basePath?.Length ?? 0) > 0 && basePath[0] == '/')
                    basePath = SBStrUtils.__Global.StringSubstring(basePath, 1);
                result += basePath;
            }
            finally
            {
                // Runs on every exit, including the early return and any exception. It touches
                // only basePath, never result.
                SBUtils.__Global.ReleaseString(ref basePath);
            }
            return result;
        }

        /// <summary>
        /// The relationships part lives in a "_rels" folder beside the part and is named after it.
        /// "/word/document.xml" gives "/word/_rels/document.xml.rels", and the package root "/"
        /// gives "/_rels/.rels". PartURI must not be null, because both helpers call LastIndexOf on
        /// it.
        /// </summary>
        public static string GetRelationshipURI(string PartURI)
        {
            return string.Concat(new string[] { GetPartURIPath(PartURI), "/_rels/", GetPartURIName(PartURI), ".rels" });
        }

        /// <summary>
        /// Scans backwards from the end and stops at the first '/', so a dot in a folder name never
        /// counts as an extension. "/x/doc.tar.gz" gives "gz", while "/a.b/c", "" and null all give
        /// "".
        /// </summary>
        public static string GetPartURIExtension(string URI)
        {
            string result = "";
            for (int i = (URI?.Length ?? 0) - 1; i >= 0; i--)
            {
                if (URI[i] == '.')
                {
                    result = SBStrUtils.__Global.StringSubstring(URI, i + 1);
                    break;
                }
                if (URI[i] == '/')
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns everything before the last '/', without that slash. "/a/b.xml" gives "/a" and
        /// "/b.xml" gives "". A name with no slash also gives "". URI must not be null.
        /// </summary>
        public static string GetPartURIPath(string URI)
        {
            int slashPos = URI.LastIndexOf('/');
            if (slashPos >= 0)
                return SBStrUtils.__Global.StringSubstring(URI, 0, slashPos);
            return "";
        }

        /// <summary>
        /// Returns everything after the last '/'. That is "" when the URI ends in '/', or the whole
        /// string when it has no slash. URI must not be null.
        /// </summary>
        public static string GetPartURIName(string URI)
        {
            int slashPos = URI.LastIndexOf('/');
            if (slashPos >= 0)
                return SBStrUtils.__Global.StringSubstring(URI, slashPos + 1);
            return URI;
        }

        /// <summary>
        /// Splits at the first '?', not the last. The query is the text after it, "" when there is
        /// none or URI is null. "/p?a=1?b" gives "a=1?b".
        /// </summary>
        public static string GetPartURIQueryComponent(string URI)
        {
            string result = "";
            int length = URI?.Length ?? 0;
            for (int i = 0; i < length; i++)
            {
                if (URI[i] == '?')
                {
                    result = SBStrUtils.__Global.StringSubstring(URI, i + 1);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Cuts at the last dot of the final segment only. "/a/b.xml" gives "/a/b" and "/a.b/c" is
        /// returned unchanged. A null URI comes back as null because the loop never runs.
        /// </summary>
        public static string RemovePartURIExtension(string URI)
        {
            string result = URI;
            for (int i = (URI?.Length ?? 0) - 1; i >= 0; i--)
            {
                if (URI[i] == '.')
                {
                    result = SBStrUtils.__Global.StringSubstring(URI, 0, i);
                    break;
                }
                if (URI[i] == '/')
                    break;
            }
            return result;
        }

        /// <summary>
        /// Keeps the text before the first '?'. Input without one is returned as given, null
        /// included.
        /// </summary>
        public static string RemovePartIRIQueryComponent(string IRI)
        {
            string result = IRI;
            int length = IRI?.Length ?? 0;
            for (int i = 0; i < length; i++)
            {
                if (IRI[i] == '?')
                {
                    result = SBStrUtils.__Global.StringSubstring(IRI, 0, i);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same as RemovePartIRIQueryComponent. The split never depends on whether the string is in
        /// IRI or URI form.
        /// </summary>
        public static string RemovePartURIQueryComponent(string URI)
        {
            string result = URI;
            int length = URI?.Length ?? 0;
            for (int i = 0; i < length; i++)
            {
                if (URI[i] == '?')
                {
                    result = SBStrUtils.__Global.StringSubstring(URI, 0, i);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the first occurrence of Key in an "a=1&amp;b=2" style query, or ""
        /// if it is absent. The key must either start the query or follow '&amp;', so key "b" never
        /// matches inside "ab=1". Example: Query "a=1&amp;b=22" with Key "a" starts the scan at
        /// index 2 and stops at the '&amp;' at index 3, giving "1".
        /// </summary>
        public static string GetValueFromQueryComponent(string Query, string Key)
        {
            string prefix = Key + "=";
            int start = 0;
            string result;
            try
            {
                if (!SBStrUtils.__Global.StringStartsWith(Query, prefix))
                {
                    // Searching for "&Key=" instead of "Key=" anchors the match to a whole key. If
                    // the key occurs only at the start of the query, start stays 0 and this branch
                    // is skipped.
                    prefix = "&" + prefix;
                    start = SBStrUtils.__Global.StringIndexOf(Query, prefix);
                }

                if (start < 0)
                    return "";

                // The scan runs to the next '&' or to the end, so a trailing "b=" or "b=&c" yields
                // an empty value rather than "not found".
                start += prefix.Length;
                int pos = start;
                int queryLength = Query?.Length ?? 0;
                while (pos <= queryLength - 1)
                {
                    if (Query[pos] == '&')
                        break;
                    pos++;
                }

                result = SBStrUtils.__Global.StringSubstring(Query, start, pos - start);
            }
            finally
            {
                // prefix is handed to ReleaseString on every exit, including the early return when
                // the key is absent.
                SBUtils.__Global.ReleaseString(ref prefix);
            }
            return result;
        }

        /// <summary>
        /// Accepts an optional '/', then '[', a decimal piece number with no leading zeros, then
        /// "].piece" or "].last.piece", ignoring case in that tail. The shortest valid form,
        /// "[0].piece", has 9 characters, so the length test also makes the indexing below stay in
        /// range. "/[12].LAST.piece" passes. "[007].piece" fails because only the single '0' is
        /// consumed and the tail then starts with "07".
        /// </summary>
        public static bool IsLogicalItemSuffixName(string SuffixName)
        {
            bool result = (SuffixName?.Length ?? 0) >= 9;
            if (!result)
                return result;

            int pos = 0;
            if (SuffixName[pos] == '/')
                pos++;

            if (SuffixName[pos] != '[')
                return false;
            pos++;

            // A '0' is taken as a complete number on its own. Any other first digit is followed by
            // as many digits as remain.
            if (SuffixName[pos] == '0')
                pos++;
            else if (SuffixName[pos] >= '1' && SuffixName[pos] <= '9')
            {
                pos++;
                while (pos <= SuffixName.Length - 1 && SuffixName[pos] >= '0' && SuffixName[pos] <= '9')
                    pos++;
            }
            else
                return false;

            // Lowercasing only the tail is what makes the "].piece" keywords case-insensitive. The
            // number and bracket are checked character by character above.
            string tail = SBStrUtils.__Global.StringToLowerInvariant(SBStrUtils.__Global.StringSubstring(SuffixName, pos));
            result = tail == "].piece" || tail == "].last.piece";
            SBUtils.__Global.ReleaseString(ref tail);
            return result;
        }

        /// <summary>
        /// Parses the same grammar as IsLogicalItemSuffixName and returns the piece number,
        /// throwing EElOfficeXMLParseError wherever that method would return false.
        /// "/[3].last.piece" returns 3 with IsLast true. "[0].piece" returns 0 with IsLast false.
        /// </summary>
        public static int ParseLogicalItemSuffixName(string SuffixName, ref bool IsLast)
        {
            int pieceNumber = 0;
            // IsLast is cleared before any check, so it reads false if a parse error is thrown.
            IsLast = false;

            if ((SuffixName?.Length ?? 0) < 9)
                throw new SBOfficeCommon.EElOfficeXMLParseError(734209, SInvalidLogicalItemSuffixName, SuffixName);

            int pos = 0;
            if (SuffixName[pos] == '/')
                pos++;

            if (SuffixName[pos] != '[')
                throw new SBOfficeCommon.EElOfficeXMLParseError(734209, SInvalidLogicalItemSuffixName, SuffixName);
            pos++;

            if (SuffixName[pos] == '0')
                pos++;
            else if (SuffixName[pos] >= '1' && SuffixName[pos] <= '9')
            {
                // Builds the number in decimal one digit at a time. For "[42]" it goes 4, then
                // 4*10+2 = 42.
                pieceNumber = SuffixName[pos] - '0';
                pos++;
                while (pos <= SuffixName.Length - 1 && SuffixName[pos] >= '0' && SuffixName[pos] <= '9')
                {
                    pieceNumber = pieceNumber * 10 + (SuffixName[pos] - '0');
                    pos++;
                }
            }
            else
                throw new SBOfficeCommon.EElOfficeXMLParseError(734209, SInvalidLogicalItemSuffixName, SuffixName);

            string tail = SBStrUtils.__Global.StringToLowerInvariant(SBStrUtils.__Global.StringSubstring(SuffixName, pos));
            if (tail == "].last.piece")
                IsLast = true;
            else if (tail != "].piece")
            {
                // The tail string is released before the throw as well, matching the normal path
                // below.
                SBUtils.__Global.ReleaseString(ref tail);
                throw new SBOfficeCommon.EElOfficeXMLParseError(734209, SInvalidLogicalItemSuffixName, SuffixName);
            }

            SBUtils.__Global.ReleaseString(ref tail);
            return pieceNumber;
        }

        /// <summary>
        /// Inverse of ParseLogicalItemSuffixName: (5, false) gives "/[5].piece" and (2, true, true)
        /// gives "[2].last.piece". Only non-negative numbers round-trip, since the parser rejects a
        /// '-' after '['.
        /// </summary>
        public static string FormatLogicalItemSuffixName(int PieceNumber, bool IsLast, bool SkipSlash = false)
        {
            string result = "";
            if (!SkipSlash)
                result = "/";

            result = result + "[" + SBStrUtils.__Global.IntToStr(PieceNumber);
            if (IsLast)
                result += "].last.piece";
            else
                result += "].piece";
            return result;
        }

        /// <summary>
        /// Escapes a string into a name built only from ASCII letters, digits and '-'. Every other
        /// character, '_' and '.' included, becomes "_x", four hex digits from IntToHex, then "_".
        /// A space (0x20) therefore becomes "_x0020_". A null or empty input gives "".
        /// </summary>
        public static string EncodeXMLNameSimple(string Str)
        {
            int length = Str?.Length ?? 0;
            System.Text.StringBuilder builder = new System.Text.StringBuilder(length);
            for (int i = 0; i <= length - 1; i++)
            {
                char ch = Str[i];
                if ((ch >= '0' && ch <= '9') || (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || ch == '-')
                    builder.Append(ch);
                else
                {
                    builder.Append("_x");
                    builder.Append(SBUtils.__Global.IntToHex(ch, 4));
                    // A valid surrogate pair is written as one escape holding both UTF-16 units,
                    // eight hex digits in total, and the loop skips the low half. A lone surrogate
                    // is escaped on its own with four digits.
                    if (i < length - 1 && ch >= 0xD800 && ch <= 0xDBFF && Str[i + 1] >= 0xDC00 && Str[i + 1] <= 0xDFFF)
                    {
                        builder.Append(SBUtils.__Global.IntToHex(Str[i + 1], 4));
                        i++;
                    }
                    builder.Append('_');
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the first free id of the form "idRel" plus a number, trying 1, 2, 3 and so on.
        /// With idRel1 and idRel2 taken it returns "idRel3", and if only idRel2 exists it reuses
        /// "idRel1". Nothing is reserved, so the relationship must be added before the next call or
        /// the same id comes back. Relationships must not be null.
        /// </summary>
        public static string GenerateUniqueIdForRelationship(TElOfficeOpenXMLRelationships Relationships)
        {
            string id = "idRel";
            int index = 1;
            while (Relationships.GetRelationshipById(id + SBStrUtils.__Global.IntToStr(index)) != null)
                index++;
            id += SBStrUtils.__Global.IntToStr(index);
            return id;
        }

        public static SBOfficeCommon.TSBOfficeOpenXMLDocumentType GetOpenXMLDocumentTypeFromContentType(string ContentType)
        {
            // Comparison is exact and case-sensitive, as C# string == is ordinal. Any other value,
            // null included, falls through to Unknown.
            if (ContentType == ooxmlWordprocessingMLContentType || ContentType == ooxmlWordMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Document;
            if (ContentType == ooxmlWordprocessingMLTemplateContentType || ContentType == ooxmlWordTemplateMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.DocumentTemplate;
            if (ContentType == ooxmlSpreadsheetMLContentType || ContentType == ooxmlExcelMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Spreadsheet;
            if (ContentType == ooxmlSpreadsheetMLTemplateContentType || ContentType == ooxmlExcelTemplateMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.SpreadsheetTemplate;
            // The binary and add-in kinds have only a macro-enabled content type here, so each is
            // matched by a single constant.
            if (ContentType == ooxmlExcelBinaryMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.SpreadsheetBinary;
            if (ContentType == ooxmlExcelAddInMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.SpreadsheetAddIn;
            if (ContentType == ooxmlPresentationMLContentType || ContentType == ooxmlPowerPointMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Presentation;
            if (ContentType == ooxmlPresentationMLTemplateContentType || ContentType == ooxmlPowerPointTemplateMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.PresentationTemplate;
            if (ContentType == ooxmlPresentationMLSlideshowContentType || ContentType == ooxmlPowerPointSlideshowMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.PresentationSlideshow;
            if (ContentType == ooxmlPowerPointAddInMacroEnabledContentType)
                return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.PresentationAddIn;
            return SBOfficeCommon.TSBOfficeOpenXMLDocumentType.Unknown;
        }

        public static SBOfficeCommon.TSBOpenOfficeDocumentType GetOpenDocumentTypeFromMimeType(string MimeType)
        {
            // Each MIME type maps to exactly one enum value by exact, case-sensitive match.
            // Unmatched or null input gives Unknown.
            if (MimeType == odfOpenDocumentTextMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.Text;
            if (MimeType == odfOpenDocumentTextTemplateMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.TextTemplate;
            if (MimeType == odfOpenDocumentTextMasterMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.TextMaster;
            if (MimeType == odfOpenDocumentTextWebMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.TextWeb;
            if (MimeType == odfOpenDocumentSpreadsheetMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.Spreadsheet;
            if (MimeType == odfOpenDocumentSpreadsheetTemplateMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.SpreadsheetTemplate;
            if (MimeType == odfOpenDocumentDrawingMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.Drawing;
            if (MimeType == odfOpenDocumentDrawingTemplateMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.DrawingTemplate;
            if (MimeType == odfOpenDocumentPresentationMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.Presentation;
            if (MimeType == odfOpenDocumentPresentationTemplateMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.PresentationTemplate;
            if (MimeType == odfOpenDocumentChartMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.Chart;
            if (MimeType == odfOpenDocumentChartTemplateMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.ChartTemplate;
            if (MimeType == odfOpenDocumentImageMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.Image;
            if (MimeType == odfOpenDocumentImageTemplateMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.ImageTemplate;
            if (MimeType == odfOpenDocumentFormulaMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.Formula;
            if (MimeType == odfOpenDocumentFormulaTemplateMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.FormulaTemplate;
            if (MimeType == odfOpenDocumentDatabaseMimeType)
                return SBOfficeCommon.TSBOpenOfficeDocumentType.Database;
            return SBOfficeCommon.TSBOpenOfficeDocumentType.Unknown;
        }

        /// <summary>
        /// Takes a full code point as uint, so supplementary-plane characters are tested whole
        /// rather than as surrogate halves. Everything below 0xA0 is rejected, which covers ASCII
        /// and the C1 controls. The ranges leave out surrogates and private use (0xD800 to 0xF8FF),
        /// 0xFDD0 to 0xFDEF, 0xFFF0 to 0xFFFF, and the last two code points of every plane. The
        /// final block starts at 0xE1000, so 0xE0000 to 0xE0FFF are also rejected.
        /// </summary>
        internal static bool is_ucschar(uint c)
        {
            if (c < 0xA0u)
                return false;

            return (c >= 0xA0u && c <= 0xD7FFu) ||
                (c >= 0xF900u && c <= 0xFDCFu) ||
                (c >= 0xFDF0u && c <= 0xFFEFu) ||
                (c >= 0x10000u && c <= 0x1FFFDu) ||
                (c >= 0x20000u && c <= 0x2FFFDu) ||
                (c >= 0x30000u && c <= 0x3FFFDu) ||
                (c >= 0x40000u && c <= 0x4FFFDu) ||
                (c >= 0x50000u && c <= 0x5FFFDu) ||
                (c >= 0x60000u && c <= 0x6FFFDu) ||
                (c >= 0x70000u && c <= 0x7FFFDu) ||
                (c >= 0x80000u && c <= 0x8FFFDu) ||
                (c >= 0x90000u && c <= 0x9FFFDu) ||
                (c >= 0xA0000u && c <= 0xAFFFDu) ||
                (c >= 0xB0000u && c <= 0xBFFFDu) ||
                (c >= 0xC0000u && c <= 0xCFFFDu) ||
                (c >= 0xD0000u && c <= 0xDFFFDu) ||
                (c >= 0xE1000u && c <= 0xEFFFDu);
        }

        /// <summary>
        /// The range '&amp;' through ',' covers &amp; ' ( ) * + and the comma, so the full set is !
        /// $ &amp; ' ( ) * + , ; =.
        /// </summary>
        internal static bool is_sub_delims(char c)
        {
            return c == '!' || c == '$' || (c >= '&' && c <= ',') || c == ';' || c == '=';
        }

        /// <summary>
        /// True only for ASCII letters, digits and the four marks - . _ ~. No character above 0x7F
        /// passes.
        /// </summary>
        internal static bool is_unreserved(char c)
        {
            return c == '-' || c == '.' || (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') ||
                (c >= 'a' && c <= 'z') || c == '_' || c == '~';
        }

        /// <summary>
        /// A single path character: unreserved, sub-delims, ':' or '@'. '%' is not accepted here,
        /// and is_hexchar tests the digits that may follow one.
        /// </summary>
        internal static bool is_pchar(char c)
        {
            return is_unreserved(c) || is_sub_delims(c) || c == ':' || c == '@';
        }

        /// <summary>
        /// Accepts hex digits in either case, so "%2f" and "%2F" both pass the digit check.
        /// </summary>
        internal static bool is_hexchar(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
        }

        /// <summary>
        /// Looks up the attribute in the manifest namespace first and falls back to the element's
        /// indexer with the bare local name. The fallback also runs when the namespaced lookup
        /// returns an empty string, not only null. Whatever the second lookup returns is passed
        /// back unchanged.
        /// </summary>
        internal static string GetManifestAttribute(SBXMLCore.TElXMLDOMElement Element, string LocalName)
        {
            string value = Element.GetAttributeNS(odfManifestNamespace, LocalName);
            if ((value?.Length ?? 0) == 0)
                value = Element[LocalName];
            return value;
        }
    }
}
