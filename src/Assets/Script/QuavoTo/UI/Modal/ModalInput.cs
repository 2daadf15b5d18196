/*
 * Shows a single-line text prompt whose title, message, placeholder, default value, OK callback,
 * validator and cancel policy all come from optional Data entries. Missing entries fall back to an
 * empty string, null or true. The current text is mirrored in m_text and re-validated on every
 * edit, so the OK button is enabled only while the validator accepts the text or when no validator
 * is given. OK passes m_text to the callback and hides the modal; cancel hides it only when
 * allowHide is true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace QuavoTo
{
    public class ModalInput : GNUIModal
    {
        [SerializeField]
        private Text m_title;

        [SerializeField]
        private Text m_message;

        [SerializeField]
        private InputField m_inputField;

        [SerializeField]
        private Button m_okButton;

        private Action<string> cbOK;
        /// <summary>
        /// Optional predicate on the current text; when it is null, every input, including an empty
        /// one, leaves OK enabled.
        /// </summary>
        private Func<string, bool> validateFunc;

        private string m_text = string.Empty;

        /// <summary>
        /// When false, OnCancel does nothing, so the modal can be closed only through OnOk.
        /// </summary>
        private bool allowHide = true;

        public override void Init()
        {
            base.Init();

            string title = string.Empty;
            string message = string.Empty;
            string placeholder = string.Empty;
            string defaultValue = string.Empty;

            if (Data != null)
            {
                title = Data.ContainsKey("title") ? (string)Data["title"] : string.Empty;
                message = Data.ContainsKey("message") ? (string)Data["message"] : string.Empty;
                placeholder = Data.ContainsKey("placeholder") ? (string)Data["placeholder"] : string.Empty;
                defaultValue = Data.ContainsKey("defaultValue") ? (string)Data["defaultValue"] : string.Empty;

                // Values must be of the cast types; a cbOk stored as a plain Action, for example,
                // would fail this cast.
                cbOK = Data.ContainsKey("cbOk") ? (Action<string>)Data["cbOk"] : null;
                validateFunc = Data.ContainsKey("validateFunc") ? (Func<string, bool>)Data["validateFunc"] : null;

                allowHide = Data.ContainsKey("allowHide") ? (bool)Data["allowHide"] : true;
            }

            m_text = defaultValue;
            m_title.SetText(title);
            m_message.SetText(message);
            m_inputField.placeholder.GetComponent<Text>().text = placeholder;
            m_inputField.text = defaultValue;
            // Validates the default value once so the OK button state is right before the first
            // edit.
            ValidateInputField();


            m_inputField.onValueChanged.AddListener((str) =>
            {
                m_text = m_inputField.text;
                ValidateInputField();
            });
        }

        void ValidateInputField()
        {
            if (validateFunc != null)
            {
                if (validateFunc(m_text))
                {
                    m_okButton.interactable = true;
                }
                else
                {
                    m_okButton.interactable = false;
                }
            }
            else
            {
                m_okButton.interactable = true;
            }
        }

        void Update()
        {
        }

        /// <summary>
        /// Does not re-run the validator; it relies on the button being non-interactable while the
        /// text is rejected.
        /// </summary>
        public void OnOk()
        {
            if (cbOK != null)
                cbOK(m_text);

            Hide();
        }

        public void OnCancel()
        {
            if (allowHide)
            {
                Hide();
            }
        }
    }
}
