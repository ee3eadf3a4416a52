/// <summary>
/// Empty class with only a public parameterless constructor and no other members.
/// </summary>
public class EmptyTypeA {
    public EmptyTypeA() {
    }
}
