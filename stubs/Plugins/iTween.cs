// Stand-in for iTween (the tween library, with the app's own ValueTo overload): each tween is an iTween component on its target that moves a value over the engine's time and then calls its oncomplete.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private static readonly List<iTween> s_Tweens = new List<iTween>();

    private string m_Kind;
    private Hashtable m_Args;
    private Action<float> m_Apply;
    private float m_Time;
    private float m_Delay;
    private float m_Elapsed;
    private bool m_Stopped;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 to = (Vector3)args["scale"];
        Launch(target, "scale", args, () =>
        {
            Vector3 from = target.transform.localScale;
            return t => target.transform.localScale = from + (to - from) * t;
        });
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Vector3 from = (Vector3)args["scale"];
        Launch(target, "scale", args, () =>
        {
            Vector3 to = target.transform.localScale;
            target.transform.localScale = from;
            return t => target.transform.localScale = from + (to - from) * t;
        });
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        Launch(target, "punchscale", Hash("amount", amount, "time", time), () =>
        {
            Vector3 origin = target.transform.localScale;
            return t => target.transform.localScale = origin + amount * Swing(t);
        });
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Launch(target, "shakeposition", Hash("amount", amount, "time", time), () =>
        {
            Vector3 origin = target.transform.position;
            return t => target.transform.position = origin + amount * Swing(t);
        });
    }

    // "onupdate" is given the value each frame: a whole number when "from" and "to" are whole numbers.
    public static void ValueTo(GameObject target, Hashtable args)
    {
        bool whole = args["from"] is int && args["to"] is int;
        float from = Convert.ToSingle(args["from"]);
        float to = Convert.ToSingle(args["to"]);
        Launch(target, "value", args, () => t =>
        {
            float value = from + (to - from) * t;
            if (args.ContainsKey("onupdate")) Call(target, args["onupdate"], whole ? (object)(int)value : value);
        });
    }

    public static void ValueTo(GameObject target, float from, float to, Action<float> onUpdate, float time, Action onComplete, string name, int delay)
    {
        ValueTo(target, Hash("from", from, "to", to, "onupdate", onUpdate, "time", time, "oncomplete", onComplete, "name", name, "delay", delay));
    }

    public static void StopByName(string name)
    {
        s_Tweens.RemoveAll(tween => tween == null);
        foreach (iTween tween in s_Tweens.ToArray())
        {
            if (tween.m_Args["name"] as string == name) tween.Stop();
        }
    }

    // A tween of the same kind already running on the target is replaced, unless it is the very same tween.
    private static void Launch(GameObject target, string kind, Hashtable args, Func<Action<float>> start)
    {
        s_Tweens.RemoveAll(tween => tween == null);
        foreach (iTween running in s_Tweens.ToArray())
        {
            if (running.gameObject != target || running.m_Kind != kind) continue;
            if (SameArgs(running.m_Args, args)) return;
            running.Stop();
        }
        iTween tween = target.AddComponent<iTween>();
        tween.m_Kind = kind;
        tween.m_Args = args;
        tween.m_Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.m_Delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.m_Apply = start();
        s_Tweens.Add(tween);
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count) return false;
        foreach (DictionaryEntry entry in a)
        {
            if (!b.ContainsKey(entry.Key) || !Equals(entry.Value, b[entry.Key])) return false;
        }
        return true;
    }

    // Out and back three times, dying away to nothing at the end.
    private static float Swing(float t)
    {
        return MathF.Sin(t * MathF.PI * 6f) * (1f - t);
    }

    // A delegate is invoked; a method name is called on the target's components, as SendMessage would.
    private static void Call(GameObject target, object callback, params object[] parameters)
    {
        if (callback is Delegate action)
        {
            action.DynamicInvoke(parameters);
            return;
        }
        foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo method = FindMethod(component.GetType(), (string)callback, parameters.Length);
            if (method != null) method.Invoke(component, parameters);
        }
    }

    private static MethodInfo FindMethod(Type type, string name, int parameterCount)
    {
        for (; type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (method.Name == name && method.GetParameters().Length == parameterCount) return method;
            }
        }
        return null;
    }

    private void Stop()
    {
        m_Stopped = true;
        s_Tweens.Remove(this);
        Destroy(this);
    }

    void Update()
    {
        if (m_Stopped) return;
        m_Elapsed += Time.deltaTime;
        if (m_Elapsed < m_Delay) return;
        float t = m_Time > 0f ? Math.Min((m_Elapsed - m_Delay) / m_Time, 1f) : 1f;
        m_Apply(t);
        if (t < 1f) return;
        Stop();
        if (m_Args.ContainsKey("oncomplete")) Call(gameObject, m_Args["oncomplete"]);
    }
}
