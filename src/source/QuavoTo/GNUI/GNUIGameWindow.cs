namespace QuavoTo
{
    public class GNUIGameWindow : GNUIBase
    {
    }
}
