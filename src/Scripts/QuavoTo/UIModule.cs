/*
 * Records dialogue text, the speaker and text-box visibility as permanent state, and popups,
 * fades, flashes, quakes and text-animation restarts as immediate events. ApplyState pushes
 * changed permanent fields to GameUIManager and fires each immediate event that is present. An
 * open popup sets m_busyMsgBox, which keeps IsReady false until the popup's close callback or
 * Force clears it. Init resets that flag and drops the nickname table, which is reloaded from the
 * canvas text resource on next use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// 화면 UI를 연출하는 모듈.
	/// </summary>
	public class UIModule : ModuleBase<UIModule>
	{
		internal class PermanentState : SceneStateManager.StatePrototype
		{
			public string speakerName;
			public string text;
			public bool textHidden = true;

			public string GetName() { return "ui"; }
		}
		internal class ImmediateState : SceneStateManager.StatePrototype
		{
			public bool restartTextAnimation;
			public PopupEvent popup;
			public FadeScreenUI.FADE_TYPE? fade;
			public bool flash;
			public QuakeEvent quake;

			public class QuakeEvent
			{
				public CameraManager.QUAKE_TYPE type = CameraManager.QUAKE_TYPE.HORIZONTAL;
				public float duration = 0.3F, strength = 0.3F;
			}
			public class PopupEvent
			{
				public string title;
				public string content;
			}

			public string GetName() { return "ui"; }
		}

		public override bool ApplyCommandToState(String name, List<string> args, SceneStateManager.State state, CommandEngine engine)
		{
			switch (name)
			{
				case "content":
					// Needs two arguments, speaker then text, and also shows the text box and
					// restarts its animation.
					state.Permanent<PermanentState>().speakerName = args[0];
					state.Permanent<PermanentState>().text = args[1];
					state.Permanent<PermanentState>().textHidden = false;
					state.Immediate<ImmediateState>().restartTextAnimation = true;
					break;
				case "hide_text":
					// With no argument the box is hidden. An argument other than true/false yields
					// false, which shows it.
					state.Permanent<PermanentState>().textHidden = args.Count > 0 ? ParseBool(args[0], false) : true;
					break;

				case "popup":
					{
						// Positional args fill title then content, either may also be given by
						// name, and a missing one stays null.
						var na = NamedArgs(args, 0, "title", "content");
						var pe = new ImmediateState.PopupEvent();
						na.TryGetValue("title", out pe.title);
						na.TryGetValue("content", out pe.content);
						state.Immediate<ImmediateState>().popup = pe;
						SceneStateManager.RequestApply(); // 즉각 반응해야 한다
					}
					break;
				case "flash":
					state.Immediate<ImmediateState>().flash = true;
					break;
				case "fadein":
					state.Immediate<ImmediateState>().fade = FadeScreenUI.FADE_TYPE.IN;
					break;
				case "fadeout":
					state.Immediate<ImmediateState>().fade = FadeScreenUI.FADE_TYPE.OUT;
					break;
				case "quake":
					var ev = new ImmediateState.QuakeEvent();
					// All three values are read only when at least three args are given; otherwise
					// the defaults stay (horizontal, 0.3, 0.3). The type is vertical when the
					// second arg contains "v".
					if (args.Count > 2)
					{
						ev.duration = Convert.ToSingle(args[0], CultureInfo.InvariantCulture);
						ev.type = args[1].Contains("v") ? CameraManager.QUAKE_TYPE.VERTICAL : CameraManager.QUAKE_TYPE.HORIZONTAL;
						ev.strength = Convert.ToSingle(args[2], CultureInfo.InvariantCulture);
					}
					state.Immediate<ImmediateState>().quake = ev;
					break;
				default:
					return false;
			}
			return true;
		}

		// for Seek
		public override void Force(bool playing)
		{
			// Clearing the flag makes IsReady true again without closing any popup.
			if (m_busyMsgBox)
				m_busyMsgBox = false;
		}

		public override void Init()
		{
			m_busyMsgBox = false;
			m_legacyNicknames = null;
		}

		public override bool IsReady()
		{
			return !m_busyMsgBox;
		}

		Dictionary<string, string> m_legacyNicknames;
		bool m_busyMsgBox;

		/// <summary>
		/// The table exists before loading, so missing text, a wrong root or malformed XML leave it
		/// empty. It is not reloaded until Init clears it.
		/// </summary>
		private void LoadLegacyNicknames()
		{
			m_legacyNicknames = new Dictionary<string, string>();

			var text = ResourcesProvider.LoadText("canvas");
			if (string.IsNullOrEmpty(text))
				return;

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			try
			{
				doc.LoadXml(text);
				var root = doc.DocumentElement;
				if (root == null || root.Name != "canvas")
					return;


				var nodeList = root.SelectNodes("character");
				// Elements lacking either attribute are skipped, and a repeated name keeps the
				// last nickname.
				foreach (System.Xml.XmlElement node in nodeList)
				{
					string name = node.GetAttribute("name");
					string nickname = node.GetAttribute("nickname");
					if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(nickname))
						continue;
					m_legacyNicknames[name] = nickname;
				}
			}
			catch (System.Xml.XmlException) { }
		}

		public override void ApplyState(CommandEngine engine, SceneStateManager.State state_, SceneStateManager.State applied_)
		{
			// check states
			var current = state_.Permanent<PermanentState>();
			var applied = applied_.Permanent<PermanentState>();

			if (!string.Equals(current.text, applied.text))
			{
				// Player-name substitution runs on the text, and a null result is shown as empty.
				string text = GameManager.ReplacePlayerName(current.text);
				GameUIManager.Instance.ChangeText(text ?? "", true);
				applied.text = current.text;
			}
			if (!string.Equals(current.speakerName, applied.speakerName))
			{
				string sname = current.speakerName;
				string nickname = null;

				// Loaded on the first speaker change after Init.
				if (m_legacyNicknames == null)
					LoadLegacyNicknames();
				if (!string.IsNullOrEmpty(current.speakerName))
					m_legacyNicknames.TryGetValue(current.speakerName, out nickname);
				// A speaker with a nickname entry shows that nickname after player-name
				// substitution; any other speaker shows the stored name.
				if (nickname != null)
					sname = GameManager.ReplacePlayerName(nickname);

				GameUIManager.Instance.ChangeSpeakerText(sname);
				applied.speakerName = current.speakerName;
			}
			if (current.textHidden != applied.textHidden)
			{
				GameUIManager.Instance.TextBoxHidden = current.textHidden;
				applied.textHidden = current.textHidden;
			}

			var immediate = state_.Immediate<ImmediateState>();
			// The flag is set before the popup opens, so IsReady turns false at once.
			if (immediate.popup != null)
			{
				// alert sent
				m_busyMsgBox = true;
				GameUIManager.Instance.OpenPopupConfirm(immediate.popup.title, immediate.popup.content, () =>
				{
					// alert closed
					m_busyMsgBox = false;
				});
			}
			if (immediate.fade != null)
			{
				GameUIManager.Instance.FadeScreen.Fade(immediate.fade.Value);
			}
			// Flash goes through FadeScreen.Fade, so when both are set in one step the flash
			// replaces the fade started just above.
			if (immediate.flash)
			{
				GameUIManager.Instance.FadeScreen.Flash();
			}
			if (immediate.quake != null)
			{
				CameraManager.Instance.Quake(immediate.quake.duration, immediate.quake.type, immediate.quake.strength);
			}
			if (immediate.restartTextAnimation)
			{
				GameUIManager.Instance.RestartTextAnimation();
			}
		}

		#region JSON I/O
		public override void StateFromJSON(string json, SceneStateManager.State state)
		{
			state.permanent.FromJson<PermanentState>(json);
			state.immediate.FromJson<ImmediateState>(json);
		}
		#endregion
	}
}
