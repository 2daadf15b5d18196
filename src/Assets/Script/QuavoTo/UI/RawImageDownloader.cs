using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    [RequireComponent(typeof(RawImage))]
    public class RawImageDownloader : MonoBehaviour
    {
        public void LoadImage(string url, Action cb = null)
        {
            DownloadManager.Instance.DownloadTexture(url, new Dictionary<string, object>(), (Texture2D texture) =>
            {
                // destroyed while downloading
                if (this == null)
                {
                    return;
                }

                GetComponent<RawImage>().texture = texture;

                if (cb != null)
                {
                    cb();
                }
            });
        }
    }
}
