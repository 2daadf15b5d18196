namespace QuavoTo
{
    public class GNUIModal : GNUIBase
    {
        public bool HideOtherModals = false;
    }
}
