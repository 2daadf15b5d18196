// Stand-in for UnityStandardAssets.ImageEffects: camera effects as plain components holding their settings; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public class ImageEffectBase : MonoBehaviour { }

    public class Grayscale : ImageEffectBase { }

    public class SepiaTone : ImageEffectBase { }

    public class Blur : MonoBehaviour { }

    public class ScreenOverlay : MonoBehaviour
    {
        public enum OverlayBlendMode { Multiply = 2, Overlay = 3 }
        public OverlayBlendMode blendMode = OverlayBlendMode.Overlay;
    }
}
