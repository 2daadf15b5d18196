/*
 * History panel that hides itself on Init; Open only reads an optional message string from its
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
public class GameHistoryUI : GNUIGameComponent
{
	[SerializeField] private GameObject m_Content;
	[SerializeField] private ScrollRect m_ScrollRect;

	public override void Init()
	{
		base.Init();

		Hide();
	}

	public void Open(Dictionary<string, object> data = null)
	{
		if (data != null && data.ContainsKey("message"))
		{
			string message = (string) data["message"];
		}
	}

	/// <summary>
	/// Waits one frame, toggles the scroll view off and on, then scrolls it to the right and
	/// bottom.
	/// </summary>
	IEnumerator ResizeItems()
	{
		yield return null;
		m_ScrollRect.gameObject.SetActive(false);
		m_ScrollRect.gameObject.SetActive(true);

		m_ScrollRect.normalizedPosition = new Vector2(1f, 0f);
	}

	private void Update()
	{
	}
}
}
