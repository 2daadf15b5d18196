namespace QuavoTo
{
    public class GNUIModal : GNUIBase
    {
        public bool HideOtherModals = false;

        public override void Hide()
        {
            // Order is given by the modal stack of UIManager or GameUIManager; a modal loaded directly has none
            if (Order == 0)
            {
                base.Hide();
                return;
            }

            if (UIManager.IsInstantiated())
            {
                UIManager.HideModal(Order);
            }
            else
            {
                GameUIManager.HideModal(Order);
            }
            base.Hide();
            Destroy(gameObject);
        }
    }
}
