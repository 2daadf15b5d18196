using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    /// <summary>
    /// 検索結果のドラマ
    /// </summary>
    public class SearchProductItem : GNUIComponent
    {
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Comment;

        public void OnClick()
        {
            var sdmd = (SimpleDramaMasterData)Data["SimpleDramaMasterData"];
            UIManager.OpenDramaPage(sdmd.DramaId);
        }

        public override void Init()
        {
            base.Init();
            m_Title.SetText(string.Empty);
            m_Comment.SetText(string.Empty);
        }

        public override void ExecuteAfterOneFrame()
        {
            base.ExecuteAfterOneFrame();
            if (Data != null && Data.ContainsKey("SimpleDramaMasterData")) {
                var sdmd = (SimpleDramaMasterData)Data["SimpleDramaMasterData"];
                m_Title.SetText(sdmd.title);
                m_Comment.SetText(sdmd.comment);
            }
        }
    }
}
