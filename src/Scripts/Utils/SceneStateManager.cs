/*
 * Keeps a current and an applied scene State and lets registered modules turn one into the other.
 * A State holds two StateHolders, permanent and immediate, and each stores one StatePrototype
 * instance per type, created on first Get. ApplyState hands each module, in ascending GetOrder,
 * the State to apply and the shared applied State, then clears the request flag. The one-argument
 * overload also replaces the immediate part afterwards, so those values take effect once. State
 * serialises to JSON nested by holder name and prototype name, and loading is delegated to each
 * module's StateFromJSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace QuavoTo
{
    public class SceneStateManager : SingletonMonoBehaviour<SceneStateManager>
    {
        /// <summary>
        /// Created on first RegisterModule and null before that; Init, Busy and ApplyState check
        /// for null.
        /// </summary>
        internal static List<Module> m_modules;

        /// <summary>
        /// GetOrder sets each module's place in the list; lower values are initialised and applied
        /// first.
        /// </summary>
        public interface Module
        {
            void Init();
            bool IsReady();
            int GetOrder();
            void ApplyState(CommandEngine engine, State state, State applied);
            void StateFromJSON(string json, State state);
        }

        public interface StatePrototype
        {
            string GetName();
        }

        /// <summary>
        /// Holds at most one prototype per concrete type, keyed by that type.
        /// </summary>
        public class StateHolder
        {
            private Dictionary<Type, StatePrototype> m_data;

            public StateHolder(string name)
            {
                this.name = name;
                m_data = new Dictionary<Type, StatePrototype>();
            }

            public string name { get; private set; }

            /// <summary>
            /// Creates a default T on first request and returns that same instance afterwards, so
            /// changes made to the returned object persist in the holder.
            /// </summary>
            public T Get<T>() where T : StatePrototype, new()
            {
                if (!m_data.ContainsKey(typeof(T)))
                {
                    m_data.Add(typeof(T), new T());
                }
                return (T)m_data[typeof(T)];
            }
            /// <summary>
            /// Writes each prototype under its GetName key and trims the trailing comma. Two
            /// prototypes named a and b give {"a":…,"b":…}, and an empty holder gives {}.
            /// </summary>
            public string ToJson()
            {
                List<string> names = new List<string>();
                string json = "{";
                foreach (KeyValuePair<Type, StatePrototype> kvp in m_data)
                {
                    string n = kvp.Value.GetName();
                    if (names.Contains(n))
                    {
                    }
                    names.Add(n);
                    json += "\"" + n + "\":" + JsonHelper.ToJson(kvp.Value) + ",";
                }
                return json.TrimEnd(',') + "}";
            }

            /// <summary>
            /// Expects the outer object keyed by holder name, then by prototype name, as in
            /// {"permanent":{"x":{…}}}. If either key is missing, it returns and leaves existing
            /// data untouched.
            /// </summary>
            public void FromJson<T>(string text) where T : StatePrototype, new()
            {
                JsonData _state = JsonHelper.FromJson(text);
                if (!_state.Keys.Contains(name))
                {
                    return;
                }
                _state = _state[name];
                T proto = new T();
                if (!_state.Keys.Contains(proto.GetName()))
                {
                    return;
                }
                if (!m_data.ContainsKey(typeof(T)))
                {
                    m_data.Add(typeof(T), proto);
                }
                // The entry is replaced by a freshly deserialised T, so an instance a caller got
                // earlier from Get is not updated.
                string t = _state[proto.GetName()].ToJson();
                m_data[typeof(T)] = JsonHelper.FromJson<T>(t);
            }
        }

        public class State
        {
            public StateHolder permanent;
            public StateHolder immediate;
            
            public State()
            {
                permanent = new StateHolder("permanent");
                // Creates the immediate holder; ApplyState calls this again to discard one-shot
                // values.
                ClearImmediate();
            }

            public T Permanent<T>() where T : StatePrototype, new()
            {
                return permanent.Get<T>();
            }
            public T Immediate<T>() where T : StatePrototype, new()
            {
                return immediate.Get<T>();
            }

            public string ToJson()
            {
                // Produces the holder-name-keyed layout that StateHolder.FromJson reads.
                return "{\"" + permanent.name + "\":" + permanent.ToJson() + ",\"" + immediate.name + "\":" + immediate.ToJson() + "}";
            }

            /// <summary>
            /// Each registered module chooses which prototypes it reads from the text into this
            /// State.
            /// </summary>
            public void FromJson(string t)
            {
                foreach (Module module in m_modules)
                {
                    module.StateFromJSON(t, this);
                }
            }
            public void ClearImmediate()
            {
                immediate = new StateHolder("immediate");
            }
        }

        public static void RegisterModule(Module module)
        {
            if (m_modules == null)
            {
                m_modules = new List<Module>();
            }
            if (!m_modules.Contains(module))
            {
                m_modules.Add(module);
                module.Init();
                // Sorts ascending by GetOrder; for example, orders 10 and -5 put the -5 module
                // first. Init runs once on registration, and a module already in the list is
                // ignored.
                m_modules.Sort((Module a, Module b) => a.GetOrder() - b.GetOrder());
            }
        }

        public static void UnregisterModule(Module module)
        {
            if (m_modules != null)
            {
                m_modules.Remove(module);
            }
        }

        static State m_currentState;
        static State m_appliedState;
        static bool m_requestedApply;

        // Use this for initialization
        void Start()
        {
            Init();
        }

        /// <summary>
        /// Replaces the applied state, resets the current state, and runs Init again on every
        /// registered module.
        /// </summary>
        public static void Init()
        {
            m_appliedState = new State();
            ResetState();
            if (m_modules != null)
            {
                foreach (Module module in m_modules)
                {
                    module.Init();
                }
            }
        }


        public static void ResetState()
        {
            m_currentState = new State();
        }

        public static State GetState()
        {
            return m_currentState;
        }

        public static State GetAppliedState()
        {
            return m_appliedState;
        }

        /// <summary>
        /// True while any registered module reports it is not ready.
        /// </summary>
        public static bool Busy()
        {
            if (m_modules != null)
            {
                foreach (Module module in m_modules)
                {
                    if (!module.IsReady())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static void RequestApply()
        {
            m_requestedApply = true;
        }

        public static bool IsApplyRequested()
        {
            return m_requestedApply;
        }

        /// <summary>
        /// Applies the current state, then replaces its immediate holder, so immediate values apply
        /// once while permanent ones carry over.
        /// </summary>
        public static void ApplyState(CommandEngine engine)
        {
            ApplyState(engine, m_currentState);
            m_currentState.ClearImmediate();
        }

        public static void ApplyState(CommandEngine engine, State state)
        {
            if (engine == null || state == null || m_appliedState == null)
            {
                return; // we have been destroyed probably
            }
            if (Busy())
            {
            }
            if (m_modules != null)
            {
                foreach (Module module in m_modules)
                {
                    // Every module gets both the target state and the shared applied state.
                    module.ApplyState(engine, state, m_appliedState);
                }
            }
            m_requestedApply = false;
        }


        /// <summary>
        /// Resets Module's states and reapplies permanent states.
        /// Also applies my currentState as well, so any other changes that your module cares about will be reflected.
        /// </summary>
        public static void ReapplyState(CommandEngine engine)
        {
            // The blank State has empty holders, so modules reading it through Get see
            // default-constructed prototypes before the current state is applied.
            ApplyState(engine, new State());
            ApplyState(engine, m_currentState);
        }
    }
}
