/*
 * Drives the scene camera from script commands. ApplyCommandToState records a target location and
 * an optional camera effect in the permanent state, and for timed moves it also records a
 * MoveEvent in the immediate state. ApplyState compares that state with the last applied one,
 * snaps the camera or switches effects through CameraManager, and starts any pending move.
 * OnUpdate then advances the move each frame by writing CanvasManager.CameraPos and CameraScale,
 * and IsReady reports false until the move finishes. m_move, m_moveSpeed and m_cameraPosID carry
 * that progress between ApplyState, OnUpdate and Force.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuavoTo
{
    public class CameraModule : ModuleBase<UIModule>
    {
        /// <summary>
        /// Move in progress, or null when idle. Once ApplyState starts it, its time field holds
        /// progress from 0 to 1 instead of a duration.
        /// </summary>
        private ImmediateState.MoveEvent m_move;
        /// <summary>
        /// Progress per second, the reciprocal of the move's duration in seconds.
        /// </summary>
        private float m_moveSpeed;
        /// <summary>
        /// Id of the last location set, or null for plain coordinates. OnUpdate re-resolves it
        /// every frame while no move runs.
        /// </summary>
        private string m_cameraPosID;

        public override void Init()
        {
            // Starts at a default Location so the camera values are set before any state is
            // applied.
            SetCameraLocation(new Location());
        }

        public override int GetOrder()
        {
            return 1000;
        }

        public override bool ApplyCommandToState(string name, List<string> args, SceneStateManager.State state, CommandEngine engine)
        {
            switch (name)
            {
                case "camera_effect":
                    {
                        // Both camera and effect must be present; if either is missing, both are
                        // cleared. That lets ApplyState reset the previous camera's effect to
                        // NORMAL without naming a new one.
                        Dictionary<string, string> parts = NamedArgs(args, 0, new string[]{ "camera", "effect" });
                        string effect;
                        string camera;
                        if(!parts.TryGetValue("effect", out effect) || !parts.TryGetValue("camera", out camera))
                        {
                            effect = null;
                            camera = null;
                        }
                        state.Permanent<PermanentState>().effect = effect;
                        state.Permanent<PermanentState>().effectCamera = camera;
                    }
                    break;
                case "camera_move":
                    {
                        float time = 0f;
                        string ease = null;
                        Location location = new Location();
                        // Keys the Location recognises are consumed first. A time above zero makes
                        // the move animated, while zero or an unparseable time (ParseFloat's
                        // default of 0) makes it instant.
                        foreach (KeyValuePair<string, string> kvPair in NamedArgs(args, 0, new string[] { "x", "y", "scale", "time" }))
                        {
                            if (location.ParseKey(kvPair.Key, kvPair.Value))
                                continue;
                            if (kvPair.Key == "time")
                            {
                                time = ParseFloat(kvPair.Value, 0f);
                            }
                            else if (kvPair.Key == "ease")
                            {
                                ease = kvPair.Value;
                            }
                        }
                        if (time > 0)
                        {
                            ImmediateState.MoveEvent move = new ImmediateState.MoveEvent();
                            // The start point is the location the previous command left in
                            // permanent state, cloned before that location is replaced below.
                            move.from = state.Permanent<PermanentState>().location.Clone() as Location;
                            move.to = location.Clone() as Location;
                            move.time = time;
                            move.ease = ease;
                            state.Immediate<ImmediateState>().move = move;
                        }
                        else
                        {
                            // An instant move leaves no event, so ApplyState only snaps to the new
                            // location.
                            state.Immediate<ImmediateState>().move = null;
                        }
                        state.Permanent<PermanentState>().location = location;
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override bool IsReady()
        {
            // Ready only when no move is running.
            return m_move == null;
        }

        public override void Force(bool playing)
        {
            // While playing, a forced move jumps straight to its target; otherwise only the move
            // is dropped and the camera stays where it is.
            if (playing && m_move != null)
            {
                SetCameraLocation(m_move.to);
            }
            m_move = null;
        }

        public override void OnUpdate()
        {
            if (m_move != null)
            {
                // Progress grows by m_moveSpeed per second. For example, a 2-second move has speed
                // 0.5, so time reaches 1 after 2 seconds and the move ends on that frame.
                m_move.time += m_moveSpeed * Time.deltaTime;
                SetCameraLocation(Location.Lerp(m_move.from, m_move.to, m_move.time, m_move.ease));
                if (m_move.time >= 1f)
                {
                    m_move = null;
                }
            }
            else if (m_cameraPosID != null)
            {
                // Without a move, an id-based location is resolved again on every frame, so the
                // camera follows whatever that id currently maps to.
                Location l = Location.LocationFromId(m_cameraPosID);
                SetCameraLocation(l.GetPos(), l.scale);
            }
        }

        private void SetCameraLocation(Location l)
        {
            // Storing the id, or null, switches the per-frame re-resolving in OnUpdate on or off.
            m_cameraPosID = l.id;
            // check for special IDs
            if (l.id != null)
            {
                l = Location.LocationFromId(l.id);
            }

            SetCameraLocation(l.GetPos(), l.scale);
        }

        private void SetCameraLocation(Vector2 pos, float scale)
        {
            // Position is stored pre-multiplied by scale: pos (10, 5) at scale 2 gives CameraPos
            // (20, 10).
            CanvasManager.CameraPos = pos * scale;
            CanvasManager.CameraScale = scale;
        }

        public override void ApplyState(CommandEngine engine, SceneStateManager.State state_, SceneStateManager.State applied_)
        {
            PermanentState state = state_.Permanent<PermanentState>();
            PermanentState applied = applied_.Permanent<PermanentState>();
            // A location change beyond 0.001 cancels any running move and snaps the camera. A
            // clone is then recorded as applied, so the next comparison runs against it.
            if(!state.location.Compare(applied.location, 0.001f))
            {
                m_move = null;
                SetCameraLocation(state.location);
                applied.location = state.location.Clone() as Location;
            }
            if(state.effect != applied.effect || state.effectCamera != applied.effectCamera )
            {
                // turn off old?
                if(applied.effectCamera != state.effectCamera && EffectFromString(applied.effect) != CameraManager.EFFECT_TYPE.NORMAL)
                {
                    // The old camera's effect is reset to NORMAL only when the camera itself
                    // changes and the old effect was not NORMAL. A camera name that is not a
                    // CAMERA_TYPE member makes Enum.Parse throw, and the reset is skipped.
                    try
                    {
                        CameraManager.CAMERA_TYPE cam = (CameraManager.CAMERA_TYPE)Enum.Parse(typeof(CameraManager.CAMERA_TYPE), applied.effectCamera.ToUpper());
                        SingletonMonoBehaviour<CameraManager>.Instance.EffectOn(cam, CameraManager.EFFECT_TYPE.NORMAL, true);
                    }
                    catch (Exception)
                    {
                    }
                }
                // The new effect is applied whenever a camera is named. An unrecognised effect
                // name falls back to NORMAL through EffectFromString.
                if (!string.IsNullOrEmpty(state.effectCamera))
                {
                    try
                    {
                        CameraManager.CAMERA_TYPE cam = (CameraManager.CAMERA_TYPE)Enum.Parse(typeof(CameraManager.CAMERA_TYPE), state.effectCamera.ToUpper());
                        SingletonMonoBehaviour<CameraManager>.Instance.EffectOn(cam, EffectFromString(state.effect), true);
                    }
                    catch (Exception)
                    {
                    }
                }
                applied.effect = state.effect;
                applied.effectCamera = state.effectCamera;
            }
            ImmediateState imState = state_.Immediate<ImmediateState>();
            if (imState.move != null)
            {
                // The immediate state's MoveEvent object is used directly. Its time, a duration in
                // seconds, becomes a speed and is then reset to 0 for use as progress; for
                // example, time 0.5 gives speed 2.
                m_move = imState.move;
                m_moveSpeed = 1f / imState.move.time;
                m_move.time = 0f;
                // This runs after the snap above, so a moving camera ends this call on the start
                // point, not the target.
                SetCameraLocation(imState.move.from);
            }
        }

        /// <summary>
        /// Names are upper-cased before Enum.Parse, so matching ignores case. Null, empty or
        /// unknown names give NORMAL.
        /// </summary>
        private CameraManager.EFFECT_TYPE EffectFromString(string name)
        {
            CameraManager.EFFECT_TYPE val = CameraManager.EFFECT_TYPE.NORMAL;
            if (string.IsNullOrEmpty(name))
                return val;
            try
            {
                val = (CameraManager.EFFECT_TYPE)Enum.Parse(typeof(CameraManager.EFFECT_TYPE), name.ToUpper());
            }
            catch (Exception)
            {
            }
            return val;
        }

        public override void StateFromJSON(string json, SceneStateManager.State state)
        {
            // Both state parts are read from the same JSON text.
            state.permanent.FromJson<PermanentState>(json);
            state.immediate.FromJson<ImmediateState>(json);
        }

        internal class PermanentState : SceneStateManager.StatePrototype
        {
            public Location location = new Location();
            public string GetName()
            {
                return "camera";
            }
            /// <summary>
            /// Effect name and the camera it applies to; both are null when no effect is set.
            /// </summary>
            public string effect;
            public string effectCamera;
        }

        internal class ImmediateState : SceneStateManager.StatePrototype
        {
            public string GetName()
            {
                return "camera";
            }
            public class MoveEvent
            {
                public Location from;
                public Location to;
                public float time;
                public string ease;
            }
            /// <summary>
            /// Set only by a timed move command; null otherwise.
            /// </summary>
            public MoveEvent move;
        }
    }
}
