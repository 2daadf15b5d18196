/*
 * Turns sound commands into state: music and ambience go into the permanent part, voice and
 * effects into the immediate part. ApplyState changes a permanent track only when its name differs
 * from the applied copy, then records the new name. Immediate entries are played whenever
 * ApplyState runs with them. Clips come from SharedSounds caches that Init must create before
 * ApplyState runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// 사운드를 연출하는 모듈.
	/// </summary>
	public class SoundModule : ModuleBase<SoundModule>
	{
		internal class PermanentState : SceneStateManager.StatePrototype
		{
			public string bgm;
			public string ambient;
			public bool bgmLoop = true;

			public string GetName() { return "sound"; }
		}
		internal class ImmediateState : SceneStateManager.StatePrototype
		{
			public bool voiceStop;
			public string voice;
			public bool soundEffectsStop;
			public List<string> soundEffects = new List<string>();

			public string GetName() { return "sound"; }
		}

		public override bool ApplyCommandToState(String name, List<string> args, SceneStateManager.State state, CommandEngine engine)
		{
			switch (name)
			{
				case "ambient":
					// ambient and bgm need at least one argument, and an empty name stops the
					// track when applied.
					state.Permanent<PermanentState>().ambient = args[0];
					break;
				case "bgm":
					state.Permanent<PermanentState>().bgm = args[0];
					break;
				case "se":
					if (args.Count > 0 && !string.IsNullOrEmpty(args[0]))
						state.Immediate<ImmediateState>().soundEffects.Add(args[0]);
					break;
				case "se_stop":
					// Clearing drops effects queued earlier in the same step; effects added after
					// still play after the stop.
					state.Immediate<ImmediateState>().soundEffects.Clear();
					state.Immediate<ImmediateState>().soundEffectsStop = true;
					break;
				case "voice":
					if (args.Count > 0)
						state.Immediate<ImmediateState>().voice = string.IsNullOrEmpty(args[0]) ? null : args[0];
					break;
				case "voice_stop":
					state.Immediate<ImmediateState>().voice = null;
					state.Immediate<ImmediateState>().voiceStop = true;
					break;
				default:
					return false;
			}
			return true;
		}

		private SharedSounds m_sharedBgm, m_sharedSfx, m_sharedVoices;
		/// <summary>
		/// Each number caps one SharedSounds cache; ambience loads through the BGM cache.
		/// </summary>
		static readonly int BGMCacheCount = 3, SFXCacheCount = 5, VoicesCount = 1;
		static readonly float SeStopFade = 0.5f;

		public override void Init()
		{
			if (m_sharedBgm == null)
			{
				m_sharedBgm = new SharedSounds();
				m_sharedBgm.LimitCount = BGMCacheCount;
			}

			if (m_sharedSfx == null)
			{
				m_sharedSfx = new SharedSounds();
				m_sharedSfx.LimitCount = SFXCacheCount;
			}

			if (m_sharedVoices == null)
			{
				m_sharedVoices = new SharedSounds();
				m_sharedVoices.LimitCount = VoicesCount;
			}
		}

		public override void ApplyState(CommandEngine engine, SceneStateManager.State state_, SceneStateManager.State applied_)
		{
			// check states
			var current = state_.Permanent<PermanentState>();
			var applied = applied_.Permanent<PermanentState>();

			// immediate일 수 있음.. 
			if (current.bgmLoop != applied.bgmLoop)
			{
				// The flag is only copied here and takes effect the next time bgm changes.
				applied.bgmLoop = current.bgmLoop;
			}

			if (!string.Equals(current.ambient, applied.ambient))
			{
				if (!string.IsNullOrEmpty(current.ambient))
				{
					// A clip that fails to load stops the track rather than leaving the previous
					// one playing.
					var clip = m_sharedBgm.Load(current.ambient);
					if (clip != null)
						SoundManager.Instance.PlayAmbience(clip, true);
					else
						SoundManager.Instance.StopAmbience();
				}
				else
				{
					SoundManager.Instance.StopAmbience();
				}
				applied.ambient = current.ambient;
			}

			if (!string.Equals(current.bgm, applied.bgm))
			{
				if (!string.IsNullOrEmpty(current.bgm))
				{
					var clip = m_sharedBgm.Load(current.bgm);
					if (clip != null)
						SoundManager.Instance.PlayBgm(clip, current.bgmLoop);
					else
						SoundManager.Instance.StopBgm();
				}
				else
				{
					SoundManager.Instance.StopBgm();
				}
				applied.bgm = current.bgm;
			}

			var immediate = state_.Immediate<ImmediateState>();
			// Stops run before plays, so a stop and a new voice or effect in the same step leave
			// the new one playing.
			if (immediate.voiceStop)
			{
				SoundManager.Instance.StopVoice();
			}
			if (immediate.voice != null)
			{
				SoundManager.Instance.PlayVoice("character", m_sharedVoices.Load(immediate.voice), false);
			}
			if (immediate.soundEffectsStop)
			{
				SoundManager.Instance.StopSeAll(SeStopFade);
			}
			foreach (var se in immediate.soundEffects)
			{
				SoundManager.Instance.PlaySe(m_sharedSfx.Load(se), string.Empty, SoundPlayMode.Add, false);
			}
		}

		#region JSON I/O
		public override void StateFromJSON(string json, SceneStateManager.State state)
		{
			// Both parts are filled from the same JSON text.
			state.permanent.FromJson<PermanentState>(json);
			state.immediate.FromJson<ImmediateState>(json);
		}
		#endregion
	}
}
