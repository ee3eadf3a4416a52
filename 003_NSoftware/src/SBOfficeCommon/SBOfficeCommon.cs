/*
 * Shared vocabulary for the Office code: enums for the container format and for the document kinds
 * in binary, Open XML and OpenDocument files, a two-part version, and delegates for progress and
 * temporary streams. Several enums give one value more than one name, and __Global re-exports
 * chosen members as typed constants.
 */
using System;
using System.IO;

namespace SBOfficeCommon
{
    public delegate void TSBOfficeCloseTemporaryStreamEvent(object Sender, Stream Stream);
    /// <summary>
    /// ExpectedSize is a long hint. Stream and FreeOnClose are both ref, so the caller receives the
    /// handler's assignments, and a handler that assigns nothing leaves the caller's initial values
    /// in place.
    /// </summary>
    public delegate void TSBOfficeCreateTemporaryStreamEvent(object Sender, long ExpectedSize, ref Stream Stream, ref bool FreeOnClose);
    public enum TSBOfficeDocumentFormat : int
    {
        Unknown = 0,
        Binary = 1,
        OpenXML = 2,
        OpenXPS = 3,
        OpenDocument = 4,
        // other names the callers use
        dfBinary = Binary,
        /// <summary>
        /// dfBinary, dfMSOffice and sbdfBinary all equal Binary (1), and the other aliases work the
        /// same way. They compare equal, cannot be separate case labels in one switch, and ToString
        /// on such a value returns only one of the names.
        /// </summary>
        dfMSOffice = Binary,
        sbdfBinary = Binary,
        dfOpenXML = OpenXML,
        dfOOXML = OpenXML,
        dfOpenXPS = OpenXPS,
        dfXPS = OpenXPS,
        dfOpenDocument = OpenDocument,
        dfOpenOffice = OpenDocument,
        odfOpenDocumentFormat = OpenDocument
    }
    public enum TSBOfficeBinaryDocumentType : int
    {
        Unknown = 0,
        Document = 1,
        Spreadsheet = 2,
        Presentation = 3,
        // other names the callers use
        dtUnknown = Unknown,
        dtWord = Document,
        dtExcel = Spreadsheet,
        dtPowerPoint = Presentation,
        sbodtWord = Document,
        sbodtExcel = Spreadsheet
    }

    /// <summary>
    /// Workbook is an alias of Spreadsheet here, value 3, which differs from Spreadsheet in the
    /// binary type enum, value 2. Compare values only within one enum.
    /// </summary>
    public enum TSBOfficeOpenXMLDocumentType : int
    {
        Unknown = 0,
        Document = 1,
        DocumentTemplate = 2,
        Spreadsheet = 3,
        SpreadsheetTemplate = 4,
        SpreadsheetBinary = 5,
        SpreadsheetAddIn = 6,
        Presentation = 7,
        PresentationTemplate = 8,
        PresentationSlideshow = 9,
        PresentationAddIn = 10,
        // other names the callers use
        Workbook = Spreadsheet
    }

    /// <summary>
    /// Percent arrives as an int, and Cancel is ref, so the handler's assignment reaches the
    /// raiser.
    /// </summary>
    public delegate void TSBOfficeProgressEvent(object Sender, int Percent, ref bool Cancel);

    public struct TSBOfficeVersion
    {
        public UInt16 Major;
        public UInt16 Minor;
    }

    public enum TSBOpenOfficeDocumentType : int
    {
        Unknown = 0,
        Text = 1,
        TextTemplate = 2,
        TextMaster = 3,
        TextWeb = 4,
        Spreadsheet = 5,
        SpreadsheetTemplate = 6,
        Drawing = 7,
        DrawingTemplate = 8,
        Presentation = 9,
        PresentationTemplate = 10,
        Chart = 11,
        ChartTemplate = 12,
        Image = 13,
        ImageTemplate = 14,
        Formula = 15,
        FormulaTemplate = 16,
        Database = 17,
    }

    /// <summary>
    /// These constants let callers write a member without its enum name, but they come from four
    /// enums, so a name spelled the same in several enums is taken from only one. __Global.Unknown
    /// is the format value 0, and __Global.Spreadsheet is the binary type value 2, not Open XML's
    /// 3.
    /// </summary>
    public static class __Global
    {
        public const TSBOfficeDocumentFormat Unknown = TSBOfficeDocumentFormat.Unknown;
        public const TSBOfficeDocumentFormat Binary = TSBOfficeDocumentFormat.Binary;
        public const TSBOfficeDocumentFormat OpenXML = TSBOfficeDocumentFormat.OpenXML;
        public const TSBOfficeDocumentFormat OpenXPS = TSBOfficeDocumentFormat.OpenXPS;
        public const TSBOfficeDocumentFormat OpenDocument = TSBOfficeDocumentFormat.OpenDocument;

        public const TSBOfficeBinaryDocumentType Document = TSBOfficeBinaryDocumentType.Document;
        public const TSBOfficeBinaryDocumentType Spreadsheet = TSBOfficeBinaryDocumentType.Spreadsheet;
        public const TSBOfficeBinaryDocumentType Presentation = TSBOfficeBinaryDocumentType.Presentation;

        public const TSBOfficeOpenXMLDocumentType DocumentTemplate = TSBOfficeOpenXMLDocumentType.DocumentTemplate;
        public const TSBOfficeOpenXMLDocumentType SpreadsheetTemplate = TSBOfficeOpenXMLDocumentType.SpreadsheetTemplate;
        public const TSBOfficeOpenXMLDocumentType SpreadsheetBinary = TSBOfficeOpenXMLDocumentType.SpreadsheetBinary;
        public const TSBOfficeOpenXMLDocumentType SpreadsheetAddIn = TSBOfficeOpenXMLDocumentType.SpreadsheetAddIn;
        public const TSBOfficeOpenXMLDocumentType PresentationTemplate = TSBOfficeOpenXMLDocumentType.PresentationTemplate;
        public const TSBOfficeOpenXMLDocumentType PresentationSlideshow = TSBOfficeOpenXMLDocumentType.PresentationSlideshow;
        public const TSBOfficeOpenXMLDocumentType PresentationAddIn = TSBOfficeOpenXMLDocumentType.PresentationAddIn;

        /// <summary>
        /// PresentationTemplate and SpreadsheetTemplate above come from the Open XML enum (8 and
        /// 4). The OpenDocument template values of those kinds (10 and 6) have no constant here and
        /// need the enum prefix.
        /// </summary>
        public const TSBOpenOfficeDocumentType Text = TSBOpenOfficeDocumentType.Text;
        public const TSBOpenOfficeDocumentType TextTemplate = TSBOpenOfficeDocumentType.TextTemplate;
        public const TSBOpenOfficeDocumentType TextMaster = TSBOpenOfficeDocumentType.TextMaster;
        public const TSBOpenOfficeDocumentType TextWeb = TSBOpenOfficeDocumentType.TextWeb;
        public const TSBOpenOfficeDocumentType Drawing = TSBOpenOfficeDocumentType.Drawing;
        public const TSBOpenOfficeDocumentType DrawingTemplate = TSBOpenOfficeDocumentType.DrawingTemplate;
        public const TSBOpenOfficeDocumentType Chart = TSBOpenOfficeDocumentType.Chart;
        public const TSBOpenOfficeDocumentType ChartTemplate = TSBOpenOfficeDocumentType.ChartTemplate;
        public const TSBOpenOfficeDocumentType Image = TSBOpenOfficeDocumentType.Image;
        public const TSBOpenOfficeDocumentType ImageTemplate = TSBOpenOfficeDocumentType.ImageTemplate;
        public const TSBOpenOfficeDocumentType Formula = TSBOpenOfficeDocumentType.Formula;
        public const TSBOpenOfficeDocumentType FormulaTemplate = TSBOpenOfficeDocumentType.FormulaTemplate;
        public const TSBOpenOfficeDocumentType Database = TSBOpenOfficeDocumentType.Database;
    }
}
