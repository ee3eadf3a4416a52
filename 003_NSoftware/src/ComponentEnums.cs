/// <summary>
/// Defines three int-backed enums, each with the same four values, 0 through 3.
/// </summary>
public enum ChoiceA : int {
    Option0 = 0,
    Option1 = 1,
    Option2 = 2,
    Option3 = 3,
}

public enum ChoiceB : int {
    Option0 = 0,
    Option1 = 1,
    Option2 = 2,
    Option3 = 3,
}

public enum ChoiceC : int {
    Option0 = 0,
    Option1 = 1,
    Option2 = 2,
    Option3 = 3,
}
