/*
 * Story text box that shows a speaker name and types out the dialogue one character at a time.
 * RichParser strips rich text tags into a plain string and can rebuild any prefix with its tags
 * reinserted and closed, so a partly typed line is always valid markup. SetContext builds the
 * parser and starts an iTween value tween named typeLetters, whose updates call onTypeLetter with
 * the current character count. Stopping or completing the tween shows the full text and clears
 * TypeWriting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
	public class GameTextUI : GNUIGameComponent
	{
		public class RichParser
		{
			/// <summary>
			/// from and to are positions in the stripped text; to stays -1 while the tag has no
			/// closing tag.
			/// </summary>
			class Tag
			{
				public int from;
				public int to;
				public string open;
				public string close;
			}

			public string Text;

			List<Tag> m_tags;

			/// <summary>
			/// Each opening tag is recorded and removed. A closing tag closes the most recent
			/// unclosed tag and is removed too. A closing tag with nothing open, or a '&lt;' with
			/// no later '&gt;', is left in the text. Example: a&lt;b&gt;bc&lt;/b&gt;d becomes abcd,
			/// with &lt;b&gt; from 1 and &lt;/b&gt; at 3.
			/// </summary>
			public RichParser(string text)
			{
				Text = text;
				m_tags = new List<Tag>();

				int from = -1;
				while (true)
				{
					from = Text.IndexOf('<', from + 1);
					if (from < 0) break;
					int pos = from;
					from = Text.IndexOf('>', from + 1);
					if (from < 0) break;
					int length = from + 1 - pos;
					if (Text[pos + 1] == '/')
					{
						bool match = false;
						for (int i = m_tags.Count - 1; i >= 0; i--)
						{
							if (m_tags[i].to >= 0) continue;
							m_tags[i].to = pos;
							m_tags[i].close = Text.Substring(pos, length);
							match = true;
							break;
						}
						if (!match) continue;
					}
					else
					{
						Tag tag = new Tag();
						tag.open = Text.Substring(pos, length);
						tag.from = pos;
						tag.to = -1;
						m_tags.Add(tag);
					}
					Text = Text.Remove(pos, length);
					// The tag was removed, so moving back by its length makes the next search
					// start where the tag began.
					from -= length;
				}
			}

			public int Length
			{
				get { return Text.Length; }
			}

			/// <summary>
			/// Tags are inserted from last to first, so earlier positions stay valid. A tag cut by
			/// the prefix is closed at the cut: for abcd above with length 2, the result is
			/// a&lt;b&gt;b&lt;/b&gt;.
			/// </summary>
			public string GetText(int length)
			{
				if (length <= 0) return string.Empty;
				if (length > Length) length = Length;
				string output = Text.Substring(0, length);

				for (int i = m_tags.Count - 1; i >= 0; i--)
				{
					if (m_tags[i].from < length)
					{
						if (m_tags[i].to >= 0)
						{
							int to = (m_tags[i].to > length) ? length : m_tags[i].to, at = to;
							// the close goes after the markup of the tags inside this one, inserted already
							for (int j = i + 1; j < m_tags.Count; j++)
								if (m_tags[j].from < to) at += m_tags[j].open.Length + m_tags[j].close.Length;
							output = output.Insert(at, m_tags[i].close);
						}
						output = output.Insert(m_tags[i].from, m_tags[i].open);
					}
				}

				// if not last character and not typing a gap
				if (length < Length && !char.IsWhiteSpace(Text[length-1])  && !char.IsWhiteSpace(Text[length]))
				{
					// The rest of the word being typed is appended in a fully transparent color,
					// so it already takes up its space. For hello world at length 3, the visible
					// hel is followed by a hidden lo.
					output = output.Insert(output.Length, "<color=#00000000>");
					for (int i = length;i <= Length; i++)
					{
						if (i == Length || char.IsWhiteSpace(Text[i]))
						{
							output = output.Insert(output.Length, Text.Substring(length, i - length));
							break;
						}
					}
					output = output.Insert(output.Length, "</color>");
				}
				return output;
			}
		}

		[SerializeField]
		private bool UseTypeAnimation = true;
		[SerializeField]
		private RectTransform speakerBox;
		[SerializeField]
		private Text speakerName;
		[SerializeField]
		private Text context;

		/// <summary>
		/// True while the typing tween runs.
		/// </summary>
		private bool typeWriting = false;
		public bool TypeWriting { get { return typeWriting; } }

        private float m_lastSpeed = 0;

        private RichParser m_richParser;

		public override void Init()
		{
			base.Init();

			SetSpeakerName(string.Empty);
			SetContext(string.Empty, false);
 		}

		void OnDestroy()
		{
            iTween.StopByName("typeLetters");
        }

		void Update()
		{
		}

		public void OnPause()
		{
			SingletonMonoBehaviour<GameManager>.Instance.Pause();
		}

		public void SetSpeakerName(string name)
		{
			if (name != null && name.Length > 0)
			{
				// Names shorter than 10 characters are padded with spaces, so Ann becomes Ann plus
				// seven spaces and the box never sizes below ten characters of width.
				if (name.Length < 10)
				{
					name += new string(' ', 10 - name.Length);
				}
                speakerBox.gameObject.SetActive(true);
				speakerName.text = name;
				AdjustSpeakerBox();
			}
			else
			{
				speakerBox.gameObject.SetActive(false);
			}
		}

		void AdjustSpeakerBox()
		{
			speakerBox.sizeDelta = new Vector2(speakerName.preferredWidth, speakerBox.sizeDelta.y);
		}

		/// <summary>
		/// Called by the tween with the number of characters to show. At the end, or for empty
		/// text, it shows everything and ends typing.
		/// </summary>
		void onTypeLetter(int index)
		{
			if (m_richParser.Length > 0 && index < m_richParser.Length )
            {
                context.text = m_richParser.GetText(index);
            }
			else
			{
				onTypeLetterEnd();
			}
        }

		public void CompleteTypeAnimation()
		{
			iTween.StopByName("typeLetters");
			onTypeLetterEnd();
		}
		
		void onTypeLetterEnd()
		{
			context.text = m_richParser.GetText(m_richParser.Length);
			typeWriting = false;
		}

		void StartTypeAnimation(float speed)
		{
			iTween.StopByName("typeLetters");
			typeWriting = true;
			// Duration is the character count times speed: 200 characters at the default 0.01 take
			// 2 seconds. Stopping the named tween first keeps only one typing tween running.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", m_richParser.Length, "time", m_richParser.Length * speed, "onupdate", "onTypeLetter", "oncomplete", "onTypeLetterEnd", "name", "typeLetters"));
		}

        public void SetContext(string text, bool animated, float speed = 0.01f)
        {
			if (UseTypeAnimation)
			{
				if (animated)
				{
					m_richParser = new RichParser(text);
                    m_lastSpeed = speed;
                    StartTypeAnimation(speed);
				}
				else
				{
					// Without animation, the raw text is shown with its tags and any running tween
					// is stopped; the parser is not replaced.
					iTween.StopByName("typeLetters");
					typeWriting = false;
					context.text = text;
				}
			}
			else
			{
				context.text = text;
			}
		}

		/// <summary>
		/// Replays the text from the last animated SetContext call, at the speed it used.
		/// </summary>
		public void RestartAnimation()
		{
			if(UseTypeAnimation)
			{
				this.StartTypeAnimation(m_lastSpeed);
			}
        }
	}
}
