namespace QuavoTo
{
    public class GNUIWindow : GNUIBase
    {
    }
}
