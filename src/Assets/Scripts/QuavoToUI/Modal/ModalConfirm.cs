/*
 * Shows a confirmation modal whose message, optional title and OK action come from Data; OnOK runs
 * the action, if one is set, and then hides the modal.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace QuavoTo {
	public class ModalConfirm : GNUIModal {
		[SerializeField] private Text m_Message;
		[SerializeField] private Text m_Title;

		Action cbOk;

		private void Awake() {

		}

		public override void Init() {
			base.Init();
			m_Message.text = string.Empty;
		}

		/// <summary>
		/// Data is read one frame after Init blanks the message; without both cbOk and message
		/// nothing is filled in, and OK only hides the modal.
		/// </summary>
		public override void ExecuteAfterOneFrame() {
			base.ExecuteAfterOneFrame();
			if(this.Data != null && this.Data.ContainsKey("cbOk") && this.Data.ContainsKey("message")) {
				if(m_Message != null) {
					m_Message.text = (string)this.Data["message"];
				}

				if(m_Title != null && this.Data.ContainsKey("title")) {
					m_Title.text = (string)this.Data["title"];
				}

				cbOk = (Action)this.Data["cbOk"];
			}
		}

		public void OnOK() {
			if(cbOk != null) {
				cbOk();
			}

			Hide();
		}
	}
}
