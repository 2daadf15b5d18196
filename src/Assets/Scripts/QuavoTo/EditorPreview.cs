/*
 * Runs an in-editor preview of a script on a canvas and lets the user drag canvas objects. Init
 * resets everything, loads the canvas and game scene, then creates or reuses an "engine"
 * CommandEngine under the editor manager and replays the stored script. SetScript rebuilds a
 * "preview" command thread and runs it from the remembered command index, and Jump moves that
 * index. The script, command index and text-box flag are static, so they survive across instances
 * and Init calls.
 */
using System;
using UnityEngine;

namespace QuavoTo
{
	public class EditorPreview
	{
		private static string m_script;
		private string m_drag;
		private Vector2 m_dragPos;
		private float m_dragScale;
		private Vector2 m_dragMpos;
		private CommandEngine m_engine;
		private V1.CommandThreadV1 m_previewCommandThread;
		private static int m_previewCommandIdx;
		private static bool m_hideTextBox;
        /// <summary>
        /// Set when a drag ends; the next SetScript applies a new State before loading, then clears
        /// it.
        /// </summary>
        private bool m_needReapply;
        public static bool DragAndDropEnabled = true;

		/// <summary>
		/// Aborts after Finish if the canvas fails to load. The rest runs in the callback once the
		/// game scene has loaded, and the texture and audio caches are cleared only after the
		/// script has been restarted.
		/// </summary>
		public void Init(CanvasData data)
		{
			Finish();
			if (!CanvasManager.Load(data))
			{
				return;
			}

			GlobalSceneManager.LoadGameScene(() =>
			{
				m_engine = SingletonMonoBehaviour<EditorInteractManager>.Instance.transform.Find<CommandEngine>("engine");
				if (m_engine == null)
				{
					m_engine = SingletonMonoBehaviour<EditorInteractManager>.Instance.transform.AddChildGameObjectComponent<CommandEngine>("engine");
				}
				else
				{
					m_engine.transform.DestroyChildren();
				}
				SingletonMonoBehaviour<GameUIManager>.Instance.Clear();
				SingletonMonoBehaviour<GameUIManager>.Instance.Activate(true);
				SingletonMonoBehaviour<GameUIManager>.Instance.LoadComponentsEditor();
				SingletonMonoBehaviour<GameUIManager>.Instance.Paused = m_hideTextBox;

				SetScript(m_script);

				// Clear all cache Data
				SharedResources<Texture2D>.ClearAll();
				SharedResources<AudioClip>.ClearAll();

				Resources.UnloadUnusedAssets();
			});
		}

		public void SetScript(string script)
		{
			// The script is stored even before the engine exists, so Init's callback can replay
			// it.
			m_script = script;
			if (m_engine == null || string.IsNullOrEmpty(script)) return;
			if (SingletonMonoBehaviour<GameUIManager>.IsInstantiated())
			{
				GameUIManager.CloseAllModals();
			}
			if (m_previewCommandThread != null)
			{
				UnityEngine.Object.Destroy(m_previewCommandThread.gameObject);
			}
			m_previewCommandThread = m_engine.transform.AddChildGameObjectComponent<V1.CommandThreadV1>("preview");
			m_previewCommandThread.Init(m_engine, script, m_previewCommandIdx);
			if (m_previewCommandThread.Commands == null || m_previewCommandThread.Commands.Count == 0)
			{
				return;
			}
			// The index is clamped to the command count, e.g. 10 with 4 commands becomes 4. Init
			// received the unclamped value; LoadAndStop gets the clamped one.
			if (m_previewCommandIdx > m_previewCommandThread.Commands.Count)
			{
				m_previewCommandIdx = m_previewCommandThread.Commands.Count;
			}
			if (m_needReapply)
			{
				SceneStateManager.ApplyState(m_engine, new SceneStateManager.State());
				m_needReapply = false;
			}
			m_previewCommandThread.LoadAndStop(m_previewCommandIdx);
			while (!m_previewCommandThread.IsReadyToPlay) ;
			m_previewCommandThread.Run();
			EditorInteractManager.SendState();
		}

		public void SetText(string speaker, string text)
		{
			if (!SingletonMonoBehaviour<GameUIManager>.IsInstantiated())
			{
				return;
			}
			var str = GameManager.ReplacePlayerName(text);
			// Null text is shown as an empty string; the speaker text is passed on as returned.
			SingletonMonoBehaviour<GameUIManager>.Instance.ChangeText(str == null ? string.Empty : str, false);
			str = GameManager.ReplacePlayerName(speaker);
			SingletonMonoBehaviour<GameUIManager>.Instance.ChangeSpeakerText(str);
		}

		public void HideTextBox(bool hidden)
		{
			// Kept static so Init's callback can reapply it to the UI.
			m_hideTextBox = hidden;
			if (SingletonMonoBehaviour<GameUIManager>.IsInstantiated())
			{
				SingletonMonoBehaviour<GameUIManager>.Instance.Paused = hidden;
			}
		}

		public void Jump(int idx)
		{
			// Stored even with no thread, so the next SetScript starts from it.
			m_previewCommandIdx = idx;
			if (m_previewCommandThread == null)
			{
				return;
			}
			SetScript(m_script);
		}

		/// <summary>
		/// Scene state is reset and reapplied before the engine's children are destroyed; the
		/// preview thread is terminated last.
		/// </summary>
		public void Finish()
		{
			if (m_engine != null)
			{
				SceneStateManager.ResetState();
				SceneStateManager.ApplyState(m_engine);
				SceneStateManager.Init();
				m_engine.transform.DestroyChildren();
			}
			SingletonMonoBehaviour<SoundManager>.Instance.StopAll();
			if (SingletonMonoBehaviour<GameUIManager>.IsInstantiated())
			{
				SingletonMonoBehaviour<GameUIManager>.Instance.Paused = false;
				SingletonMonoBehaviour<GameUIManager>.Instance.Activate(false);
			}
			if (m_previewCommandThread != null)
			{
				m_previewCommandThread.Terminate();
			}
		}

		/// <summary>
		/// A left click picks an object by hit test, ignoring "background". While dragging, the
		/// offset from the press point is measured in canvas units divided by CameraScale and
		/// always applied to the starting values. With shift held, scale changes by 0.01 per unit
		/// of dx+dy, so 50 right and 50 up adds 1.0; otherwise the position moves. On release the
		/// editor is told and a reapply is flagged.
		/// </summary>
		public void Update()
		{
			if (Input.GetMouseButtonDown(0) && DragAndDropEnabled)
			{
				m_drag = CanvasManager.HitTest();
				if (m_drag == "background") m_drag = null;
				if (m_drag != null)
				{
					var ps = CanvasManager.GetObjectPosScale(m_drag);
					m_dragPos = ps.Pos;
					m_dragScale = ps.Scale;
					m_dragMpos = CanvasManager.ScreenToCanvas((Vector2)Input.mousePosition);
				}
			}

			if (m_drag != null)
			{
				Vector2 d = (CanvasManager.ScreenToCanvas((Vector2)Input.mousePosition) - m_dragMpos) / CanvasManager.CameraScale;
				Vector2 p = m_dragPos;
				float s = m_dragScale;
				if (EditorInteractManager.ShiftButton)
				{
					s += (d.x + d.y) * 0.01f;
				}
				else
				{
					p += d;
				}
				CanvasManager.SetPos(m_drag, p, s);

				if (Input.GetMouseButtonUp(0))
				{
					EditorInteractManager.OnPreviewUpdatePosScale(m_drag, p, s);
                    m_needReapply = true;

                    m_drag = null;
				}
			}
		}
	}
}
