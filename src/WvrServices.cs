/// <summary>
/// State kept across scene loads.
/// </summary>
public static class WvrServices
{
    /// <summary>
    /// The room that was opened last, or null.
    /// </summary>
    public static WvrScene SceneLoaded;
}
