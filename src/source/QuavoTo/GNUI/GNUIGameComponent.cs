namespace QuavoTo
{
    public class GNUIGameComponent : GNUIBase
    {
    }
}
