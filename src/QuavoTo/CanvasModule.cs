/*
 * Keeps named canvas objects in an ordered list in permanent state and mirrors that list onto
 * CanvasManager. Commands add, replace, remove or reorder entries, or change their variables.
 * ApplyState hands the target and applied lists to CompareListStates with callbacks that create,
 * patch, reorder and remove canvas objects, and each callback writes its change back into the
 * applied state. An object whose type changes is recreated, after which the whole applied order is
 * replayed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
    public class CanvasModule : ModuleBase<CanvasModule>
    {

        /// <summary>
        /// Per-object target. type picks what CanvasManager creates, and variants hold extra named
        /// values pushed with SetObjectVar.
        /// </summary>
        public class ObjectState
        {
            public string type;
            public Dictionary<string, string> variants = new Dictionary<string, string>();
            public Location location = new Location();
            public string effect;
            public string animation;
        }

        internal class PermanentState : SceneStateManager.StatePrototype
        {
            public string GetName()
            {
                return "canvas";
            }
            public ObjectList<ObjectState> objects = new ObjectList<ObjectState>();
        }

        public override void Init()
        {

        }

        public override bool ApplyCommandToState(string cmd, List<string> args, SceneStateManager.State state, CommandEngine engine)
        {
            if (cmd == "canvas_clear")
            {
                state.Permanent<PermanentState>().objects.Clear();
            }
            else if (cmd == "canvas_add")
            {
                ObjectState s = new ObjectState();
                string name = null;
                // Location keys are consumed first. Apart from name and type, every other key
                // becomes a variant; a key mood with value sad, for example, is stored as
                // variants["mood"].
                foreach (KeyValuePair<string, string> kvPair in NamedArgs(args, 0, new string[] { "name", "type", "x", "y", "scale" }))
                {
                    if (s.location.ParseKey(kvPair.Key, kvPair.Value))
                        continue;
                    if (kvPair.Key == "type")
                    {
                        s.type = kvPair.Value;
                    }
                    else if (kvPair.Key == "name")
                    {
                        name = kvPair.Value;
                    }
                    else
                    {
                        s.variants[kvPair.Key] = kvPair.Value;
                    }
                }
                // if no type is given, simply remove the object
                if (string.IsNullOrEmpty(s.type))
                {
                    // Without a type the command acts as a removal, and it does nothing if no name
                    // is given either.
                    if (!string.IsNullOrEmpty(name))
                        state.Permanent<PermanentState>().objects.Remove(name);
                }
                else
                {
                    // The name defaults to the type, so unnamed adds of the same type use the same
                    // entry name.
                    if (string.IsNullOrEmpty(name))
                        name = s.type;
                    state.Permanent<PermanentState>().objects.Set(name, s);
                }
            }
            else if (cmd == "canvas_set_var")
            {
                // args[0] names the object, and at least one more argument is needed. An unknown
                // object leaves the state unchanged, but the command still counts as handled.
                if (args.Count > 1 && !string.IsNullOrEmpty(args[0]))
                {
                    ObjectState s = state.Permanent<PermanentState>().objects.Get(args[0]);
                    if (s == null)
                        return true;
                    foreach (KeyValuePair<string, string> kvPair in NamedArgs(args, 1, new string[] { }))
                    {
                        s.variants[kvPair.Key] = kvPair.Value;
                    }
                }
            }
            else if (cmd == "canvas_reorder")
            {
                ObjectList<ObjectState> objList = state.Permanent<PermanentState>().objects;
                Dictionary<string, string> configs = NamedArgs(args, 0, new string[] { "before", "after" });
                string before = null;
                string after = null;
                // before and after apply only as a pair, while back and front each stand alone.
                // Any combination of the three is applied in this order.
                if (configs.TryGetValue("before", out before) && configs.TryGetValue("after", out after))
                {
                    objList.Reorder(before, after);
                }
                string back = null;
                if (configs.TryGetValue("back", out back))
                {
                    objList.Reorder(back, null);
                }
                string front = null;
                if (configs.TryGetValue("front", out front))
                {
                    objList.Reorder(null, front);
                }
            }
            else if (cmd == "canvas_remove")
            {
                if (args.Count > 0 && !string.IsNullOrEmpty(args[0]))
                {
                    state.Permanent<PermanentState>().objects.Remove(args[0]);
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        public override void ApplyState(CommandEngine engine, SceneStateManager.State state_, SceneStateManager.State applied_)
        {
            PermanentState state = state_.Permanent<PermanentState>();
            PermanentState applied = applied_.Permanent<PermanentState>();
            bool updateOrder = false;

            // Shared by the create callback and the type-change path. It creates the object, then
            // applies its location, every variant and any effect.
            Action<string, ObjectState> add = (string name, ObjectState o) =>
            {
                CanvasManager.AddObject(name, o.type);
                o.location.Apply(name);
                foreach (var kvPair in o.variants)
                {
                    CanvasManager.SetObjectVar(name, kvPair.Key, kvPair.Value);
                }
                if (!string.IsNullOrEmpty(o.effect))
                {
                    CanvasManager.SetEffect(name, o.effect);
                }
            };

            CompareListStates(state.objects, applied.objects, add, (string name, ObjectState o, ObjectState a) =>
            {
                // A type change cannot be patched, so the object is destroyed and rebuilt and
                // Clone(o) replaces the applied entry. The compare does not restore the rebuilt
                // object's stacking, so updateOrder is set.
                if (o.type != a.type)
                {
                    CanvasManager.RemoveObject(name);
                    add(name, o);
                    applied.objects.Set(name, Clone(o));
                    updateOrder = true;
                    return;
                }
                // Otherwise each field is patched only when it differs, and the applied copy is
                // updated field by field to match.
                if (!o.location.Compare(a.location, 0.001f))
                {
                    o.location.Apply(name);
                    a.location = o.location.Clone() as Location;
                }
                if (!string.Equals(o.effect, a.effect))
                {
                    CanvasManager.SetEffect(name, o.effect);
                    a.effect = o.effect;
                }
                if (!string.Equals(o.animation, a.animation))
                {
                    CanvasManager.SetAnim(name, o.animation);
                    a.animation = o.animation;
                }
                foreach (var kvPair in o.variants)
                {
                    string value;
                    if (a.variants.TryGetValue(kvPair.Key, out value) && string.Equals(value, kvPair.Value))
                        continue;
                    CanvasManager.SetObjectVar(name, kvPair.Key, kvPair.Value);
                    a.variants[kvPair.Key] = kvPair.Value;
                }
                // Keys are copied first because removing from a dictionary while enumerating it
                // throws. Variants missing from the target are cleared by setting them to null.
                foreach (var key in new List<string>(a.variants.Keys))
                {
                    if (o.variants.ContainsKey(key))
                        continue;
                    CanvasManager.SetObjectVar(name, key, null);
                    a.variants.Remove(key);
                }
            }, (string back, string front) =>
            {
                CanvasManager.Reorder(back, front);
            }, (string name) =>
            {
                CanvasManager.RemoveObject(name);
            });


            // we need to update order since it's not handled by compare
            if (updateOrder && applied.objects.list.Count > 0)
            {
                // Replays the applied order pairwise: for keys a, b, c this calls Reorder(a, b)
                // and then Reorder(b, c). A single object makes no call.
                for (int i = 1; i < applied.objects.list.Count; i++)
                {
                    CanvasManager.Reorder(applied.objects.list[i - 1].Key, applied.objects.list[i].Key);
                }
            }
        }

        public override void StateFromJSON(string json, SceneStateManager.State state)
        {
            // Only permanent state is read; this module keeps no immediate state.
            state.permanent.FromJson<PermanentState>(json);
        }
    }
}
