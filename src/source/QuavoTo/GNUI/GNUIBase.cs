using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    public class GNUIBase : MonoBehaviour
    {
        public enum OVERLAY_TYPE
        {
            NONE,
            GRAY,
            BLUR,
            GRAY_BLUR
        }

        public OVERLAY_TYPE OverlayType = OVERLAY_TYPE.NONE;

        private Action<IDictionary<string, object>> m_callback;

        public IDictionary<string, object> Data
        { set; get; }

        public int Order
        { set; get; }

        public void Initialize(IDictionary<string, object> param, Action<IDictionary<string, object>> callback)
        {
            Data = param;
            m_callback = callback;
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Init()
        {
        }

        public virtual void ExecuteAfterOneFrame()
        {
        }

        public virtual void Resume()
        {
        }

        public virtual void OnFinal()
        {
        }

        public virtual void Hide()
        {
            HideImmediately();
        }

        public void HideImmediately()
        {
            gameObject.SetActive(false);
            OnFinal();

            if (m_callback != null)
            {
                m_callback(Data);
            }
        }
    }
}
