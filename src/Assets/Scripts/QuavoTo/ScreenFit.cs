using UnityEngine;

namespace QuavoTo
{    
    [ExecuteInEditMode()]
    public class ScreenFit : MonoBehaviour
    {
        public enum FitType { NOBORDER = 0, EXACTFIT, SHOWALL, WIDTHFIT, HEIGHTFIT };
        public enum X_Pivot { CENTER = 0, RIGHT, LEFT };
        public enum Y_Pivot { CENTER = 0, BOTTOM, TOP };

        public FitType Type = FitType.NOBORDER;
        public Y_Pivot yPivot = Y_Pivot.CENTER;
        public X_Pivot xPivot = X_Pivot.CENTER;

        private SpriteRenderer _renderer;

        private void Awake()
        {
            Fit();
        }

        public SpriteRenderer Renderer {
            get {
                return gameObject.GetComponentCache(ref _renderer);
            }
        }

        void OnValidate()
        {
            Fit();
        }

        public void Clear()
        {
            Renderer.sprite = null;
        }

        void Fit()
        {
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            if (Renderer.sprite == null)
                return;

            float spriteWidth = Renderer.sprite.bounds.size.x;
            float spriteHeight = Renderer.sprite.bounds.size.y;
            if (spriteWidth == 0 || spriteHeight == 0)
                return;

            float cameraHeight = Camera.main.orthographicSize * 2;
            float cameraWidth = cameraHeight * ScreenUtil.aspect;

            float spriteScaleX = cameraWidth / spriteWidth;
            float spriteScaleY = cameraHeight / spriteHeight;

            if (Type == FitType.NOBORDER)
            {
                float scale = Mathf.Max(spriteScaleX, spriteScaleY);
                spriteScaleX = spriteScaleY = scale;
            }
            else if (Type == FitType.EXACTFIT)
            {
                // nothing to do, just use spriteScaleX, spriteScaleY value
            }
            else if (Type == FitType.SHOWALL)
            {
                float scale = Mathf.Min(spriteScaleX, spriteScaleY);
                spriteScaleX = spriteScaleY = scale;
            }
            else if (Type == FitType.WIDTHFIT)
            {
                float scale = spriteScaleX;
                spriteScaleX = spriteScaleY = scale;
            }
            else if (Type == FitType.HEIGHTFIT)
            {
                float scale = spriteScaleY;
                spriteScaleX = spriteScaleY = scale;
            }

            float spriteRealWidth = spriteWidth * spriteScaleX;
            float spriteRealHeight = spriteHeight * spriteScaleY;

            float leftMargin = (cameraWidth - spriteRealWidth) * 0.5f;  // margin of left edge and right edge
            float bottomMargin = (cameraHeight - spriteRealHeight) * 0.5f;  // margin of top edge and bottom edge; 

            float posX = 0.0f;
            float posY = 0.0f;
            if (Type != FitType.EXACTFIT)
            {
                if (xPivot == X_Pivot.RIGHT)
                    posX = leftMargin;
                else if (xPivot == X_Pivot.LEFT)
                    posX = leftMargin * -1;

                if (yPivot == Y_Pivot.TOP)
                    posY = bottomMargin;
                else if (yPivot == Y_Pivot.BOTTOM)
                    posY = bottomMargin * -1;
            }

            transform.localPosition = new Vector3(posX, posY, transform.localPosition.z);
            transform.localScale = new Vector3(spriteScaleX, spriteScaleY, 1.0f);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
