/*
 * Workbook calculation modes, with Unknown at 0.
 */
namespace SBOffice
{
    public enum TSBOfficeWorkbookCalculationMode : int
    {
        Unknown = 0,
        Manual = 1,
        Auto = 2,
        AutoNoTable = 3,
        FullCalculationOnLoad = 4,
    }
}
