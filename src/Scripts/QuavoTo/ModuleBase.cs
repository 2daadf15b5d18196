/*
 * Shared base for scene modules. Each derived singleton turns script commands into state through
 * ApplyCommandToState, and ApplyState receives the current and last-applied states to compare.
 * Start registers the module with CommandThreadV1 and SceneStateManager, and OnDestroy unregisters
 * it. Update calls OnResize whenever the screen size differs from the last size it stored, then
 * OnUpdate. ObjectList keeps named entries in an order that Reorder can change, and
 * CompareListStates walks two such lists, firing add, modify, reorder and remove callbacks while
 * it brings the applied list into step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using QuavoTo.V1;

namespace QuavoTo
{
	public abstract class ModuleBase<T> : SingletonMonoBehaviour<T>, CommandResponder, SceneStateManager.Module where T : MonoBehaviour
	{
		/// <summary>
		/// Ordered name-to-value list that holds one entry per name as long as entries go in
		/// through Set. Lookups are linear scans, and list position carries meaning for Reorder and
		/// CompareListStates.
		/// </summary>
		public class ObjectList<TObj>
		{
			public List<KeyValuePair<string, TObj>> list = new List<KeyValuePair<string, TObj>>();

			public void Clear()
			{
				list.Clear();
			}
			/// <summary>
			/// An existing name has its value replaced in place, keeping its position; a new name
			/// is appended at the end.
			/// </summary>
			public void Set(string name, TObj value)
			{
				KeyValuePair<string, TObj> data = new KeyValuePair<string, TObj>(name, value);
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].Key == name)
					{
						list[i] = data;
						return;
					}
				}
				list.Add(data);
			}
			/// <summary>
			/// A null or empty name and an unknown name both yield default(TObj), so a stored
			/// default value looks the same as a missing one.
			/// </summary>
			public TObj Get(string name)
			{
				if (string.IsNullOrEmpty(name))
					return default(TObj);
				foreach (KeyValuePair<string, TObj> pair in list)
				{
					if (pair.Key == name)
						return pair.Value;
				}
				return default(TObj);
			}
			public void Remove(string name)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].Key == name)
					{
						list.RemoveAt(i);
						return;
					}
				}
			}
			/// <summary>
			/// Returns -1 when the name isn't present, which Reorder relies on.
			/// </summary>
			public int GetIdx(string name)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].Key == name)
						return i;
				}
				return -1;
			}
			/// <summary>
			/// Moves front so it sits directly after back, with later positions counting as nearer
			/// the front. A missing back puts front last, and a missing front puts back first.
			/// Example: for [A,B,C] with back C and front A, removing A gives [B,C], and inserting
			/// at 2 gives [B,C,A]. Returns false when nothing moves.
			/// </summary>
			public bool Reorder(string back, string front)
			{
				int backIdx = GetIdx(back), frontIdx = GetIdx(front);
				if (backIdx < 0)
				{
					if (frontIdx < 0 || frontIdx == list.Count - 1)
						return false; // already the first
					var data = list[frontIdx];
					list.RemoveAt(frontIdx);
					list.Add(data);
				}
				else if (frontIdx < 0)
				{
					if (backIdx <= 0)
						return false; // already the last
					var data = list[backIdx];
					list.RemoveAt(backIdx);
					list.Insert(0, data);
				}
				else
				{
					if (frontIdx >= backIdx)
						return false; // already in proper order
					var data = list[frontIdx];
					list.RemoveAt(frontIdx);
					// Removing front shifted back down by one, so inserting at the old backIdx
					// lands directly after it.
					list.Insert(backIdx, data);
				}
				return true;
			}
		}

		/// <summary>
		/// Holds either a named anchor (id) that CanvasManager resolves, or explicit x, y and
		/// scale. Wherever both are read, id wins.
		/// </summary>
		public class Location
		{
			public string id;
			public float x, y, scale = 1.0f;

			public Vector2 GetPos()
			{
				return id == null ? new Vector2(x, y) : new Vector2();
			}
			public Location Clone()
			{
				// Copies only the fields its kind uses, so an id-based clone carries zero
				// coordinates and scale 1.
				return id != null ? new Location { id = id } : new Location { x = x, y = y, scale = scale };
			}

			public static Location LocationFromId(string id)
			{
				var param = CanvasManager.GetObjectPosScale(id);
				// Inverts the influence factor, falling back to 1 near zero, and rescales scale
				// and position by it. Example: Scale 2 and Influence 0.5 give influence 2 and
				// scale (2-1)*2+1 = 3. x then becomes 2*(Pos.x*2 - Width/2)/3, measured from the
				// canvas centre.
				float influence = (param.Influence > 0.0001f) ? (1f / param.Influence) : 1f;
				float scale = (param.Scale - 1) * influence + 1;
				// A near-zero or negative scale would break the divisions below and the log in
				// Lerp, so it falls back to 1.
				if (scale < 0.0001f)
					scale = 1f;
				var result = new Location
				{
					x = influence * (param.Pos.x * param.Scale - CanvasManager.Width * 0.5f) / scale,
					y = influence * (param.Pos.y * param.Scale - CanvasManager.Height * 0.5f) / scale,
					scale = scale
				};
				return result;
			}
			public static Location Lerp(Location from, Location to, float k, string ease = null)
			{
				// The endpoints come back as given, still unresolved if they hold an id.
				if (k <= 0) return from;
				if (k >= 1) return to;
				float s = 1.70158f;  // for back
				// Remaps k with the named curve, and null or an unknown name keeps k linear. The
				// back curves overshoot, so k and the result can leave the 0..1 range.
				switch (ease)
				{
					case "inquad": k *= k; break;
					case "outquad": k = (2 - k) * k; break;
					case "inoutquad": k = k < 0.5f ? 2 * k * k : (4 - 2 * k) * k - 1f; break;
					case "incube": k *= k * k; break;
					case "outcube": k--; k = (1 + k * k * k); break;
					case "inoutcube": k = k < 0.5f ? 4 * k * k * k : (k - 1f) * (k - 1f) * (k - 1f) * 4f + 1f; break;
					case "inexpo": k = Mathf.Pow(2, 10 * (k - 1f)); break;
					case "outexpo": k = -Mathf.Pow(2, -10 * k) + 1; break;
					case "inoutexpo": k = 0.5f * (k < 0.5f ? Mathf.Pow(2, 10 * (2 * k - 1)) : -Mathf.Pow(2, -10 * (2 * k - 1)) + 2); break;
					case "inback": k = k * k * ((s + 1) * k - s); break;
					case "outback": k--; k = (k * k * ((s + 1) * k + s) + 1); break;
					case "inoutback": k *= 2; s *= 1.525f; if (k > 1) { k -= 2; k = 0.5f * (k * k * ((s + 1) * k + s) + 2); } else { k = 0.5f * (k * k * ((s + 1) * k - s)); } break;
				}

				// Id endpoints are resolved on every call, so the result follows the anchor's
				// current position.
				if (!string.IsNullOrEmpty(from.id))
					from = LocationFromId(from.id);
				if (!string.IsNullOrEmpty(to.id))
					to = LocationFromId(to.id);
				// Scale is interpolated geometrically. Example: from 1 to 4 at k = 0.5 gives 1 *
				// 2^(2 * 0.5) = 2.
				return new Location
				{
					x = from.x + (to.x - from.x) * k,
					y = from.y + (to.y - from.y) * k,
					scale = from.scale * Mathf.Pow(2, Mathf.Log(to.scale / from.scale, 2) * k),
				};
			}
			public bool Compare(Location other, float eps = 0.001f)
			{
				// If either side has an id, only the ids are compared, so an id-based location
				// never equals a coordinate-based one. Otherwise each component must be within
				// eps.
				if (id != null || other.id != null)
					return string.Compare(id, other.id) == 0;
				return Mathf.Abs(x - other.x) < eps && Mathf.Abs(y - other.y) < eps && Mathf.Abs(scale - other.scale) < eps;
			}
			/// <summary>
			/// Returns false for keys it doesn't handle. Unparseable x or y become 0, and
			/// unparseable scale becomes 1. An empty posID clears id, which switches the location
			/// back to coordinates.
			/// </summary>
			public bool ParseKey(string key, string value)
			{
				switch (key)
				{
					case "x":
						x = ParseFloat(value, 0);
						break;
					case "y":
						y = ParseFloat(value, 0);
						break;
					case "scale":
						scale = ParseFloat(value, 1);
						break;
					case "posID":
						id = string.IsNullOrEmpty(value) ? null : value;
						break;
					default:
						return false;
				}
				return true;
			}

			public void Apply(string objectName)
			{
				if (!string.IsNullOrEmpty(id))
					CanvasManager.SetPos(objectName, id);
				else
					CanvasManager.SetPos(objectName, GetPos(), scale);
			}
		}

		/// <summary>
		/// Starts at 0, so the first Update with a nonzero size calls OnResize.
		/// </summary>
		private int m_prevWidth, m_prevHeight;

		public abstract bool ApplyCommandToState(string name, List<string> args, SceneStateManager.State state, CommandEngine engine);

		public virtual void Start()
		{
			// Sizes the module before registering it, so sizing is done before commands can reach
			// it.
			OnResize(ScreenUtil.width, ScreenUtil.height);
			QuavoTo.V1.CommandThreadV1.RegisterResponder(this);
			SceneStateManager.RegisterModule(this);
		}
		public virtual void OnDestroy()
		{
			QuavoTo.V1.CommandThreadV1.UnregisterResponder(this);
			SceneStateManager.UnregisterModule(this);
		}

		void Update()
		{
			int width = ScreenUtil.width, height = ScreenUtil.height;
			if (m_prevWidth != width || m_prevHeight != height)
			{
				OnResize(width, height);
				m_prevWidth = width;
				m_prevHeight = height;
			}

			OnUpdate();
		}

		/// <summary>
		/// Deep copy by a JsonHelper round trip; null gives default.
		/// </summary>
		protected static TObj Clone<TObj>(TObj source)
		{
			if (source == null)
				return default(TObj);
			var json = JsonHelper.ToJson(source);
			return JsonHelper.FromJson<TObj>(json);
		}

		/// <summary>
		/// Rearranges the applied list in place to match current's key order. onModify receives the
		/// applied value as its third argument.
		/// </summary>
		protected static void CompareListStates<TObj>(ObjectList<TObj> _current, ObjectList<TObj> _applied,
			Action<string, TObj> onAdd,
			Action<string, TObj, TObj> onModify,
			Action<string, string> onReorder,
			Action<string> onRemove)
		{
			var current = _current.list;
			var applied = _applied.list;

			// compare
			for (int ci = 0; ci < current.Count; ci++)
			{
				// Once past the end of applied, every remaining current entry is new. A clone is
				// stored so later edits to current don't reach applied.
				if (ci >= applied.Count)
				{
					onAdd(current[ci].Key, current[ci].Value);
					applied.Add(new KeyValuePair<string, TObj>(current[ci].Key, Clone(current[ci].Value)));
					continue;
				}

				if (current[ci].Key == applied[ci].Key)
				{
					onModify(current[ci].Key, current[ci].Value, applied[ci].Value);
					continue;
				}

				// Example: with current [A,C] and applied [A,B,C], A matches and is modified. At
				// index 1, C differs from B, so C is found at 2, moved to 1, modified and reported
				// as reordered after A. The loop below then removes B.
				int ai = -1;
				// Only positions after ci are searched, since those before ci already match
				// current.
				for (int i = ci + 1; i < applied.Count; i++)
				{
					if (applied[i].Key == current[ci].Key)
					{
						ai = i;
						break;
					}
				}

				if (ai < 0)
				{
					onAdd(current[ci].Key, current[ci].Value);
					applied.Insert(ci, new KeyValuePair<string, TObj>(current[ci].Key, Clone(current[ci].Value)));
				}
				else
				{
					var adata = applied[ai];
					applied.RemoveAt(ai);
					applied.Insert(ci, adata);
					onModify(current[ci].Key, current[ci].Value, applied[ci].Value);
				}

				// Each mismatch reports the key as placed after its predecessor, or after null
				// when it comes first. These are the back and front arguments of
				// ObjectList.Reorder.
				if (ci > 0)
					onReorder(current[ci - 1].Key, current[ci].Key);
				else
					onReorder(null, current[ci].Key);
			}

			// ci stays fixed because RemoveAt shifts the remaining entries down.
			for (int ci = current.Count; ci < applied.Count; )
			{
				onRemove(applied[ci].Key);
				applied.RemoveAt(ci);
			}
		}

		/// <summary>
		/// Uses the invariant culture, so "1.5" parses the same under any locale. Null or
		/// unparseable input yields def.
		/// </summary>
		protected static float ParseFloat(string s, float def)
		{
			float val;
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
				return val;
			return def;
		}
		protected static bool ParseBool(string s, bool def)
		{
			bool val;
			if (bool.TryParse(s, out val))
				return val;
			return def;
		}
		/// <summary>
		/// Splits args from offset into key:value pairs and gives positional args the default names
		/// in order. Example with defaults title and content: ["Hi", "content: \"Bye"] gives title
		/// Hi and content Bye. A colon at position 0 counts as positional, positional args beyond
		/// the defaults are dropped, and a repeated key keeps its last value.
		/// </summary>
		protected Dictionary<string, string> NamedArgs(List<string> args, int offset, params string[] defaultNames)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			int defaultIdx = 0;
			for (int i = offset; i < args.Count; i++)
			{
				int idx = args[i].IndexOf(':');
				if (idx > 0)
				{
					result[args[i].Substring(0, idx).TrimEnd().TrimEnd('"')] = args[i].Substring(idx + 1).TrimStart().TrimStart('"');
				}
				else if (defaultIdx < defaultNames.Length)
				{
					result[defaultNames[defaultIdx++]] = args[i];
				}
			}
			return result;
		}

		public virtual void OnResize(int width, int height) { }
		public virtual void OnUpdate() { }

		public virtual int GetOrder() { return 0; }

		public virtual void Force(bool playing) { }
		public virtual void Init() { }
		public virtual bool IsReady() { return true; }
		public virtual void ApplyState(CommandEngine engine, SceneStateManager.State state_, SceneStateManager.State applied_) { }
		public virtual void StateFromJSON(string json, SceneStateManager.State state) { }
	}
}
