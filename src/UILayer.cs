/// <summary>
/// The canvas children that UIManager parents panels to.
/// </summary>
public enum UILayer
{
    Bot,
    Mid,
    Top,
    Sys
}
