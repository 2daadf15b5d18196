/*
 * History line whose size follows its text. The text box takes m_Wrap's size with width and height
 * swapped, and the item is then resized from the text's preferred height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    public class GameHistoryItem : GNUIComponent
    {
        [SerializeField]
        private GameObject m_Wrap;
        [SerializeField]
        private Text m_Text;

        public override void Init()
        {
            base.Init();
            m_Text.SetText(string.Empty);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();

            RectTransform m_Rect = m_Wrap.gameObject.GetComponent<RectTransform>();

            RectTransform textRect = m_Text.gameObject.transform.GetComponent<RectTransform>();
            // Width becomes m_Wrap's height and height becomes its width; a 300 by 80 wrap gives
            // an 80 by 300 text box.
            textRect.sizeDelta = new Vector2(m_Rect.rect.height, m_Rect.rect.width);

            if (Data != null)
            {
                if (Data.ContainsKey("text"))
                {
                    var text = (string)Data["text"];
                    m_Text.SetText(text);

                    // The item gets the preferred height as x and the text width as y, then the
                    // text height is set to its preferred height so all of the text fits.
                    GetComponent<RectTransform>().sizeDelta = new Vector2(m_Text.preferredHeight, m_Text.rectTransform.sizeDelta.x);

                    m_Text.rectTransform.sizeDelta = new Vector2(m_Text.rectTransform.sizeDelta.x, m_Text.preferredHeight);
                }
            }
        }

    }
}
