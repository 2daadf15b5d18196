/*
 * Manages on-stage characters as canvas objects named after the characters themselves. Commands
 * edit a persistent ordered list of CharacterState entries and the appear and disappear animation
 * names. They also queue per-step location, appear and disappear events in the immediate state.
 * ApplyState diffs the list against what was last applied through CompareListStates, then replays
 * the events; appear and disappear animations defer follow-up work into m_tasks, a list of
 * millisecond countdowns. OnUpdate runs those tasks as they expire, IsReady stays false while any
 * remain, and Force runs them all at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoTo
{
    public class CharacterModule : ModuleBase<CharacterModule>
    {
        /// <summary>
        /// Target look of one character. parts are canvas variables, such as expression and style,
        /// set through SetObjectVar.
        /// </summary>
        public class CharacterState
        {
            public string animation;
            public string effect;
            public Dictionary<string, string> parts = new Dictionary<string, string>();
            public Location location = new Location();
        }

        internal class PermanentState : SceneStateManager.StatePrototype
        {
            /// <summary>
            /// Animation names played when a character first enters or is removed by exit; null or
            /// empty disables that event.
            /// </summary>
            public string animationAppear;
            public string animationDisappear;
            public ObjectList<CharacterState> characters = new ObjectList<CharacterState>();

            public string GetName()
            {
                return "characters";
            }
        }

        internal class ImmediateState : SceneStateManager.StatePrototype
        {
            public string GetName()
            {
                return "characters";
            }

            /// <summary>
            /// type is location, appear or disappear; animation is filled only for appear and
            /// disappear.
            /// </summary>
            public class Event
            {
                public string target;
                public string animation;
                public string type;

            }
            public List<Event> events = new List<Event>();
        }

        /// <summary>
        /// Pending delayed actions, or null when none remain, which is what IsReady tests.
        /// </summary>
        List<Task> m_tasks;


        public override bool ApplyCommandToState(string name, List<string> args, SceneStateManager.State state_, CommandEngine engine)
        {
            // Clears every character at once without queueing disappear events, so each one is
            // removed without animation.
            if (name == "exit_characters")
            {
                state_.Permanent<PermanentState>().characters.Clear();
                return true;
            }
            else if (name == "characters_animations")
            {
                // Only these two keys are read. They affect later enter and exit commands, not
                // characters already shown.
                foreach (KeyValuePair<string, string> kvPair in NamedArgs(args, 0, new string[] { "appear", "disappear" }))
                {
                    if (kvPair.Key == "appear")
                        state_.Permanent<PermanentState>().animationAppear = kvPair.Value;
                    if (kvPair.Key == "disappear")
                        state_.Permanent<PermanentState>().animationDisappear = kvPair.Value;
                }
                return true;
            }
            // Every other command needs a character name in args[0] and a sub-command in args[1].
            // cState is null if that character is not on stage.
            if (name != "character" || args.Count < 2)
                return false;
            PermanentState state = state_.Permanent<PermanentState>();
            ImmediateState imState = state_.Immediate<ImmediateState>();
            string character = args[0];
            CharacterState cState = state.characters.Get(character);
            switch (args[1])
            {
                case "enter":
                    {
                        // enter always starts from a fresh state, so parts, effect and location
                        // from an earlier entry are discarded. The anim key sets the animation,
                        // location keys go to the location, and every other key becomes a part.
                        cState = new CharacterState();
                        foreach (KeyValuePair<string, string> kvPair in NamedArgs(args, 2, new string[] { "style", "expression", "x", "y", "scale" }))
                        {
                            if (kvPair.Key == "anim")
                            {
                                cState.animation = kvPair.Value;
                            }
                            else if (!cState.location.ParseKey(kvPair.Key, kvPair.Value))
                            {
                                cState.parts[kvPair.Key] = kvPair.Value;
                            }
                        }
                        // Checked before Set so the appear event fires only for a character not
                        // already present; re-entering only updates the entry.
                        bool exists = state.characters.GetIdx(character) >= 0;
                        state.characters.Set(character, cState);
                        // add location change to immediate state
                        imState.events.Add(new ImmediateState.Event() { target = character, type = "location" });
                        // The location event queued just above makes ApplyState reapply the
                        // location after the diff, even when it did not change.
                        if (!exists && !string.IsNullOrEmpty(state.animationAppear))
                        {
                            imState.events.Add(new ImmediateState.Event()
                            {
                                target = character,
                                animation = state.animationAppear,
                                type = "appear"
                            });
                        }
                    }
                    break;
                case "exit":
                    {
                        // exit of an absent character queues nothing. A present one gets a
                        // disappear event only when a disappear animation is configured.
                        bool exists = state.characters.GetIdx(character) >= 0;
                        state.characters.Remove(character);
                        if(exists && !string.IsNullOrEmpty(state.animationDisappear))
                        {
                            imState.events.Add(new ImmediateState.Event()
                            {
                                target = character,
                                animation = state.animationDisappear,
                                type = "disappear"
                            });
                        }
                    }
                    break;
                case "change_parts":
                    if (cState != null)
                    {
                        // Merges into the existing parts; keys not given keep their values.
                        foreach (KeyValuePair<string, string> kvPair in NamedArgs(args, 2, new string[] { }))
                        {
                            cState.parts[kvPair.Key] = kvPair.Value;
                        }
                    }
                    break;
                case "change_position":
                    if (cState != null)
                    {
                        // Keys other than location keys are ignored here, since ParseKey's result
                        // is discarded.
                        foreach (KeyValuePair<string, string> kvPair in NamedArgs(args, 2, new string[] { "x", "y", "scale" }))
                        {
                            cState.location.ParseKey(kvPair.Key, kvPair.Value);
                        }
                    }
                    break;
                case "effect":
                    // These sub-commands need a third argument. Without one, or for an absent
                    // character, they change nothing but still count as handled.
                    if (cState != null && args.Count > 2)
                    {
                        cState.effect = args[2];
                    }
                    break;
                case "animation":
                    if (cState != null && args.Count > 2)
                    {
                        cState.animation = args[2];
                    }
                    break;
                case "to_front":
                    // Same reorder form that canvas_reorder uses for its front option.
                    state.characters.Reorder(null, character);
                    break;
                case "change_expression":
                    if (cState != null && args.Count > 2)
                    {
                        // Shorthand for the expression part, which enter and change_parts also
                        // accept; change_outfit below does the same for style.
                        cState.parts["expression"] = args[2];
                    }
                    break;
                case "change_outfit":
                    if (cState != null && args.Count > 2)
                    {
                        cState.parts["style"] = args[2];
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override void Force(bool playing)
        {
            // Runs every pending action at once in queue order, whatever its remaining time, so
            // delayed removals and animation restores still happen. The playing flag is not
            // consulted.
            if (m_tasks != null)
            {
                foreach (var task in m_tasks)
                {
                    task.action();
                }
                m_tasks = null;
            }
        }

        public override bool IsReady()
        {
            return m_tasks == null;
        }

        public override void OnUpdate()
        {
            if (m_tasks != null)
            {
                // Elapsed time is truncated to whole milliseconds, so a 0.0166 s frame subtracts
                // 16.
                int dt = (int)(UnityEngine.Time.deltaTime * 1000);
                for (int i = 0; i < m_tasks.Count; i++)
                {
                    Task t = m_tasks[i];
                    // Task is a struct, so the decremented copy must be written back or the
                    // countdown would never progress.
                    t.time -= dt;
                    if (t.time > 0)
                    {
                        m_tasks[i] = t;
                        continue;
                    }
                    t.action();
                    // i-- keeps the loop on the element that shifted into this slot. An emptied
                    // list becomes null, so IsReady turns true.
                    m_tasks.RemoveAt(i--);
                    if (!m_tasks.Any())
                    {
                        m_tasks = null;
                        break;
                    }
                }
            }
        }

        public override void ApplyState(CommandEngine engine, SceneStateManager.State state_, SceneStateManager.State applied_)
        {
            PermanentState state = state_.Permanent<PermanentState>();
            PermanentState applied = applied_.Permanent<PermanentState>();
            ImmediateState imState = state_.Immediate<ImmediateState>();
            CompareListStates(state.characters, applied.characters, (string name, CharacterState c) =>
            {
                // The canvas object's type is the character's own name.
                CanvasManager.AddObject(name, name);
                c.location.Apply(name);
                foreach (var kvPair in c.parts)
                {
                    CanvasManager.SetObjectVar(name, kvPair.Key, kvPair.Value);
                }
                if (!string.IsNullOrEmpty(c.effect))
                {
                    CanvasManager.SetEffect(name, c.effect);
                }
                if(!string.IsNullOrEmpty(c.animation))
                {
                    CanvasManager.SetAnim(name, c.animation);
                }
            }, (string name, CharacterState c, CharacterState a) =>
            {
                // Fields are patched only when they differ and are copied into the applied entry,
                // so the next diff sees them.
                if (!c.location.Compare(a.location, 0.001f))
                {
                    c.location.Apply(name);
                    a.location = c.location.Clone() as Location;
                }
                if (!string.Equals(c.effect, a.effect))
                {
                    CanvasManager.SetEffect(name, c.effect);
                    a.effect = c.effect;
                }
                if (!string.Equals(c.animation, a.animation))
                {
                    CanvasManager.SetAnim(name, c.animation);
                    a.animation = c.animation;
                }
                foreach (var kvPair in c.parts)
                {
                    string value;
                    if (a.parts.TryGetValue(kvPair.Key, out value) && string.Equals(value, kvPair.Value))
                        continue;
                    CanvasManager.SetObjectVar(name, kvPair.Key, kvPair.Value);
                    a.parts[kvPair.Key] = kvPair.Value;
                }
                // After the loop above, every target key exists in the applied parts, so a count
                // difference can only mean the applied side has extra keys. Those keys are cleared
                // with null and removed; for example, applied {style, expression, hat} against
                // target {style, expression} clears hat.
                if (c.parts.Count != a.parts.Count)
                {
                    var keys = a.parts.Keys.Except(c.parts.Keys).ToList();
                    foreach (var key in keys)
                    {
                        CanvasManager.SetObjectVar(name, key, null);
                        a.parts.Remove(key);
                    }
                }
            },
            (string before, string after) =>
            {
                CanvasManager.Reorder(before, after);
            }, (string name) =>
            {
                // find immediate event
                foreach (var evt in imState.events)
                {
                    // A disappear event for this character delays removal. The state's disappear
                    // animation is played, and RemoveObject runs after that animation's Length,
                    // which OnUpdate counts down as milliseconds.
                    if (evt.target == name && evt.type == "disappear")
                    {
                        // we have to wait...
                        Animation a = CanvasManager.GetAnimation(state.animationDisappear);
                        // If the animation cannot be found, the search continues and the object is
                        // otherwise removed at once below.
                        if (a != null)
                        {
                            CanvasManager.SetAnim(name, state.animationDisappear);
                            AddTask(a.Length, () =>
                            {
                                CanvasManager.RemoveObject(name);
                            });
                            return;
                        }
                    }
                }
                CanvasManager.RemoveObject(name);
            });


            // Events are replayed after the diff, so every entered character's canvas object
            // already exists. Events for characters no longer in the state, such as one that
            // exited, are skipped.
            foreach (var evt in imState.events)
            {

                CharacterState c = state.characters.Get(evt.target);
                if (c == null)
                    continue;
                // Disappear events are not handled here; the removal callback above consumes them.
                switch (evt.type)
                {
                    case "location":
                        // Reapplies the location even when it is unchanged, as every enter
                        // requests.
                        c.location.Apply(evt.target);
                        break;
                    case "appear":
                        {
                            // The appear animation plays first, and the character's own animation
                            // is restored after its Length. An unknown animation skips the event
                            // entirely.
                            Animation a = CanvasManager.GetAnimation(evt.animation);
                            if (a == null)
                                continue;
                            CanvasManager.SetAnim(evt.target, evt.animation);
                            AddTask(a.Length, () => {
                                CanvasManager.SetAnim(evt.target, c.animation);
                            });

                        }
                        break;
                }
            }
        }

        public override void StateFromJSON(string json, SceneStateManager.State state)
        {
            state.permanent.FromJson<PermanentState>(json);
            state.immediate.FromJson<ImmediateState>(json);
        }

        /// <summary>
        /// Creates the list lazily. delay is in milliseconds, the unit OnUpdate subtracts.
        /// </summary>
        private void AddTask(int delay, Action a)
        {
            if (m_tasks == null)
                m_tasks = new List<Task>();
            m_tasks.Add(new Task() {time = delay, action = a });
        }

        struct Task
        {
            /// <summary>
            /// Remaining milliseconds; the action runs once this reaches zero or below.
            /// </summary>
            public int time;
            public Action action;
        }
    }
}
