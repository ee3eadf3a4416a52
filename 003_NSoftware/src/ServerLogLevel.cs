/// <summary>
/// Log verbosity levels 0 to 3; Highest equals Verbose, the top level.
/// </summary>
internal class ServerLogLevel {
    public const int None = 0;
    public const int Errors = 1;
    public const int Warnings = 2;
    public const int Verbose = 3;
    public const int Highest = 3;
}
