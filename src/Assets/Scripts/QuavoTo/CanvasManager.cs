/*
 * Keeps a scene of layered sprites and text built from a CanvasData description, held in static
 * state on a Unity singleton. Load creates one Layer per camera type, fitted to its orthographic
 * camera, and one camera-node object per layer that pans and zooms with a per-layer influence.
 * AddObject makes an Object whose tree of Group nodes is built only on the next ApplyLoad. Update
 * runs that load each frame before it ticks every object's animation closures with the elapsed
 * milliseconds. Variables set on an object pick variants and text and force that reload, and draw
 * order is rewritten as sequential render queues whenever new renderers appear.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// The public API is static and works on shared static fields, while the instance holds the
	/// inspector materials and runs Update. Instance must exist before Load, because each Layer
	/// parents its root under the instance transform.
	/// </summary>
	public class CanvasManager : SingletonMonoBehaviour<CanvasManager>
	{
		/// <summary>
		/// Capacity given to the shared animation cache when SetAnim or GetAnimation first creates
		/// it.
		/// </summary>
		private static readonly int AnimationsCacheCount = 16;

		/// <summary>
		/// Effect names accepted by Object.SetEffect; any other string falls back to the default
		/// sprite material.
		/// </summary>
		public class EffectName
		{
			public const string NORMAL = "normal";
			public const string GREYSCALE = "greyscale";
			public const string SEPIA = "sepia";
		}

		/// <summary>
		/// Result of GetObjectPosScale: canvas-space position and scale, plus the camera influence
		/// of the target's layer. A new instance means position zero, scale 1 and influence 1.
		/// </summary>
		public class PosScale
		{
			public Vector2 Pos;

			public float Scale = 1f;

			public float Influence = 1f;
		}

		[SerializeField]
		private Material SepiaMaterial;

		[SerializeField]
		private Material GrayScaleMaterial;

		[SerializeField]
		private Material SpriteDefaultMaterial;

		[SerializeField]
		private Material ColorOnlyMaterial;

		[SerializeField]
		private Material ScrollMaterial;

		[SerializeField]
		private Material DisplaceMaterial;

		[SerializeField]
		private Sprite IconMove;

		[SerializeField]
		private Sprite IconCorner;

		[SerializeField]
		private Sprite IconPin;

		/// <summary>
		/// Set by Object.Init and by a changed SetVar. ApplyLoad clears it and rebuilds only the
		/// objects that are marked as needing a load.
		/// </summary>
		internal static bool m_applyLoad;
		/// <summary>
		/// Set when Group.Load creates a sprite or text renderer, or when Reorder moves an object.
		/// UpdateDrawOrder clears it after renumbering, and Group.Load also reads it to decide
		/// whether a breath node applies its effect.
		/// </summary>
		internal static bool m_updateOrder;
		/// <summary>
		/// Last screen size seen by Update, so layer transforms are refitted only when it changes.
		/// </summary>
		private int m_prevScreenW;
		private int m_prevScreenH;
		/// <summary>
		/// Description of the loaded canvas; include nodes, AddObject by type and SetPos by node
		/// name look nodes up in it.
		/// </summary>
		private static CanvasData m_canvas;
		private static int m_width;
		private static int m_height;
		private static SharedTextures m_textures;
		private static SharedAnimations m_animations;
		/// <summary>
		/// Objects in draw order: later entries get higher render queues and are tested first by
		/// HitTest.
		/// </summary>
		private static List<Object> m_objects = new List<Object>();
		private static List<Layer> m_layers = new List<Layer>();
		/// <summary>
		/// Shared parent of every object's root node; its per-layer objects carry the camera pan
		/// and zoom.
		/// </summary>
		private static CameraNode m_camera = new CameraNode();
		/// <summary>
		/// Shared generator for the random phase offsets of breath animations.
		/// </summary>
		internal static System.Random m_random = new System.Random();

		/// <summary>
		/// One logical transform mirrored onto a separate GameObject per layer, so a node can have
		/// content in several layers at once. The cached position, rotation, scale and visibility
		/// are pushed to every layer object when they change, and are copied to new ones.
		/// </summary>
		private class Node
		{
			public Dictionary<string, GameObject> layers = new Dictionary<string, GameObject>();

			private Node m_parent;

			private string name = "node";
			protected Vector2 m_pos = new Vector2();

			protected Vector3 m_rot = new Vector3();

			protected Vector3 m_scale = new Vector3(1f, 1f, 1f);

			private bool m_visible = true;

			public string Name
			{
				get
				{
					return name;
				}
				set
				{
					name = value;
					foreach (GameObject layerObject in layers.Values)
					{
						layerObject.name = name;
					}
				}
			}

			public Vector2 Pos
			{
				get
				{
					return m_pos;
				}
				set
				{
					m_pos = value;
					UpdatePos();
				}
			}

			public float x
			{
				get
				{
					return m_pos.x;
				}
				set
				{
					m_pos.x = value;
					UpdatePos();
				}
			}

			public float y
			{
				get
				{
					return m_pos.y;
				}
				set
				{
					m_pos.y = value;
					UpdatePos();
				}
			}

			public float Rot
			{
				get
				{
					return m_rot.z;
				}
				set
				{
					m_rot.z = value;
					foreach (GameObject layerObject in layers.Values)
					{
						layerObject.transform.localEulerAngles = m_rot;
					}
				}
			}

			public float Scale
			{
				get
				{
					return m_scale.x;
				}
				set
				{
					// Scale is uniform, so the getter reads x only.
					m_scale.x = (m_scale.y = (m_scale.z = value));
					UpdateScale();
				}
			}

			public bool Visible
			{
				get
				{
					return m_visible;
				}
				set
				{
					// Only a real change toggles the layer objects, so repeated writes do not call
					// SetActive.
					if (m_visible != value)
					{
						m_visible = value;
						foreach (GameObject layerObject in layers.Values)
						{
							layerObject.gameObject.SetActive(value);
						}
					}
				}
			}

			/// <summary>
			/// A null parent means the node's layer objects hang directly under the Layer roots.
			/// </summary>
			public Node(Node parent = null)
			{
				m_parent = parent;
			}

			protected virtual void UpdatePos()
			{
				foreach (GameObject value in layers.Values)
				{
					value.transform.localPosition = m_pos;
				}
			}

			protected virtual void UpdateScale()
			{
				foreach (GameObject value in layers.Values)
				{
					value.transform.localScale = m_scale;
				}
			}

			/// <summary>
			/// Returns the node's object for a layer and creates it on demand, along with any
			/// missing ancestors in the same layer, so the per-layer hierarchy mirrors the node
			/// hierarchy. Returns null for a null name or for a layer the canvas does not define,
			/// and in that case the half-built object is destroyed.
			/// </summary>
			public GameObject GetOrAdd(string layerName)
			{
				if (layerName == null)
				{
					return null;
				}
				GameObject value;
				if (layers.TryGetValue(layerName, out value))
				{
					return value;
				}
				GameObject gameObject = new GameObject(name);
				if (m_parent == null)
				{
					Layer layer = CanvasManager.GetLayer(layerName);
					if (layer == null)
					{
						UnityEngine.Object.Destroy(gameObject);
						return null;
					}
					layer.root.AddChild(gameObject);
				}
				else
				{
					GameObject parentObject = m_parent.GetOrAdd(layerName);
					if (parentObject == null)
					{
						UnityEngine.Object.Destroy(gameObject);
						return null;
					}
					parentObject.transform.AddChild(gameObject);
				}
				// The new object takes the node's current state, so it matches siblings made
				// earlier in other layers.
				gameObject.SetActive(m_visible);
				gameObject.transform.localPosition = m_pos;
				gameObject.transform.localEulerAngles = m_rot;
				gameObject.transform.localScale = m_scale;
				layers[layerName] = gameObject;
				return gameObject;
			}

			public GameObject Get(string name)
			{
				GameObject value;
				if (!string.IsNullOrEmpty(name) && layers.TryGetValue(name, out value))
				{
					return value;
				}
				return null;
			}

			/// <summary>
			/// Destroys every layer object, and with it the renderers parented beneath, but keeps
			/// the cached position, scale and visibility.
			/// </summary>
			public virtual void Clear()
			{
				foreach (GameObject value in layers.Values)
				{
					UnityEngine.Object.Destroy(value.transform.gameObject);
				}
				layers.Clear();
			}
		}

		/// <summary>
		/// Root of all objects: its layer objects are offset and scaled by the camera transform
		/// times a per-layer influence k. Example: camera Pos (100, 0) with k 0.5 puts that layer
		/// at (50, 0), and camera Scale 2 with k 0.5 gives Lerp(1, 2, 0.5) = 1.5. With k 0 the
		/// layer stays fixed.
		/// </summary>
		private class CameraNode : Node
		{
			private class Child
			{
				public Transform t;

				public float k;
			}

			private static readonly Vector3 Scale1 = new Vector3(1f, 1f, 1f);

			/// <summary>
			/// Layer transforms paired with their influence. UpdatePos and UpdateScale move only
			/// the entries listed here, and SetInfluence rebuilds the list.
			/// </summary>
			private List<Child> m_children = new List<Child>();

			private Dictionary<string, float> m_influences = new Dictionary<string, float>();

			public CameraNode() : base(null)
			{
			}

			/// <summary>
			/// Records an influence for a layer after making sure the camera has an object for it.
			/// It then rebuilds the child list for all current layer objects, giving 1 to any layer
			/// with no recorded influence. Does nothing if the layer is not defined.
			/// </summary>
			public void SetInfluence(string layer, float f)
			{
				if (!(GetOrAdd(layer) == null))
				{
					m_influences[layer] = f;
					m_children.Clear();
					foreach (KeyValuePair<string, GameObject> pair in layers)
					{
						float value;
						if (!m_influences.TryGetValue(pair.Key, out value))
						{
							value = 1f;
						}
						m_children.Add(new Child
						{
							t = pair.Value.transform,
							k = value
						});
					}
				}
			}

			/// <summary>
			/// Influence of a layer, or 1 when the name is null or empty or has no recorded value.
			/// </summary>
			public float GetInfluence(string layer)
			{
				float value;
				if (!string.IsNullOrEmpty(layer) && m_influences.TryGetValue(layer, out value))
				{
					return value;
				}
				return 1f;
			}

			protected override void UpdatePos()
			{
				foreach (Child child in m_children)
				{
					child.t.localPosition = m_pos * child.k;
				}
			}

			protected override void UpdateScale()
			{
				foreach (Child child in m_children)
				{
					child.t.localScale = Vector3.Lerp(Scale1, m_scale, child.k);
				}
			}

			public override void Clear()
			{
				base.Clear();
				m_children.Clear();
			}
		}

		/// <summary>
		/// A loaded CanvasData node that owns a Node placed under its parent's node, child groups
		/// and an optional per-tick animation closure. Load builds or refreshes the renderers for
		/// the node's kind. The other methods walk the child tree to apply material, color,
		/// visibility, draw order and hit tests.
		/// </summary>
		private class Group
		{
			protected Node m_root;

			protected CanvasData.Node m_desc;

			public List<Group> children;

			/// <summary>
			/// Called by Update with elapsed milliseconds; closures set it to null to stop
			/// themselves.
			/// </summary>
			private Action<int> m_animation;

			/// <summary>
			/// True once Load has built this group, so a repeat Load with an unchanged variable can
			/// skip rebuilding.
			/// </summary>
			private bool m_loaded;

			/// <summary>
			/// Owner variable value used at the last build, compared on each Load to detect a
			/// change.
			/// </summary>
			private string m_value;

			public string Name
			{
				get
				{
					return m_desc.name;
				}
			}

			public string ID
			{
				get
				{
					return m_desc.id;
				}
			}

			public string Layer
			{
				get
				{
					return m_desc.layer;
				}
			}

			public Group(CanvasData.Node desc, Node parent = null)
			{
				m_desc = desc;
				m_root = new Node(parent);
			}

			/// <summary>
			/// Builds or refreshes this group from the owner's variables and returns false only
			/// when there is no description. The visible flag is ANDed with the node's own
			/// visibility and passed on to children.
			/// </summary>
			public bool Load(Object owner, bool visible, string layerName)
			{
				if (m_desc == null)
				{
					return false;
				}
				// With no layer from the parent, a node whose type names a layer goes there;
				// otherwise the last layer in the list is used.
				if (string.IsNullOrEmpty(layerName))
				{
					if (m_desc.type != null)
					{
						foreach (Layer layer in m_layers)
						{
							if (m_desc.type == layer.Name)
							{
								layerName = m_desc.type;
								break;
							}
						}
					}
					if (string.IsNullOrEmpty(layerName) && m_layers.Count >= 1)
					{
						layerName = m_layers[m_layers.Count - 1].Name;
					}
				}
				// An explicit layer on the node wins over both the inherited and the chosen layer,
				// and is passed on to children.
				string descLayer = m_desc.layer;
				if (!string.IsNullOrEmpty(descLayer))
				{
					layerName = descLayer;
				}
				// The variable named after this node drives variants and text content.
				string var = owner.GetVar(Name);
				// Unchanged value: keep the renderers and only refresh children, which may read
				// other variables. Breath nodes always rebuild so their effect is applied again.
				if (m_loaded && string.Equals(var, m_value) && m_desc.kind != "breath")
				{
					if (children != null)
					{
						foreach (Group child in children)
						{
							child.Load(owner, visible && m_root.Visible, layerName);
						}
					}
					return true;
				}
				m_value = var;
				m_loaded = true;
				if (visible)
				{
					visible = m_desc.visible;
				}
				m_root.Name = m_desc.kind;
				m_root.Pos = m_desc.GetPos();
				m_root.Scale = m_desc.scale;
				m_root.Visible = visible;
				// Container kinds load their children and then attach an animation, while image
				// and text create a renderer under the layer object. Any kind not matched below
				// just loads its children.
				switch (m_desc.kind)
				{
				case "scroll":
				{
					// Children load first so their sprite renderers exist when the scroll material
					// is swapped in.
					LoadChildren(owner, visible, layerName);
					if (children == null)
					{
						return true;
					}
					CanvasData.Scroll scroll = (CanvasData.Scroll)m_desc;
					foreach (Group child in children)
					{
						child.SetScrollAnim(scroll.speedx, scroll.speedy, scroll.perspx, scroll.perspy, scroll.scalex, scroll.scaley);
					}
					return true;
				}
				case "breath":
				{
					LoadChildren(owner, visible, layerName);
					// The effect is applied only while m_updateOrder is set. That happens when any
					// Load created a renderer, or Reorder moved an object, since the last draw
					// order update.
					if (m_updateOrder)
					{
						ApplyBreathAnim();
					}
					return true;
				}
				case "animation":
				{
					LoadChildren(owner, visible, layerName);
					if (children == null)
					{
						return true;
					}
					foreach (Group child in children)
					{
						child.SetAnim(((CanvasData.Animation)m_desc).path);
					}
					return true;
				}
				case "image":
				{
					GameObject layerObject = m_root.GetOrAdd(layerName);
					if (layerObject == null)
					{
						break;
					}
					CanvasData.Image image = (CanvasData.Image)m_desc;
					// An empty path gives a plain white texture tinted by the image color; a null
					// result from the cache skips the renderer.
					Texture2D texture2D = (string.IsNullOrEmpty(image.path) ? Texture2D.whiteTexture : m_textures.Load(image.path));
					if (texture2D == null)
					{
						break;
					}
					GameObject gameObject = new GameObject(image.path);
					SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
					spriteRenderer.enabled = visible;
					spriteRenderer.name = m_desc.id;
					texture2D.wrapMode = TextureWrapMode.Clamp;
					// One pixel per unit, so the sprite size in units equals the texture size in
					// pixels.
					spriteRenderer.sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), image.GetPivot(), 1f, 1u, SpriteMeshType.FullRect);
					spriteRenderer.color = image.GetColor();
					layerObject.transform.AddChild(gameObject);
					// Stretches the sprite to the node's w and h. Example: a 256x128 texture with
					// w 512 and h 128 gets local scale (2, 1).
					gameObject.transform.localScale = new Vector2(image.w / spriteRenderer.size.x, image.h / spriteRenderer.size.y);
					m_updateOrder = true;
					break;
				}
				case "text":
				{
					CanvasData.Text text = (CanvasData.Text)m_desc;
					// A set variable replaces the node's own text.
					string shownText = ((m_value == null) ? text.text : m_value);
					if (text.size <= 0)
					{
						break;
					}
					// Existing TextMesh renderers only get their text replaced, which keeps their
					// original size and placement.
					bool updated = false;
					foreach (GameObject value in m_root.layers.Values)
					{
						foreach (Transform item in value.transform)
						{
							TextMesh component = item.gameObject.GetComponent<TextMesh>();
							if (!(component == null))
							{
								component.text = shownText;
								updated = true;
							}
						}
					}
					if (updated)
					{
						break;
					}
					if (string.IsNullOrEmpty(shownText))
					{
						break;
					}
					GameObject layerObject = m_root.GetOrAdd(layerName);
					if (layerObject == null)
					{
						break;
					}
					GameObject textObject = new GameObject("Text");
					TextMesh textMesh = textObject.AddComponent<TextMesh>();
					textObject.SetActive(visible);
					textMesh.text = shownText;
					textMesh.fontSize = text.size;
					textMesh.color = text.GetColor();
					layerObject.transform.AddChild(textObject);
					Vector3 localScale = GetLayer(layerName).root.localScale;
					// Divides out the layer root scale so the text's world scale stays 0.5
					// whatever the canvas height.
					textObject.transform.localScale = new Vector2(0.5f / localScale.x, 0.5f / localScale.y);
					// Raises the text by its rendered height, converted from world units back into
					// layer-local units through the layer and camera scale.
					textObject.transform.localPosition = new Vector2(0f, textObject.GetComponent<Renderer>().bounds.size.y / (localScale.y * CameraScale));
					textMesh.name = m_desc.id;
					m_updateOrder = true;
					break;
				}
				// Replaces this group's description with the canvas node whose id it names, then
				// loads that node instead. The replacement is kept, so later loads use the target
				// node directly.
				case "include":
					m_desc = m_canvas.GetNode(m_desc.id);
					m_loaded = false;
					return Load(owner, visible, layerName);
				// Rebuilds from scratch: the old child groups and renderers are cleared, then only
				// the children whose name equals the value are loaded. A null variable uses the
				// node's default, and an empty value shows nothing.
				case "variants":
				{
					Clear();
					m_loaded = true;
					if (m_value == null)
					{
						m_value = ((CanvasData.Variants)m_desc).@default;
					}
					if (string.IsNullOrEmpty(m_value))
					{
						return true;
					}
					if (m_desc.children != null)
					{
						foreach (CanvasData.Node node in m_desc.children)
						{
							if (string.Compare(node.name, m_value) != 0)
							{
								continue;
							}
							Group group = new Group(node, m_root);
							if (group.Load(owner, visible, layerName))
							{
								if (children == null)
								{
									children = new List<Group>();
								}
								children.Add(group);
							}
						}
					}
					return true;
				}
				// Shows one child at a time. times holds seconds separated by semicolons, and an
				// unparsable or zero entry becomes 1 ms. Example: "0.5;1" gives durations of 500
				// and 1000.
				case "sequence":
				{
					CanvasData.Sequence sequence = (CanvasData.Sequence)m_desc;
					if (string.IsNullOrEmpty(sequence.times))
					{
						return true;
					}
					string[] times = sequence.times.Split(';');
					if (times.Length == 0)
					{
						return true;
					}
					int[] durations = new int[times.Length];
					for (int i = 0; i < durations.Length; i++)
					{
						if (!float.TryParse(times[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
						{
							result = 0f;
						}
						durations[i] = (int)(result * 1000f);
						if (durations[i] == 0)
						{
							durations[i] = 1;
						}
					}
					LoadChildren(owner, visible, layerName);
					// With one duration or none, the children stay as loaded and no animation is
					// attached.
					if (children == null || children.Count == 0 || durations.Length <= 1)
					{
						return true;
					}
					for (int j = 0; j < children.Count; j++)
					{
						children[j].Show(j == 0, null);
					}
					int time = 0;
					int frame = 0;
					bool loop = sequence.loop;
					// Advances at most one frame per tick and keeps the overshoot. Example with
					// durations 500 and 1000: dt 600 gives time 100 and frame 1. Then dt 950 gives
					// 1050, so time becomes 50 and frame 2, which wraps to 0 when looping.
					// Otherwise the animation ends and the last child stays shown.
					m_animation = delegate (int dt)
					{
						time += dt;
						if (time >= durations[frame])
						{
							time -= durations[frame++];
							if (frame >= durations.Length)
							{
								if (loop)
								{
									frame %= durations.Length;
								}
								else
								{
									m_animation = null;
									return;
								}
							}
							for (int k = 0; k < children.Count; k++)
							{
								children[k].Show(k == frame, null);
							}
						}
					};
					return true;
				}
				}
				LoadChildren(owner, visible, layerName);
				return true;
			}

			/// <summary>
			/// The first call creates child groups and keeps only those whose Load succeeded. Later
			/// calls reload those same groups with the new visibility and layer, so the set of
			/// child groups is fixed after the first build.
			/// </summary>
			private void LoadChildren(Object owner, bool visible, string layerName)
			{
				if (m_desc.children == null || m_desc.children.Count == 0)
				{
					return;
				}
				if (children == null)
				{
					children = new List<Group>();
					{
						foreach (CanvasData.Node child in m_desc.children)
						{
							Group group = new Group(child, m_root);
							if (group.Load(owner, visible, layerName))
							{
								children.Add(group);
							}
						}
						return;
					}
				}
				foreach (Group child in children)
				{
					child.Load(owner, visible, layerName);
				}
			}

			/// <summary>
			/// Replaces every sprite's material in this subtree with the displacement material and
			/// animates it. The largest image in the node tree, in canvas units, becomes the base
			/// rectangle that the heightmap covers, and each sprite's _HTCTransform gives its
			/// offset and size as fractions of that rectangle. Each color channel moves pixels by
			/// its own weight along a sine wave with a random phase.
			/// </summary>
			private void ApplyBreathAnim()
			{
				CanvasData.Breath b = (CanvasData.Breath)m_desc;
				int animTime = 0;
				// Random phase offsets in 0..9999 ms, so breath nodes do not pulse in step.
				int animOffsetR = m_random.Next() % 10000;
				int animOffsetG = m_random.Next() % 10000;
				int animOffsetB = m_random.Next() % 10000;
				int animOffsetA = m_random.Next() % 10000;
				List<Tuple<Material, Tuple<Vector4, Vector4>>> animTargets = new List<Tuple<Material, Tuple<Vector4, Vector4>>>();
				Texture2D heightmap = m_textures.Load(b.heightmap);
				Vector2 basePos = default(Vector2);
				Vector2 baseSize = default(Vector2);
				Dictionary<CanvasData.Node, Tuple<Vector2, Vector2>> transforms = new Dictionary<CanvasData.Node, Tuple<Vector2, Vector2>>();
				b.ForEach(delegate (CanvasData.Node n, Vector2 p, float s)
				{
					if (n.kind == "image")
					{
						CanvasData.Image image = (CanvasData.Image)n;
						Vector2 vector = new Vector2(image.w, image.h) * s;
						float tolerance = 0.01f;
						Vector2 vector2 = image.GetPivot();
						vector2.x *= vector.x;
						vector2.y *= vector.y;
						Vector2 value = p + image.GetPos() * s - vector2;
						transforms[n] = new Tuple<Vector2, Vector2>(value, vector);
						// A candidate replaces the base when it is at least as large on both axes,
						// within the 0.01 tolerance, and larger on one axis. Near-equal sizes
						// therefore do not swap the base back and forth.
						if (vector.x > baseSize.x - tolerance && vector.y > baseSize.y - tolerance && (vector.x > baseSize.x + tolerance || vector.y > baseSize.y + tolerance))
						{
							baseSize = vector;
							basePos = value;
						}
					}
				}, default(Vector2), 1f);
				ForEach(delegate (Group ch)
				{
					foreach (GameObject layerObject in ch.m_root.layers.Values)
					{
						foreach (Transform item in layerObject.transform)
						{
							SpriteRenderer spriteRenderer = item.gameObject.GetComponent<SpriteRenderer>();
							if (!(spriteRenderer == null) && !(spriteRenderer.sprite == null) && !(spriteRenderer.material == null) && !(spriteRenderer.sprite.texture == null))
							{
								int renderQueue = spriteRenderer.material.renderQueue;
								// Keeps the queue number that UpdateDrawOrder assigned.
								// Renderer.material returns a per-renderer copy, so the vectors
								// set next belong to this sprite alone.
								spriteRenderer.material = SingletonMonoBehaviour<CanvasManager>.Instance.DisplaceMaterial;
								spriteRenderer.material.renderQueue = renderQueue;
								Texture2D texture = spriteRenderer.sprite.texture;
								// Weights are divided by the texture size, which turns pixel
								// offsets into UV offsets.
								Vector4 weightsRG = new Vector4(b.weightRX / texture.width, b.weightRY / texture.height, b.weightGX / texture.width, b.weightGY / texture.height);
								Vector4 weightsBA = new Vector4(b.weightBX / texture.width, b.weightBY / texture.height, b.weightAX / texture.width, b.weightAY / texture.height);
								animTargets.Add(Tuple.Create(spriteRenderer.material, Tuple.Create(weightsRG, weightsBA)));
								spriteRenderer.material.SetTexture("_HeightTex", heightmap);
								if (transforms.TryGetValue(ch.m_desc, out var rect))
								{
									// Example: base at (0, 0) with size (1000, 500), and a sprite
									// at (250, 100) with size (500, 250), give (0.25, 0.2, 0.5,
									// 0.5).
									Vector2 offset = rect.Item1 - basePos;
									offset.x /= baseSize.x;
									offset.y /= baseSize.y;
									spriteRenderer.material.SetVector("_HTCTransform", new Vector4(offset.x, offset.y, rect.Item2.x / baseSize.x, rect.Item2.y / baseSize.y));
								}
							}
						}
					}
				});
				if (animTargets.Count != 0)
				{
					m_animation = delegate (int dt)
					{
						animTime += dt;
						// Each wave runs at 0.002 times the channel speed in radians per
						// millisecond; at speed 1 a full cycle lasts about 3142 ms.
						float waveR = Mathf.Sin((animTime + animOffsetR) * 0.002f * b.speedR);
						float waveG = Mathf.Sin((animTime + animOffsetG) * 0.002f * b.speedG);
						float waveB = Mathf.Sin((animTime + animOffsetB) * 0.002f * b.speedB);
						float waveA = Mathf.Sin((animTime + animOffsetA) * 0.002f * b.speedA);
						foreach (Tuple<Material, Tuple<Vector4, Vector4>> animTarget in animTargets)
						{
							animTarget.Item1.SetVector("_OffsetRG", new Vector4(animTarget.Item2.Item1.x * waveR, animTarget.Item2.Item1.y * waveR, animTarget.Item2.Item1.z * waveG, animTarget.Item2.Item1.w * waveG));
							animTarget.Item1.SetVector("_OffsetBA", new Vector4(animTarget.Item2.Item2.x * waveB, animTarget.Item2.Item2.y * waveB, animTarget.Item2.Item2.z * waveA, animTarget.Item2.Item2.w * waveA));
						}
					};
				}
			}

			/// <summary>
			/// Gives every sprite below this group the scroll material and animates its texture
			/// offset; speeds given per second become per millisecond here. mat ends up as the
			/// material of the last sprite renderer found, and the closure animates that one.
			/// </summary>
			private void SetScrollAnim(float speedx, float speedy, float perspx, float perspy, float scalex, float scaley)
			{
				Material mat = null;
				foreach (GameObject value in m_root.layers.Values)
				{
					foreach (Transform item in value.transform)
					{
						SpriteRenderer component = item.gameObject.GetComponent<SpriteRenderer>();
						if (component != null)
						{
							int renderQueue = component.material.renderQueue;
							component.material = SingletonMonoBehaviour<CanvasManager>.Instance.ScrollMaterial;
							component.material.renderQueue = renderQueue;
							mat = component.material;
						}
					}
				}
				if (mat == null)
				{
					return;
				}
				speedx /= 1000f;
				speedy /= 1000f;
				int animTime = 0;
				Vector2 offset = default(Vector2);
				// Perspective narrows one edge per axis. perspx 0.2 gives (1, 1, 1, 0.8), perspy
				// -0.3 gives (0.7, 1, 1, 1), and zero leaves all ones.
				Vector4 perspective = new Vector4((perspy < 0f) ? (1f + perspy) : 1f, (perspx < 0f) ? (1f + perspx) : 1f, (perspy > 0f) ? (1f - perspy) : 1f, (perspx > 0f) ? (1f - perspx) : 1f);
				mat.SetVector("_Perspective", perspective);
				// The shader scale is the inverse of the requested scale.
				mat.SetVector("_Scale", new Vector2(1f / scalex, 1f / scaley));
				m_animation = delegate (int dt)
				{
					animTime += dt;
					offset.x += dt * speedx;
					offset.y += dt * speedy;
					// Keeps only the fractional part, so the offset stays within (-1, 1) on long
					// runs. Example: speed 0.5 per second reaches 1.0 after 2000 ms and wraps to
					// 0.
					offset.x -= (int)offset.x;
					offset.y -= (int)offset.y;
					mat.SetVector("_Offset", offset);
				};
			}

			/// <summary>
			/// Plays a cached curve animation on this group's node. Position is added to the
			/// starting position and scale multiplies the starting scale, while rotation and alpha
			/// are absolute. Alpha goes to every renderer material in the subtree. An empty name
			/// stops the current animation, and one that fails to load leaves the current animation
			/// running.
			/// </summary>
			private void SetAnim(string animName)
			{
				if (string.IsNullOrEmpty(animName))
				{
					m_animation = null;
					return;
				}
				if (m_animations == null)
				{
					m_animations = new SharedAnimations();
					m_animations.LimitCount = AnimationsCacheCount;
				}
				Animation anim = m_animations.Load(animName);
				if (anim == null)
				{
					return;
				}
				Animation.Curve<Vector2> posC = anim.GetCurve<Vector2>("pos");
				Animation.Curve<float> rotC = anim.GetCurve<float>("rot");
				Animation.Curve<float> scaleC = anim.GetCurve<float>("scale");
				Animation.Curve<float> alphaC = anim.GetCurve<float>("alpha");
				int animTime = 0;
				Vector2 currPos = m_root.Pos;
				float currScale = m_root.Scale;
				m_animation = delegate (int dt)
				{
					// A non-looped animation stops once time passes its length; the tick that
					// stops it still applies the curves one last time.
					if (!anim.Looped && animTime > anim.Length)
					{
						m_animation = null;
					}
					animTime += dt;
					if (posC != null)
					{
						m_root.Pos = currPos + posC.Get(animTime);
					}
					if (rotC != null)
					{
						m_root.Rot = rotC.Get(animTime);
					}
					if (scaleC != null)
					{
						m_root.Scale = currScale * scaleC.Get(animTime);
					}
					if (alphaC != null)
					{
						ForEach(delegate (Group c)
						{
							foreach (GameObject value in c.m_root.layers.Values)
							{
								foreach (Transform item in value.transform)
								{
									Renderer component = item.gameObject.GetComponent<Renderer>();
									if (component != null && component.material != null)
									{
										Color color = component.material.color;
										color.a = alphaC.Get(animTime);
										component.material.color = color;
									}
								}
							}
						});
					}
				};
				if (m_animation != null)
				{
					// Applies time zero at once, so the first pose shows before the next Update.
					m_animation(0);
				}
			}

			/// <summary>
			/// An empty part, or one that matches this group's name, plays here. Otherwise the call
			/// searches the child tree, so every matching descendant plays it.
			/// </summary>
			public void SetAnim(string anim, string part)
			{
				if (string.IsNullOrEmpty(part) || string.Compare(Name, part) == 0)
				{
					SetAnim(anim);
				}
				else if (children != null)
				{
					foreach (Group child in children)
					{
						child.SetAnim(anim, part);
					}
				}
			}

			/// <summary>
			/// Keeps each renderer's render queue while swapping the material, and does this for
			/// every sprite in the subtree.
			/// </summary>
			public void SetMaterial(Material material)
			{
				if (material == null)
				{
					return;
				}
				foreach (GameObject value in m_root.layers.Values)
				{
					foreach (Transform item in value.transform)
					{
						SpriteRenderer component = item.gameObject.GetComponent<SpriteRenderer>();
						if (component != null)
						{
							int renderQueue = component.material.renderQueue;
							component.material = material;
							component.material.renderQueue = renderQueue;
						}
					}
				}
				if (children == null)
				{
					return;
				}
				foreach (Group child in children)
				{
					child.SetMaterial(material);
				}
			}

			public void SetPos(Vector2 pos, float scale = 1f)
			{
				m_root.Pos = pos;
				m_root.Scale = scale;
			}

			/// <summary>
			/// Before the first load, the node's described position is returned, so GetPosScale
			/// still works on unloaded groups.
			/// </summary>
			public Vector2 GetPos()
			{
				if (!m_loaded)
				{
					return m_desc.GetPos();
				}
				return m_root.Pos;
			}

			public float GetScale()
			{
				if (!m_loaded)
				{
					return m_desc.scale;
				}
				return m_root.Scale;
			}

			/// <summary>
			/// Hit test against sprites in one layer of this subtree. A point inside a sprite's
			/// bounds counts only where the texture is not fully transparent.
			/// </summary>
			public bool HitTest(string layer, Vector3 worldPos)
			{
				GameObject gameObject = m_root.Get(layer);
				if (gameObject != null)
				{
					foreach (Transform item in gameObject.transform)
					{
						SpriteRenderer component = item.gameObject.GetComponent<SpriteRenderer>();
						if (component != null && !(component.sprite == null))
						{
							Vector3 vector = item.gameObject.transform.InverseTransformPoint(worldPos);
							if (!component.sprite.bounds.Contains(vector))
							{
								continue;
							}
							if (component.sprite.texture == null)
							{
								continue;
							}
							Texture2D texture = component.sprite.texture;
							RenderTexture temporary = RenderTexture.GetTemporary(1, 1, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
							// Bounds are in units and the sprite has one pixel per unit, so the
							// local point minus the bounds minimum, divided by the texture size,
							// is a UV. Example: local x 30 in a 100-pixel sprite whose minimum is
							// -50 gives 0.8.
							Vector2 offset = new Vector2((vector.x - component.sprite.bounds.min.x) / texture.width, (vector.y - component.sprite.bounds.min.y) / texture.height);
							// Blits the single texel at that UV into a 1x1 render texture so it
							// can be read back with ReadPixels.
							Graphics.Blit(texture, temporary, new Vector2(1f / texture.width, 1f / texture.height), offset);
							// The active render texture is swapped for the read and restored
							// afterward.
							RenderTexture active = RenderTexture.active;
							RenderTexture.active = temporary;
							Texture2D texture2D = new Texture2D(1, 1);
							texture2D.ReadPixels(new Rect(0f, 0f, 1f, 1f), 0, 0);
							texture2D.Apply();
							Color pixel = texture2D.GetPixel(0, 0);
							UnityEngine.Object.Destroy(texture2D);
							RenderTexture.active = active;
							RenderTexture.ReleaseTemporary(temporary);
							if (pixel.a > 0f)
							{
								return true;
							}
						}
					}
				}
				if (children != null)
				{
					foreach (Group child in children)
					{
						if (child.HitTest(layer, worldPos))
						{
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Recursively destroys child groups and this node's layer objects and drops the
			/// animation; the next Load rebuilds from the description.
			/// </summary>
			public void Clear()
			{
				if (children != null)
				{
					foreach (Group child in children)
					{
						child.Clear();
					}
					children = null;
				}
				m_root.Clear();
				m_animation = null;
				m_loaded = false;
			}

			/// <summary>
			/// Parents tick before children, so within a frame a child's animation runs after its
			/// parent's.
			/// </summary>
			public void Update(int dt)
			{
				if (m_animation != null)
				{
					m_animation(dt);
				}
				if (children != null)
				{
					foreach (Group child in children)
					{
						child.Update(dt);
					}
				}
			}

			/// <summary>
			/// With no part, only this group's node is toggled, which also hides its descendants
			/// through the hierarchy. With a part, every group in the subtree whose name matches is
			/// toggled.
			/// </summary>
			public void Show(bool show, string part)
			{
				if (part == null || string.Compare(Name, part) == 0)
				{
					m_root.Visible = show;
				}
				if (part != null && children != null)
				{
					foreach (Group child in children)
					{
						child.Show(show, part);
					}
				}
			}

			/// <summary>
			/// Writes the color to every renderer material in the subtree, replacing any alpha an
			/// animation had set.
			/// </summary>
			public void SetColor(Color color)
			{
				foreach (GameObject value in m_root.layers.Values)
				{
					foreach (Transform item in value.transform)
					{
						Renderer component = item.gameObject.GetComponent<Renderer>();
						if (component != null)
						{
							component.material.color = color;
						}
					}
				}
				if (children == null)
				{
					return;
				}
				foreach (Group child in children)
				{
					child.SetColor(color);
				}
			}

			/// <summary>
			/// Numbers the renderers of one layer depth first, parent before children, and
			/// increments the shared counter.
			/// </summary>
			public void UpdateDrawOrder(ref int baseIdx, string layer)
			{
				GameObject gameObject = m_root.Get(layer);
				if (gameObject == null)
				{
					return;
				}
				foreach (Transform item in gameObject.transform)
				{
					Renderer component = item.gameObject.GetComponent<Renderer>();
					if (component != null)
					{
						component.material.renderQueue = baseIdx++;
					}
				}
				if (children == null)
				{
					return;
				}
				foreach (Group child in children)
				{
					child.UpdateDrawOrder(ref baseIdx, layer);
				}
			}

			/// <summary>
			/// Pre-order walk: this group first, then each child subtree.
			/// </summary>
			protected void ForEach(Action<Group> action)
			{
				action(this);
				if (children != null)
				{
					foreach (Group child in children)
					{
						child.ForEach(action);
					}
				}
			}
		}

		/// <summary>
		/// Top-level scene object whose root hangs under the camera node and holds one child group
		/// for the described node. It stores variables, effect, color and a pending animation so
		/// they survive the deferred reload in ApplyLoad.
		/// </summary>
		private class Object : Group
		{
			/// <summary>
			/// Variables read by Group.Load through GetVar; created on the first SetVar.
			/// </summary>
			private Dictionary<string, string> m_vars;

			private bool m_needLoad;

			private Material m_material;

			private string m_animation;

			private string m_animationPart;

			private Color m_color = Color.white;

			/// <summary>
			/// Hides the group name, so an object is found by the name given in Init rather than
			/// its description's name.
			/// </summary>
			public string Name
			{
				get
				{
					return m_root.Name;
				}
			}

			/// <summary>
			/// Id of the description node, which AddObject compares to tell whether an existing
			/// object already has the requested type.
			/// </summary>
			public string Type
			{
				get;
				private set;
			}

			/// <summary>
			/// Loads once with an empty description, so the root node takes that description's
			/// transform and visibility before Init adds the real content.
			/// </summary>
			public Object()
				: base(new CanvasData.Node(), m_camera)
			{
				Load(this, true, null);
			}

			/// <summary>
			/// Adds the content without building it; renderers are created on the next ApplyLoad.
			/// </summary>
			public void Init(string name, CanvasData.Node desc)
			{
				m_root.Name = name;
				Type = desc.id;
				children = new List<Group>();
				children.Add(new Group(desc, m_root));
				m_needLoad = true;
				m_applyLoad = true;
			}

			/// <summary>
			/// Ignores an empty name and an unchanged value; any real change marks this object and
			/// the manager for reload.
			/// </summary>
			public void SetVar(string name, string value)
			{
				if (!string.IsNullOrEmpty(name))
				{
					if (m_vars == null)
					{
						m_vars = new Dictionary<string, string>();
					}
					if (!(m_vars.TryGetValue(name, out var current) && current == value))
					{
						m_vars[name] = value;
						m_needLoad = true;
						m_applyLoad = true;
					}
				}
			}

			public string GetVar(string name)
			{
				if (!string.IsNullOrEmpty(name) && m_vars != null && m_vars.TryGetValue(name, out var value))
				{
					return value;
				}
				return null;
			}

			/// <summary>
			/// Returns the object's position and scale, or those of the descendant whose id is
			/// childId, composed down the tree. Example: an object at (100, 50) with scale 2 and a
			/// child at (10, 0) with scale 0.5 give (120, 50) with scale 1. Pending loads run first
			/// so variant children exist. If no id matches, the object's own values come back with
			/// influence 1.
			/// </summary>
			public PosScale GetPosScale(string childId)
			{
				PosScale out_ps = new PosScale();
				out_ps.Pos = GetPos();
				out_ps.Scale = GetScale();
				if (string.IsNullOrEmpty(childId))
				{
					return out_ps;
				}
				if (m_needLoad)
				{
					ApplyLoad();
				}
				Action<Group, PosScale, string> walk = null;
				walk = delegate (Group g, PosScale ps, string layer)
				{
					// The nearest explicit layer on the path decides which camera influence
					// applies.
					if (!string.IsNullOrEmpty(g.Layer))
					{
						layer = g.Layer;
					}
					if (g.ID == childId)
					{
						out_ps = ps;
						out_ps.Influence = m_camera.GetInfluence(layer);
					}
					else if (g.children != null)
					{
						foreach (Group child in g.children)
						{
							PosScale posScale = new PosScale();
							posScale.Pos = child.GetPos() * ps.Scale + ps.Pos;
							posScale.Scale = child.GetScale() * ps.Scale;
							walk(child, posScale, layer);
						}
					}
				};
				walk(this, out_ps, Layer);
				return out_ps;
			}

			/// <summary>
			/// Stores the material so ApplyLoad can reapply it to renderers built after this call.
			/// </summary>
			public void SetEffect(string effectName)
			{
				switch (effectName)
				{
				case "greyscale":
					m_material = SingletonMonoBehaviour<CanvasManager>.Instance.GrayScaleMaterial;
					break;
				case "sepia":
					m_material = SingletonMonoBehaviour<CanvasManager>.Instance.SepiaMaterial;
					break;
				default:
					m_material = SingletonMonoBehaviour<CanvasManager>.Instance.SpriteDefaultMaterial;
					break;
				}
				SetMaterial(m_material);
			}

			/// <summary>
			/// Stored so a reload can reapply it; white counts as no color.
			/// </summary>
			public new void SetColor(Color color)
			{
				m_color = color;
				base.SetColor(color);
			}

			/// <summary>
			/// While a reload is pending, the animation is only stored, and it starts after
			/// ApplyLoad on the rebuilt groups.
			/// </summary>
			public new void SetAnim(string anim, string part)
			{
				m_animation = anim;
				m_animationPart = part;
				if (!m_needLoad)
				{
					base.SetAnim(anim, part);
				}
			}

			/// <summary>
			/// Rebuilds children from the current variables, then reapplies the stored material,
			/// color and pending animation to the result. The animation is cleared after it starts,
			/// so a later reload does not restart it.
			/// </summary>
			public void ApplyLoad()
			{
				if (!m_needLoad)
				{
					return;
				}
				if (children != null)
				{
					foreach (Group child in children)
					{
						child.Load(this, true, null);
					}
				}
				if (m_material != null)
				{
					SetMaterial(m_material);
				}
				if (m_color != Color.white)
				{
					base.SetColor(m_color);
				}
				if (m_animation != null)
				{
					base.SetAnim(m_animation, m_animationPart);
					m_animation = null;
				}
				m_needLoad = false;
			}
		}

		/// <summary>
		/// Canvas layer bound to one camera, whose root maps canvas pixels onto that camera's
		/// orthographic view.
		/// </summary>
		internal class Layer
		{
			public string Name
			{
				get;
				private set;
			}

			public Transform root
			{
				get;
				private set;
			}

			public Camera camera
			{
				get;
				private set;
			}

			public Layer(string name, string cameraName)
			{
				Name = name;
				GameObject gameObject = new GameObject("layer<" + name + ">");
				// Unrecognized camera names, including editor, use the foreground camera.
				switch (cameraName)
				{
				case "background":
					camera = CameraManager.Instance.GetCamera(CameraManager.CAMERA_TYPE.BACKGROUND);
					break;
				case "character":
					camera = CameraManager.Instance.GetCamera(CameraManager.CAMERA_TYPE.CHARACTER);
					break;
				default:
					camera = CameraManager.Instance.GetCamera(CameraManager.CAMERA_TYPE.FOREGROUND);
					break;
				}
				SingletonMonoBehaviour<CanvasManager>.Instance.transform.AddChild(gameObject);
				// Takes the camera object's render layer, or layer 1 when there is no camera.
				gameObject.layer = ((camera == null) ? 1 : camera.gameObject.layer);
				root = gameObject.transform;
				UpdateTransform();
			}

			/// <summary>
			/// Scale is the view height in world units divided by the canvas height, and the root
			/// shifts by half the canvas size, which puts the canvas centre at the parent's origin.
			/// Example: orthographic size 5 and height 1080 give a scale of 10/1080, and a
			/// 1920-wide canvas then has (960, 540) at the origin.
			/// </summary>
			public void UpdateTransform()
			{
				if (!(camera == null) && m_height != 0)
				{
					float orthographicSize = camera.orthographicSize * 2f;
					float scale = orthographicSize / m_height;
					root.localScale = new Vector2(scale, scale);
					root.localPosition = new Vector2(m_width, m_height) * (-0.5f * scale);
				}
			}

			public void Destroy()
			{
				if (root != null)
				{
					UnityEngine.Object.Destroy(root.gameObject);
					root = null;
				}
			}
		}

		public static int Width
		{
			get
			{
				return m_width;
			}
		}

		public static int Height
		{
			get
			{
				return m_height;
			}
		}

		/// <summary>
		/// Stored negated on the camera node. Setting CameraPos to (10, 20) moves the layers by
		/// (-10, -20) times their influence, so the view pans right and up.
		/// </summary>
		public static Vector2 CameraPos
		{
			get
			{
				return -m_camera.Pos;
			}
			set
			{
				m_camera.Pos = -value;
			}
		}

		public static float CameraScale
		{
			get
			{
				return m_camera.Scale;
			}
			set
			{
				m_camera.Scale = value;
			}
		}

		/// <summary>
		/// Destroys objects, layers and every child of the manager, resets the camera node and
		/// empties the texture cache. The canvas description stays referenced until the next Load.
		/// </summary>
		public static void Clear()
		{
			ClearObjects();
			m_width = (m_height = 0);
			foreach (Layer layer in m_layers)
			{
				layer.Destroy();
			}
			m_layers.Clear();
			m_camera.Clear();
			CameraPos = default(Vector2);
			CameraScale = 1f;
			SingletonMonoBehaviour<CanvasManager>.Instance.transform.DestroyChildren();
			if (m_textures != null)
			{
				m_textures.Clear();
			}
		}

		/// <summary>
		/// Clears before parsing, so a failed read leaves an empty scene.
		/// </summary>
		public static bool Load(string fileName)
		{
			Clear();
			CanvasData canvasData = new CanvasData();
			if (!canvasData.Load(fileName))
			{
				return false;
			}
			return Load(canvasData);
		}

		/// <summary>
		/// Returns false and leaves the scene empty when the canvas has no positive size.
		/// </summary>
		public static bool Load(CanvasData data)
		{
			Clear();
			if (data.Width <= 0 || data.Height <= 0)
			{
				return false;
			}
			m_canvas = data;
			m_width = m_canvas.Width;
			m_height = m_canvas.Height;
			m_camera.Name = "camera";
			// Layers are created in the order of the camera type names, and in file order within
			// each camera. That order decides stacking in UpdateDrawOrder and the default layer in
			// Group.Load. A layer is skipped if its name is empty or repeats an earlier one, or if
			// its camera matches no type name.
			string[] names = Enum.GetNames(typeof(CameraManager.CAMERA_TYPE));
			foreach (string text in names)
			{
				string value = text.ToLower();
				foreach (CanvasData.Layer layer in m_canvas.Layers)
				{
					if (string.Compare(value, layer.camera) == 0 && !string.IsNullOrEmpty(layer.name) && GetLayer(layer.name) == null)
					{
						m_layers.Add(new Layer(layer.name, layer.camera));
						m_camera.SetInfluence(layer.name, layer.influence);
					}
				}
			}
			// The editor layer comes last, so it becomes the default for nodes with no type or
			// layer, and it gets no influence entry.
			if (EditorInteractManager.IsInEditorMode())
			{
				m_layers.Add(new Layer("Editor", "editor"));
			}
			if (m_textures == null)
			{
				m_textures = new SharedTextures();
			}
			// A parseable memory attribute overrides the count attribute and turns the count limit
			// off with -1. Example: "64mb" becomes 67108864 bytes, and sizes are clamped to
			// int.MaxValue. Without either attribute, both limits are 0.
			if (m_canvas.HasAttribute("tex_cache_count") || m_canvas.HasAttribute("tex_cache_memory"))
			{
				m_textures.LimitCount = m_canvas.AttributeInt("tex_cache_count");
				string memory = m_canvas.Attribute("tex_cache_memory");
				if (!string.IsNullOrEmpty(memory))
				{
					memory = memory.ToLower();
					if (memory.Length > 1 && memory[memory.Length - 1] == 'b')
					{
						char unit = memory[memory.Length - 2];
						if (long.TryParse(memory.Substring(0, memory.Length - 2), out var result))
						{
							if (unit == 'm')
							{
								result *= 1048576;
							}
							else if (unit == 'k')
							{
								result *= 1024;
							}
							else if (unit == 'g')
							{
								result *= 1073741824;
							}
							m_textures.MemLimitCount = (int)Math.Min(result, int.MaxValue);
							m_textures.LimitCount = -1;
						}
					}
				}
			}
			else
			{
				m_textures.LimitCount = 0;
				m_textures.MemLimitCount = 0;
			}
			return true;
		}

		/// <summary>
		/// Each object is cleared before the list is emptied, so its layer objects are destroyed
		/// too.
		/// </summary>
		public static void ClearObjects()
		{
			foreach (Object obj in m_objects)
			{
				obj.Clear();
			}
			m_objects.Clear();
		}

		/// <summary>
		/// Adding a name again with the same type keeps the existing object. A different type
		/// replaces it, and the replacement goes to the end of the draw order. Returns false for an
		/// empty name, for no canvas, or for an unknown type.
		/// </summary>
		public static bool AddObject(string name, string type)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			Object obj = GetObject(name);
			if (obj != null)
			{
				if (obj.Type == type)
				{
					return true;
				}
				obj.Clear();
				m_objects.Remove(obj);
			}
			if (m_canvas == null)
			{
				return false;
			}
			return AddObject(name, m_canvas.GetNode(type));
		}

		/// <summary>
		/// New objects are appended, so they draw on top of earlier ones and are hit-tested before
		/// them.
		/// </summary>
		public static bool AddObject(string name, CanvasData.Node desc)
		{
			if (desc == null)
			{
				return false;
			}
			m_objects.Add(new Object());
			m_objects[m_objects.Count - 1].Init(name, desc);
			return true;
		}

		/// <summary>
		/// Moves front directly above back in the draw order. With only back named, it goes to the
		/// bottom; with only front named, it goes to the top. If both are named and front is below
		/// back, front moves just above back, e.g. [A, B, C] with back C and front A becomes [B, C,
		/// A]. If front is already above back, nothing changes.
		/// </summary>
		public static void Reorder(string back, string front)
		{
			int backIdx = GetIdx(back);
			int frontIdx = GetIdx(front);
			if (backIdx < 0)
			{
				if (frontIdx >= 0 && frontIdx != m_objects.Count - 1)
				{
					Object obj = m_objects[frontIdx];
					m_objects.RemoveAt(frontIdx);
					m_objects.Add(obj);
					m_updateOrder = true;
					UpdateDrawOrder();
				}
			}
			else if (frontIdx < 0)
			{
				if (backIdx > 0)
				{
					Object obj = m_objects[backIdx];
					m_objects.RemoveAt(backIdx);
					m_objects.Insert(0, obj);
					m_updateOrder = true;
					UpdateDrawOrder();
				}
			}
			else if (frontIdx < backIdx)
			{
				Object obj = m_objects[frontIdx];
				m_objects.RemoveAt(frontIdx);
				m_objects.Insert(backIdx, obj);
				m_updateOrder = true;
				UpdateDrawOrder();
			}
		}

		/// <summary>
		/// Accepts "object.childId", though a name starting with a dot is not split. An unknown
		/// object name falls back to the canvas node with that id, and then to position zero with
		/// scale 1.
		/// </summary>
		public static PosScale GetObjectPosScale(string objectName)
		{
			string childId = null;
			int dot = objectName.IndexOf('.');
			if (dot > 0)
			{
				childId = objectName.Substring(dot + 1);
				objectName = objectName.Substring(0, dot);
			}
			Object obj = GetObject(objectName);
			if (obj != null)
			{
				return obj.GetPosScale(childId);
			}
			if (m_canvas != null)
			{
				CanvasData.Node node = m_canvas.GetNode(objectName);
				if (node != null)
				{
					return new PosScale
					{
						Pos = node.GetPos(),
						Scale = node.scale,
						Influence = m_camera.GetInfluence(node.layer)
					};
				}
			}
			return new PosScale();
		}

		public static bool SetObjectVar(string objectName, string name, string value)
		{
			Object obj = GetObject(objectName);
			if (obj == null)
			{
				return false;
			}
			obj.SetVar(name, value);
			return true;
		}

		public static bool ShowObject(string name, bool show, string part = null)
		{
			Object obj = GetObject(name);
			if (obj == null)
			{
				return false;
			}
			obj.Show(show, part);
			return true;
		}

		public static bool SetAnim(string name, string anim, string part = null)
		{
			Object obj = GetObject(name);
			if (obj == null)
			{
				return false;
			}
			obj.SetAnim(anim, part);
			return true;
		}

		/// <summary>
		/// Also resets the scale to 1.
		/// </summary>
		public static bool SetPos(string name, Vector2 pos)
		{
			Object obj = GetObject(name);
			if (obj == null)
			{
				return false;
			}
			obj.SetPos(pos);
			return true;
		}

		public static bool SetPos(string name, Vector2 pos, float scale = 1f)
		{
			Object obj = GetObject(name);
			if (obj == null)
			{
				return false;
			}
			obj.SetPos(pos, scale);
			return true;
		}

		public static bool SetColor(string name, Color color)
		{
			Object obj = GetObject(name);
			if (obj == null)
			{
				return false;
			}
			obj.SetColor(color);
			return true;
		}

		/// <summary>
		/// Copies position and scale from the canvas node with that id.
		/// </summary>
		public static bool SetPos(string name, string pos)
		{
			Object obj = GetObject(name);
			if (obj == null)
			{
				return false;
			}
			CanvasData.Node node = m_canvas.GetNode(pos);
			if (node != null)
			{
				obj.SetPos(node.GetPos(), node.scale);
				return true;
			}
			return false;
		}

		public static bool SetEffect(string name, string effect)
		{
			Object obj = GetObject(name);
			if (obj == null)
			{
				return false;
			}
			obj.SetEffect(effect);
			return true;
		}

		public static bool RemoveObject(string name)
		{
			Object obj = GetObject(name);
			if (obj == null)
			{
				return false;
			}
			obj.Clear();
			m_objects.Remove(obj);
			return true;
		}

		/// <summary>
		/// Creates the shared animation cache on first use, the same way Group.SetAnim does.
		/// </summary>
		public static Animation GetAnimation(string name)
		{
			if (m_animations == null)
			{
				m_animations = new SharedAnimations();
				m_animations.LimitCount = AnimationsCacheCount;
			}
			return m_animations.Load(name);
		}

		/// <summary>
		/// Runs pending object rebuilds once per raised flag, then renumbers draw order if the
		/// rebuild created renderers.
		/// </summary>
		public static void ApplyLoad()
		{
			if (!m_applyLoad)
			{
				return;
			}
			m_applyLoad = false;
			foreach (Object obj in m_objects)
			{
				obj.ApplyLoad();
			}
			UpdateDrawOrder();
		}

		internal static void UpdateDrawOrder()
		{
			if (!m_updateOrder)
			{
				return;
			}
			m_updateOrder = false;
			// Render queues start at 1 and run layer by layer, then object by object within each
			// layer. Example: object A with two sprites and B with one in the first layer get 1, 2
			// and 3, and the next layer continues at 4.
			int baseIdx = 1;
			foreach (Layer layer in m_layers)
			{
				foreach (Object obj in m_objects)
				{
					obj.UpdateDrawOrder(ref baseIdx, layer.Name);
				}
			}
		}

		/// <summary>
		/// Each frame: refit the layers if the screen size changed, build pending objects, then
		/// tick the animations.
		/// </summary>
		private void Update()
		{
			int width = ScreenUtil.width;
			int height = ScreenUtil.height;
			if (m_prevScreenW != width || m_prevScreenH != height)
			{
				foreach (Layer layer in m_layers)
				{
					layer.UpdateTransform();
				}
				m_prevScreenW = width;
				m_prevScreenH = height;
			}
			ApplyLoad();
			// Milliseconds are truncated, so a frame shorter than 1 ms ticks with 0.
			int dt = (int)(Time.deltaTime * 1000f);
			foreach (Object obj in m_objects)
			{
				obj.Update(dt);
			}
		}

		/// <summary>
		/// Refits the layer roots with the same mapping as Layer.UpdateTransform; does nothing
		/// before a canvas is loaded.
		/// </summary>
		private static void OnResize()
		{
			if (m_height == 0)
			{
				return;
			}
			foreach (Layer layer in m_layers)
			{
				if (!(layer.camera == null))
				{
					float orthographicSize = layer.camera.orthographicSize * 2f;
					float scale = orthographicSize / m_height;
					layer.root.localScale = new Vector2(scale, scale);
					layer.root.localPosition = new Vector2(m_width, m_height) * (-0.5f * scale);
				}
			}
		}

		/// <summary>
		/// Linear search by object name; with duplicate names the first one wins.
		/// </summary>
		private static Object GetObject(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			foreach (Object obj in m_objects)
			{
				if (obj.Name == name)
				{
					return obj;
				}
			}
			return null;
		}

		private static int GetIdx(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return -1;
			}
			for (int i = 0; i < m_objects.Count; i++)
			{
				if (m_objects[i].Name == name)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Inverts the layer mapping using the first layer that has a camera. Example: with canvas
		/// 1920x1080 and orthographic size 5, world point (0, 0) gives canvas (960, 540). With no
		/// camera at all, the screen position comes back unchanged.
		/// </summary>
		public static Vector2 ScreenToCanvas(Vector2 pos)
		{
			foreach (Layer layer in m_layers)
			{
				if (!(layer.camera == null))
				{
					Vector2 vector = layer.camera.ScreenToWorldPoint(pos);
					float size = layer.camera.orthographicSize * 2f;
					float scale = size / Height;
					return (vector - new Vector2(Width, Height) * (-0.5f * scale)) / scale;
				}
			}
			return pos;
		}

		/// <summary>
		/// Returns the top object under the mouse, checking layers and then objects from last to
		/// first, so the topmost drawn sprite wins. Returns null when the mouse is off screen or
		/// nothing is hit.
		/// </summary>
		public static string HitTest()
		{
			if (new Rect(0f, 0f, Screen.width, Screen.height).Contains(Input.mousePosition))
			{
				for (int i = m_layers.Count - 1; i >= 0; i--)
				{
					if (!(m_layers[i].camera == null))
					{
						Vector3 worldPos = m_layers[i].camera.ScreenToWorldPoint(Input.mousePosition);
						for (int j = m_objects.Count - 1; j >= 0; j--)
						{
							if (m_objects[j].HitTest(m_layers[i].Name, worldPos))
							{
								return m_objects[j].Name;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Linear search that returns null for a null or unknown name.
		/// </summary>
		private static Layer GetLayer(string name)
		{
			if (name != null)
			{
				foreach (Layer layer in m_layers)
				{
					if (layer.Name == name)
					{
						return layer;
					}
				}
			}
			return null;
		}
	}
}
