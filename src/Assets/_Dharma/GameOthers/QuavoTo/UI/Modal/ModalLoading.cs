using UnityEngine;
using UnityEngine.UI;

using GNUI;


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
