using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// Plays the game's sounds on its AudioSources: BGM, ambience, voices (one source a channel) and sound effects.
	/// </summary>
	public class SoundManager : SingletonMonoBehaviour<SoundManager>
	{
		private AudioSource m_bgm;
		private AudioSource m_ambience;
		private Dictionary<string, AudioSource> m_voices = new Dictionary<string, AudioSource>();
		private List<AudioSource> m_ses = new List<AudioSource>();

		public void PlayBgm(AudioClip clip, bool loop)
		{
			m_bgm = Play(m_bgm, clip, loop);
		}

		public void StopBgm()
		{
			Stop(m_bgm);
		}

		public void PlayAmbience(AudioClip clip, bool loop)
		{
			m_ambience = Play(m_ambience, clip, loop);
		}

		public void StopAmbience()
		{
			Stop(m_ambience);
		}

		public void PlayVoice(string channel, AudioClip clip, bool loop)
		{
			AudioSource source;
			m_voices.TryGetValue(channel, out source);
			m_voices[channel] = Play(source, clip, loop);
		}

		public void StopVoice()
		{
			foreach (AudioSource source in m_voices.Values)
				Stop(source);
		}

		public void PlaySe(AudioClip clip, string name, SoundPlayMode mode, bool loop)
		{
			// finished sound effects give back their sources
			m_ses.RemoveAll(source =>
			{
				if (source.isPlaying)
					return false;
				Destroy(source);
				return true;
			});

			// SoundPlayMode.Add: along with the ones playing
			m_ses.Add(Play(null, clip, loop));
		}

		public void StopSeAll(float fade)
		{
			foreach (AudioSource source in m_ses)
				StartCoroutine(FadeOut(source, fade));
		}

		public void StopAll()
		{
			StopAllCoroutines();
			StopBgm();
			StopAmbience();
			StopVoice();
			foreach (AudioSource source in m_ses)
				Destroy(source);
			m_ses.Clear();
		}

		private AudioSource Play(AudioSource source, AudioClip clip, bool loop)
		{
			if (source == null)
				source = gameObject.AddComponent<AudioSource>();
			source.clip = clip;
			source.loop = loop;
			source.volume = 1f;
			source.Play();
			return source;
		}

		private void Stop(AudioSource source)
		{
			if (source != null)
				source.Stop();
		}

		private IEnumerator FadeOut(AudioSource source, float time)
		{
			// a sound effect may end and give back its source while fading
			for (float t = 0f; t < time && source != null; t += Time.deltaTime)
			{
				source.volume = 1f - t / time;
				yield return null;
			}
			Stop(source);
		}
	}
}
