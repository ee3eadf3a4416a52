/// <summary>
/// Holds one integer constant, Value, equal to 2336, and nothing else.
/// </summary>
public class ModuleCode {
    public const int Value = 2336;
    public ModuleCode() {
    }
}
