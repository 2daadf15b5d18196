using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuavoTo
{
	public class BackgroundModule : ModuleBase<BackgroundModule>
	{
		internal class PermanentState : SceneStateManager.StatePrototype
		{
			public string texture;
			public string effect = null;
			public float fadeTime = 0;
			public Dictionary<string, string> animations = new Dictionary<string, string>();	
			public Dictionary<string, bool> partsVisible = new Dictionary<string, bool>();	
			public Dictionary<string, string> variants = new Dictionary<string, string>();

			public string GetName() { return "background"; }
		}

		internal class ImmediateState : SceneStateManager.StatePrototype
		{
			public class FadeEvent
			{
				public string from;
				public string to;
				public float  time;
			}

			public FadeEvent fade = null;

			public string GetName() { return "background"; }
		}

		private FadeState m_fadeState;
		private float m_fadeTime = 0f; // 1 to 0
		private float m_fadeSpeed = 0f;
		private string m_fadeToBackground;

		void ChangeEffect(string name="normal")
		{
			CameraManager.EFFECT_TYPE type = CameraManager.EFFECT_TYPE.NORMAL;

			try 
			{
				Enum.TryParse(name.ToUpper(), out type); // an unknown name takes the normal effect

				SingletonMonoBehaviour<CameraManager>.Instance.EffectOn(CameraManager.CAMERA_TYPE.BACKGROUND, type, true);
			}
			catch (Exception) 
			{				
			}
		}

		public override bool ApplyCommandToState(string name, List<string> args, SceneStateManager.State state, CommandEngine engine)
        {
            switch (name)
            {
                case "background":
					{
						var p = state.Permanent<PermanentState> ();
						var newTexture = args.Count > 0 ? args [0] : null;
						if (p.fadeTime > 0 && newTexture != p.texture) 
						{
		                    var i = state.Immediate<ImmediateState>();
							i.fade = new ImmediateState.FadeEvent { from = p.texture, to = newTexture, time = p.fadeTime };
						}

						p.texture = args.Count > 0 ? args [0] : null;
						p.animations.Clear ();
		                p.partsVisible.Clear();
						p.variants.Clear ();
					}
                    break;
                case "background_effect":
					state.Permanent<PermanentState>().effect = args.Count > 0 ? args[0] : null;
                    break;
                case "background_fade_time":
                    float fade = 0f;
                    if (args.Count > 0 && !String.IsNullOrEmpty(args[0]))
                        fade = ParseFloat(args[0], 0f);
                    state.Permanent<PermanentState>().fadeTime = fade;
                    break;
                case "background_anim":
                    if (args.Count > 0 && !String.IsNullOrEmpty(args[0]))
						state.Permanent<PermanentState>().animations[args[0]] = args.Count > 1 ? args[1] : null;
                    break;
                case "background_show":
                    if (args.Count > 0 && !String.IsNullOrEmpty(args[0]))
                        state.Permanent<PermanentState>().partsVisible[args[0]] = args.Count > 1 ? Boolean.Parse(args[1]) : false;
                    break;
				case "background_set_var":
					if( args.Count > 0 && !String.IsNullOrEmpty(args[0]))
						state.Permanent<PermanentState>().variants[args[0]] = args.Count > 1 ? args[1] : null;
					break;
				default:
					return false;
            }

			return true;
        }

		public override void Force(bool playing) 
		{
			if (m_fadeState != FadeState.FADE_NONE) 
			{				
				if(playing)
					CanvasManager.AddObject("background", m_fadeToBackground);

				CanvasManager.SetColor ("background", Color.white);
				m_fadeState = FadeState.FADE_NONE;
			}
		}

		public override void OnUpdate() 
		{
			if (m_fadeState != FadeState.FADE_NONE) 
			{							
				m_fadeTime -= m_fadeSpeed * Time.deltaTime;

				Color c = Color.white;
				switch (m_fadeState) 
				{
				case FadeState.FADE_IN:
					if (m_fadeTime < 0) 
					{
						m_fadeTime = 0;							
						m_fadeState = FadeState.FADE_NONE;							
						c = Color.white;
					} else 
						c = Color.white * (1f - m_fadeTime);
					break;
				case FadeState.FADE_OUT:
					if (m_fadeTime < 0) 
					{							
						m_fadeTime = 1f;
						m_fadeState = FadeState.FADE_IN;

						CanvasManager.AddObject("background", m_fadeToBackground);
						CanvasManager.Reorder ("background", null);
						c = Color.black;
					} else
						c = Color.white * m_fadeTime; 
					break;
				}

				c.a = 1;
				CanvasManager.SetColor ("background", c);
			}
		}        
			
		public override bool IsReady() 
		{
			return m_fadeState == FadeState.FADE_NONE;
		}

		public override void Init()
        {
			ChangeEffect ();
			m_fadeState = FadeState.FADE_NONE;
		}

        public override void ApplyState(CommandEngine engine, SceneStateManager.State state_, SceneStateManager.State applied_)
        {
			var p = state_.Permanent<PermanentState> ();
			var p0 = applied_.Permanent<PermanentState>();
			var i = state_.Immediate<ImmediateState> ();

			if (!string.Equals (p.effect, p0.effect)) 
			{
				if (!string.IsNullOrEmpty (p.effect))
					ChangeEffect (p.effect);
				else 				
					ChangeEffect ();

				p0.effect = p.effect;
			}

			if (!string.Equals (p.texture, p0.texture)) 
			{				
				if (i.fade == null) 
				{
					CanvasManager.AddObject ("background", p.texture);
				}

				CanvasManager.SetColor ("background", Color.white);
				CanvasManager.Reorder ("background", null);
			
				p0.texture = p.texture;
			}

			foreach (var item in p.variants) 
			{
				string value;
				if (p0.variants.TryGetValue (item.Key, out value) && value == item.Value)
					continue;

				CanvasManager.SetObjectVar ("background", item.Key, item.Value);

				p0.variants [item.Key] = item.Value;
			}

            foreach (var item in p.partsVisible)
            {
                bool visible;
                if (p0.partsVisible.TryGetValue(item.Key, out visible) && visible == item.Value)
                    continue;

				CanvasManager.ShowObject("background", item.Value, item.Key);

                p0.partsVisible[item.Key] = item.Value;
            }

            foreach (var item in p.animations)
            {
				string anim;
                if (p0.animations.TryGetValue(item.Key, out anim) && string.Compare(anim, item.Value) == 0)
                    continue;

                CanvasManager.SetAnim("background", item.Value, item.Key);

                p0.animations[item.Key] = item.Value;
			}

			if (i.fade != null) {
				if (String.IsNullOrEmpty (i.fade.from)) {
					// Fade In
					m_fadeState = FadeState.FADE_IN;
					CanvasManager.AddObject ("background", i.fade.to);
					m_fadeToBackground = i.fade.to;
					CanvasManager.SetColor ("background", Color.black);
					CanvasManager.Reorder ("background", null);
				} else {
					// Fade out
					m_fadeState = FadeState.FADE_OUT;
					CanvasManager.AddObject ("background", i.fade.from);
					CanvasManager.SetColor ("background", Color.white);
					CanvasManager.Reorder ("background", null);
					m_fadeToBackground = i.fade.to;
				}				
				m_fadeTime = 1f;
				m_fadeSpeed = 2f / i.fade.time;
			}

        }

		public override void StateFromJSON( string json, SceneStateManager.State state )
		{
			state.permanent.FromJson<PermanentState> (json);
			state.immediate.FromJson<ImmediateState> (json);
		}

		enum FadeState
		{
			FADE_NONE,
			FADE_OUT,
			FADE_IN
		};
	}

}
