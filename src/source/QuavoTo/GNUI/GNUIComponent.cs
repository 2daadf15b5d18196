namespace QuavoTo
{
    public class GNUIComponent : GNUIBase
    {
    }
}
