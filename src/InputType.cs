/// <summary>
/// Kept in PlayerPrefs "InputType" as its int.
/// </summary>
public enum InputType
{
    Tilt = 0,
    Buttons = 1
}
