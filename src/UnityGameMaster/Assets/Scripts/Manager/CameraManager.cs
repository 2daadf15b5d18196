/*
 * Holds four cameras set in the inspector and picks one by CAMERA_TYPE for every operation. Mode
 * switching enables the three layered cameras and disables the overall one, or the reverse.
 * Effects enable or disable ImageEffectBase components on a camera, Quake shakes only the
 * background camera with iTween, and RuleFade enables a camera's RuleFader and disables it one
 * frame after the fade reports completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityStandardAssets.ImageEffects;

namespace QuavoTo {
	public class CameraManager : SingletonMonoBehaviour<CameraManager> {
		public enum CAMERA_TYPE {
			BACKGROUND,
			CHARACTER,
			FOREGROUND,
			OVERALL,
		}
		public enum CAMERA_MODE {
			INDIVIDUAL,
			OVERALL,
		}
		public enum EFFECT_TYPE {
			NORMAL,
			GRAY,
			SEPIA,
		}
		public enum QUAKE_TYPE {
			PORTRAIT,
			HORIZONTAL,
			/// <summary>
			/// VERTICAL has the same value as PORTRAIT, so Quake handles both as vertical shaking.
			/// </summary>
			VERTICAL = PORTRAIT,
		}

		[SerializeField]
		private Camera CharacterCamera;
		[SerializeField]
		private Camera BackgroundCamera;
		[SerializeField]
		private Camera ForegroundCamera;
		[SerializeField]
		private Camera OverallCamera;

		public void Awake() {
			// Only this component is destroyed for a duplicate, not its GameObject.
			if (this != SingletonMonoBehaviour<CameraManager>.Instance) {
				Destroy(this);
				return;
			}
		}
		
		public void Quake(float duration = 0.3f, QUAKE_TYPE type = QUAKE_TYPE.HORIZONTAL, float strength = 0.3f) {
			// The direction starts at zero, so a type value outside the switch cases produces no
			// movement.
			var dir = new Vector3();
			switch (type) {
				case QUAKE_TYPE.HORIZONTAL:
					dir.Set(1f, 0f, 0f);
					break;
					case QUAKE_TYPE.PORTRAIT:
					dir.Set(0f, 1f, 0f);
					break;
			}
			// With the defaults the shake amount is (0.3, 0, 0) over 0.3 seconds; strength scales
			// the unit direction.
			iTween.ShakePosition(this.BackgroundCamera.gameObject, dir * strength, duration);
		}
		
		public void CameraOn(CAMERA_TYPE type) {
			var cam = this.GetCamera(type);
			// Unity's bool conversion is false for an unassigned or destroyed camera, so a missing
			// camera is skipped rather than throwing.
			if (cam) {
				cam.enabled = true;
			}
		}

		public void CameraOff(CAMERA_TYPE type) {
			var cam = this.GetCamera(type);
			if (cam) {
				cam.enabled = false;
			}
		}

		/// <summary>
		/// The two modes are exclusive: the overall camera is on exactly when the three layered
		/// cameras are off.
		/// </summary>
		public void SwitchCameraMode(CAMERA_MODE mode) {
			switch (mode) {
				case CAMERA_MODE.INDIVIDUAL:
					this.CameraOn(CAMERA_TYPE.CHARACTER);
					this.CameraOn(CAMERA_TYPE.BACKGROUND);
					this.CameraOn(CAMERA_TYPE.FOREGROUND);
					this.CameraOff(CAMERA_TYPE.OVERALL);
					break;
				case CAMERA_MODE.OVERALL:
					this.CameraOff(CAMERA_TYPE.CHARACTER);
					this.CameraOff(CAMERA_TYPE.BACKGROUND);
					this.CameraOff(CAMERA_TYPE.FOREGROUND);
					this.CameraOn(CAMERA_TYPE.OVERALL);
					break;
			}
		}

		public Camera GetCamera(CAMERA_TYPE type) {
			Camera cam = null;
			switch (type) {
				case CAMERA_TYPE.CHARACTER:
					cam = this.CharacterCamera;
					break;
				case CAMERA_TYPE.BACKGROUND:
					cam = this.BackgroundCamera;
					break;
				case CAMERA_TYPE.FOREGROUND:
					cam = this.ForegroundCamera;
					break;
				case CAMERA_TYPE.OVERALL:
					cam = this.OverallCamera;
					break;
			}
			return cam;
		}

		public int GetCameraLayer(CAMERA_TYPE type) {
			var cam = this.GetCamera(type);
			// Falls back to layer 1 when no camera is assigned for the type.
			return (cam == null) ? 1 : cam.gameObject.layer;
		}
		
		/// <summary>
		/// カメラ画像効果OFF
		/// </summary>
		/// <param name="type"></param>
		public void AllEffectOff(CAMERA_TYPE type) {
			var cam = this.GetCamera(type);
			if (cam) {
				var comps = cam.gameObject.GetComponents<ImageEffectBase>();
				foreach (var comp in comps) {
					comp.enabled = false;
				}
			}
		}

		/// <summary>
		/// カメラ画像効果ON
		/// </summary>
		/// <param name="cameraType"></param>
		/// <param name="effectType"></param>
		/// <param name="othersOff">他のエフェクトをOFFにする</param>
		public void EffectOn(CAMERA_TYPE cameraType, EFFECT_TYPE effectType, bool othersOff = true) {
			// NORMAL turns every effect off regardless of othersOff. Matching uses the exact
			// runtime type, so a subclass of Grayscale or SepiaTone is treated as one of the
			// "other" effects; with othersOff false those keep their current state.
			var cam = this.GetCamera(cameraType);
			Type t = null;
			if (cam) {
				switch (effectType) {
					case EFFECT_TYPE.NORMAL:
						this.AllEffectOff(cameraType);
						return;
					case EFFECT_TYPE.GRAY:
						t = typeof(Grayscale);
						break;
					case EFFECT_TYPE.SEPIA:
						t = typeof(SepiaTone);
						break;
				}
				if (t != null) {
					var comps = cam.gameObject.GetComponents<ImageEffectBase>();
					foreach (var comp in comps) {
						if (comp.GetType() == t) {
							comp.enabled = true;
						} else {						
							if (othersOff) {
								comp.enabled = false;
							}
						}
					}
				}
			}
		}

		public void RuleFade(CAMERA_TYPE cameraType, Texture ruleTex, float time) {
			var cam = this.GetCamera(cameraType);
			if (cam) {
				RuleFader fader = cam.GetComponent<RuleFader>();
				fader.enabled = true;
				// The fader stays enabled for the whole fade and is disabled one frame after
				// Fade's completion callback.
				fader.Fade(ruleTex, time, () => {
					// 1フレーム待ってから
					StartCoroutine(this.DelayMethod(1, () => {
						// エフェクト終了
						fader.enabled = false;
					}));
				});
			}
		}

		/// <summary>
		/// Yields once per frame; a count of zero or less runs the action as soon as the coroutine
		/// starts.
		/// </summary>
		private IEnumerator DelayMethod(int delayFrameCount, Action action) {
			for (int i = 0; i < delayFrameCount; i++) {
				yield return null;
			}
			action();
		}
	}
}
