/// <summary>
/// Story runs the levels in build order with videos; Single plays one level and returns to the menu.
/// </summary>
public enum GameMode
{
    Story,
    Single
}
