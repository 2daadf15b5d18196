namespace QuavoTo
{
    public class GNUIHeader : GNUIBase
    {
    }
}
