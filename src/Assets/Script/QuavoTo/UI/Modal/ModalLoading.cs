/*
 * Loading-overlay modal that adds nothing to the base modal's Init.
 */
using UnityEngine;
using UnityEngine.UI;



namespace QuavoTo
{
    public class ModalLoading : GNUIModal
    {
        public override void Init()
        {
            base.Init();
        }
    }
}
