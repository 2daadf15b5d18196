/*
 * Full-screen overlay that tweens its image's alpha under the tween name screenFade. FadeTask
 * wraps Fade as a coroutine, and Flash chains a short white fade-out into a white fade-in.
 * m_onFinish holds the running fade's callback so that a newer fade can run it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
public class FadeScreenUI : GNUIGameWindow
{
	public enum FADE_TYPE
	{
		IN,
		OUT
	}
	public enum FADE_COLOR
	{
		WHITE,
		BLACK
	}
	public Image fimage;
	private System.Action m_onFinish;


	public override void Init()
	{
		base.Init();

		fimage.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		iTween.StopByName("screenFade");
	}

	void SetAlpha(float alpha)
	{
		Color c = fimage.color;
		c.a = alpha;
		fimage.color = c;
	}

	public void Fade(FADE_TYPE ftype, float ftime = 0.5f, System.Action onFinish = null, FADE_COLOR fcolor = FADE_COLOR.BLACK)
	{
		// the fade that this one stops ends here, with its finish callback
		while (m_onFinish != null)
		{
			// The loop matters because a callback may start another fade. An interrupted Flash's
			// first callback starts the white fade-in, and that fade's callback is then run as
			// well.
			System.Action stopped = m_onFinish;
			m_onFinish = null;
			stopped();
		}
		fimage.gameObject.SetActive(true);

		fimage.color = fcolor == FADE_COLOR.BLACK ? Color.black : Color.white;

		iTween.StopByName("screenFade");
		m_onFinish = onFinish;
		System.Action closeAction = () =>
		{
			// Cleared before onFinish runs, so a fade started from that callback doesn't treat it
			// as interrupted.
			m_onFinish = null;
			if (ftype == FADE_TYPE.IN) fimage.gameObject.SetActive(false);
			if (onFinish != null) onFinish();
		};
		// IN runs alpha from 1 to 0 and then hides the image; OUT runs from 0 to 1 and leaves the
		// image covering the screen.
		float startAlpha = (ftype == FADE_TYPE.IN) ? 1.0f : 0.0f;
		float endAlpha = (ftype == FADE_TYPE.OUT) ? 1.0f : 0.0f;
		SetAlpha(startAlpha);
		iTween.ValueTo(gameObject, startAlpha, endAlpha, delegate (float newAlpha) { SetAlpha(newAlpha); }, ftime, closeAction, "screenFade", 0);
	}

	public IEnumerator FadeTask(FADE_TYPE ftype, float ftime = 0.5f, FADE_COLOR fcolor = FADE_COLOR.BLACK)
	{
		bool fading = true;
		Fade(ftype, ftime, () => { fading = false; }, fcolor);
		while (fading)
			yield return null;
	}

	public void Flash(System.Action onFinish = null)
	{
		Fade(FADE_TYPE.OUT, 0.15f, () =>
		{
			Fade(FADE_TYPE.IN, 0.2f, onFinish, FADE_COLOR.WHITE);
		}, FADE_COLOR.WHITE);
	}
}
}
