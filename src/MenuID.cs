/// <summary>
/// Indexes of MenuManager's menus.
/// </summary>
public enum MenuID
{
    WinWindow = 4
}
