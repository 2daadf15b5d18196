namespace QuavoTo
{
    /// <summary>
    /// The in-game popup panel slot of GameUIManager.
    /// </summary>
    public class PopupUI : GNUIGameComponent
    {
    }
}
