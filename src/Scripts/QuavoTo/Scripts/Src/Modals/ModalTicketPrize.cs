/*
 * After one frame, moves the prize modal under the UIManager canvas and resets its scale to one
 * and its local position to zero.
 */
using UnityEngine;

namespace QuavoTo {
	public class ModalTicketPrize : GNUIModal {
		public override void Init() {
			base.Init ();
		}

		public override void ExecuteAfterOneFrame() {
			base.ExecuteAfterOneFrame ();
            transform.parent = SingletonMonoBehaviour<UIManager>.Instance.m_CanvasObj.transform;
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
        }

	}
}
