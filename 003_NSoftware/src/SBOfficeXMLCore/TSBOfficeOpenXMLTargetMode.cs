namespace SBOfficeXMLCore
{
    /// <summary>
    /// Whether a relationship target is inside the package or external.
    /// </summary>
    public enum TSBOfficeOpenXMLTargetMode: int
    {
        Internal = 0,
        External = 1,
        // other names the callers use
        tmInternal = Internal,
        tmExternal = External
    }
}
