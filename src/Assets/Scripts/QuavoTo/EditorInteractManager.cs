/*
 * Lets an external editor drive the game through JSON command messages and answers its requests.
 * InstantMessage turns a JSON object into a MessageObject, and OnMessage dispatches on its cmd:
 * reading and applying scene state, parsing scripts, listing assets and canvas nodes, starting,
 * stopping and pausing play, and recording key state. Replies are JSON strings built by
 * RequestResult around the caller's requestID, and commands that only act return null. The static
 * URL prefix and key flags are shared with the static helpers and the properties. LoadAssetFromURL
 * and the two nested resource providers load assets over HTTP, from disk or from a zip, and unwrap
 * AssetPack data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;
using Ionic.Zip;

using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace QuavoTo
{
	public class EditorInteractManager : SingletonMonoBehaviour<EditorInteractManager>
	{
		/// <summary>
		/// Manifest text set by LoadManifestBase64 or read from a pack in Start; Start falls back
		/// to it when no script text is supplied.
		/// </summary>
		private string m_manifest;
		/// <summary>
		/// Prepended to every url in LoadAssetFromURL; null until a SetURLPrefix message arrives.
		/// </summary>
		private static string m_urlPrefix;
		private RectInt m_windowRect;
		/// <summary>
		/// Key flags reported by OnKey messages; ShiftButton and CtrlButton OR them with the real
		/// keyboard state.
		/// </summary>
		private static bool m_keyShift;
		private static bool m_keyCtrl;
		/// <summary>
		/// Canvas read by GetAssetsList when no canvasURL is given, by GetCanvasTypes, and by Start
		/// when no canvasURL is given.
		/// </summary>
		private CanvasData m_canvas;

		public static bool IsInEditorMode()
		{
			return false;
		}

		public static bool IsInPreviewMode()
		{
			return false;
		}

		public static void OnCanvasSelected(string id)
		{
		}

		public static void OnPreviewUpdatePosScale(string id, Vector2 pos, float scale)
		{
		}

		public static void OnCanvasUpdatePosSize(string id, Vector2 pos, Vector2 size)
		{
		}

		public static void ShowLoading(bool is_loading)
		{
		}

		public static void OnDramaFinish()
		{
		}

		private void Awake()
		{
		}

		void OnApplicationFocus(bool hasFocus)
		{
		}

		/// <summary>
		/// In editor mode one EditorResProvider serves as both resource and meta provider, so loads
		/// go through LoadAssetFromURL and their AssetPack headers become queryable through
		/// GetMeta.
		/// </summary>
		void Start()
		{
			if (IsInEditorMode())
			{
				EditorResProvider res_provider = new EditorResProvider();
				ResourcesProvider.provider = res_provider;
				ResourceMeta.SetProvider(res_provider);
				Cursor.lockState = CursorLockMode.None;
			}
		}

		/// <summary>
		/// Returns a JSON reply for request-style commands and null for the rest. resource_name
		/// starts as the url, but a given asset name replaces it: with the asset name if the
		/// manifest knows it, otherwise with an empty string. For example, url "a.txt" with an
		/// unknown asset "bg" gives an empty resource_name, so ParseScript falls through to its url
		/// branch.
		/// </summary>
		private string OnMessage(MessageObject msg)
		{
			string url = msg.GetArg<string>("url", string.Empty);
			var asset_name = msg.GetArg<string>("asset", string.Empty);
			string requestID = msg.GetArg<string>("requestID", string.Empty);

			string resource_name = url;
			if (!string.IsNullOrEmpty(asset_name))
			{
				resource_name = GameManager.Instance.Engine.Manifest.GetAsset(asset_name) == null ? string.Empty : asset_name;
			}
			switch (msg.cmd)
			{
				case "GetSceneState":
					return RequestResult(requestID, SceneStateManager.GetState().ToJson());
				case "GetAppliedSceneState":
					return RequestResult(requestID, SceneStateManager.GetAppliedState().ToJson());
				case "ApplySceneState":
				{
					string stateStr = msg.GetArg<string>("state", string.Empty);
					var state = new SceneStateManager.State();
					// With force set, a freshly constructed State is applied before the parsed
					// one.
					if (msg.GetArg<bool>("force", false))
					{
						SceneStateManager.ApplyState(GameManager.Instance.Engine, state);
					}
					state.FromJson(stateStr);
					SceneStateManager.ApplyState(GameManager.Instance.Engine, state);
				}
				break;
				case "LoadManifestBase64":
					// The decoded manifest is used by the next Start that has no script text,
					// unless a pack loaded in that Start replaces it.
					m_manifest = FromBase64(msg.GetArg<string>("manifest", string.Empty));
					break;

				case "ParseScript":
					{
						// Script sources are tried in order: textBase64, then resource_name, then
						// url. The url branch is reached only when an asset name was given but not
						// found. If all three are empty, the empty text is passed to the parser.
						string scriptText = msg.GetArg<string>("textBase64", string.Empty);
						if (!string.IsNullOrEmpty(scriptText))
						{
							scriptText = FromBase64(scriptText);
						}
						else if (!string.IsNullOrEmpty(resource_name))
						{
							scriptText = ResourcesProvider.LoadText(resource_name);
							if (string.IsNullOrEmpty(scriptText))
							{
								return RequestResult(requestID, error: "unable to read file");
							}
						}
						else if (!string.IsNullOrEmpty(url))
						{
							scriptText = ResourcesProvider.LoadText(url);
							if (string.IsNullOrEmpty(scriptText))
							{
								return RequestResult(requestID, error: "unable to read file");
							}
						}

						var script = QuavoTo.V1.CommandParser.Parse(scriptText);
						if (script == null)
						{
							return RequestResult(requestID, error: "unable to parse script");
						}

						// The reply is a JSON array in which each command is wrapped in an object
						// keyed by its runtime type name, e.g. [{"CharacterCommand":{...}}].
						// TrimEnd drops the trailing comma, so an empty script gives "[]".
						string str = "[";
						foreach (var cmd in script)
						{
							str += "{\"" + cmd.GetType().Name + "\":" + JsonHelper.ToJson(cmd) + "},";
						}
						return RequestResult(requestID, str.TrimEnd(',') + "]");
					}

				case "GetAssetsList":
					{
						// The script comes from scriptURL if given, otherwise from scriptBase64.
						var scriptURL = msg.GetArg<string>("scriptURL", string.Empty);
						var scriptText = string.IsNullOrEmpty(scriptURL)
							? FromBase64(msg.GetArg<string>("scriptBase64", string.Empty))
							: ResourcesProvider.LoadText(scriptURL);

						if (string.IsNullOrEmpty(scriptText))
						{
							return RequestResult(requestID, string.Empty, "Invalid args");
						}

						var script = QuavoTo.V1.CommandParser.Parse(scriptText);
						if (script == null)
						{
							return RequestResult(requestID, error: "unable to parse script");
						}

						var canvas = m_canvas;
						var canvasURL = msg.GetArg<string>("canvasURL", string.Empty);
						// A canvasURL replaces m_canvas for this request only; if it fails to
						// load, the request fails with "Canvas not found".
						if (!string.IsNullOrEmpty(canvasURL))
						{
							canvas = new CanvasData();
							if (!canvas.Load(canvasURL))
							{
								canvas = null;
							}
						}
						if (canvas == null)
						{
							return RequestResult(requestID, string.Empty, "Canvas not found");
						}

						// The sounds list is the reply and collects every non-image asset. The
						// images list is only used to look up canvas nodes. addToList skips empty
						// names and duplicates.
						var sounds = new List<string>();
						var images = new List<string>();
						Action<string, List<string>> addToList = (string name, List<string> list) =>
						{
							if (!string.IsNullOrEmpty(name) && !list.Contains(name)) list.Add(name);
						};

						foreach (var cmd in script)
						{
							// Exact type comparison, so subclasses of these commands are not
							// matched. Character names and the first argument of background or the
							// second of canvas_add count as images. The second argument of
							// background_anim and the first of bgm and se count as sounds.
							if (cmd.GetType() == typeof(QuavoTo.V1.CharacterCommand))
							{
								addToList(((QuavoTo.V1.CharacterCommand)cmd).Name, images);
							}
							else if (cmd.GetType() == typeof(QuavoTo.V1.FuncCommand))
							{
								var f = (QuavoTo.V1.FuncCommand)cmd;
								switch (f.Name)
								{
									case "background":
										if (f.Args.Count > 0) addToList(f.Args[0], images);
										break;
									case "background_anim":
										if (f.Args.Count > 1) addToList(f.Args[1], sounds);
										break;
									case "canvas_add":
										if (f.Args.Count > 1) addToList(f.Args[1], images);
										break;
									case "bgm":
										if (f.Args.Count > 0) addToList(f.Args[0], sounds);
										break;
									case "se":
										if (f.Args.Count > 0) addToList(f.Args[0], sounds);
										break;
								}
							}
						}

						// canvasの表示について見る
						foreach (var param in images)
						{
							// Images with no canvas node are skipped; the assets of a matching
							// node join the reply.
							var node = canvas.GetNode(param);
							if (node == null) continue;
							var assets = node.GetAssetsList();
							foreach (var asset in assets)
							{
								addToList(asset, sounds);
							}
						}

						//include
						foreach (var child in canvas.Includes)
						{
							addToList(child, sounds);
						}

						// The canvas and script URLs are listed too; an empty one, as with a
						// base64 script, is skipped by addToList.
						addToList(canvasURL, sounds);
						addToList(scriptURL, sounds);
						return RequestResult(requestID, JsonHelper.ToJson(sounds));
					}

				case "GetCanvasTypes":
					{
						var sw = Stopwatch.StartNew();
						// Requires a loaded m_canvas; a missing "type" arg passes null to
						// GetNodes.
						if (m_canvas == null)
						{
							return RequestResult(requestID, string.Empty, "Canvas not loaded");
						}
						sw.Stop();

						var sw2 = Stopwatch.StartNew();
						var nameOnly = msg.GetArg<bool>("namesOnly", false);
						List<JSonObjectInfo> objInfo = new List<JSonObjectInfo>();
						var _nodes = m_canvas.GetNodes(msg.GetArg<string>("type", null));
						foreach (var node in _nodes)
						{
							// Nodes are de-duplicated by id, keeping the first; each check scans
							// the list built so far.
							if (objInfo.Find(i => node.id == i.id) != null)
							{
								continue;
							}
							var info = new JSonObjectInfo();
							info.id = node.id;
							info.name = node.name;
							info.type = node.type;
							if (!nameOnly)
							{
								// With namesOnly set, variables stays null in the reply.
								info.variables = node.GetVars();
							}
							objInfo.Add(info);
						}
						string jsonStruct = JsonHelper.ToJson(objInfo);
						sw2.Stop();

						return RequestResult(requestID, jsonStruct);
					}

				case "Start":
				{
					// The running game is stopped first. A pack whose provider is not valid ends
					// the command with nothing started.
					StopAllEditors();
					string pack = msg.GetArg<string>("pack", string.Empty);
					if (!string.IsNullOrEmpty(pack))
					{
						var res_provider = new EditorZipResProvider(pack);
						if (!res_provider.IsValid())
						{
							break;
						}
						// The old zip provider is disposed only after the new one has been
						// validated.
						var old_provider = ResourcesProvider.provider as EditorZipResProvider;
						if (old_provider != null)
						{
							old_provider.Dispose();
						}
						ResourcesProvider.provider = res_provider;
						// The manifest is tried as manifest.xml, then manifest.gadp, then
						// manifest.
						m_manifest = ResourcesProvider.LoadText("manifest.xml");
						if (string.IsNullOrEmpty(m_manifest))
						{
							m_manifest = ResourcesProvider.LoadText("manifest.gadp");
						}
						if (string.IsNullOrEmpty(m_manifest))
						{
							m_manifest = ResourcesProvider.LoadText("manifest");
						}
					}

					var scriptURL = msg.GetArg<string>("scriptURL", string.Empty);
					var scriptText = string.IsNullOrEmpty(scriptURL)
						? FromBase64(msg.GetArg<string>("scriptBase64", string.Empty))
						: ResourcesProvider.LoadText(scriptURL);
					// Script text takes priority over the manifest. Without a canvasURL, m_canvas
					// is loaded instead and null is passed on. A manifest start defaults to
					// episode 1, chapter 1, command 0.
					if (!string.IsNullOrEmpty(scriptText))
					{
						var canvasURL = msg.GetArg<string>("canvasURL", string.Empty);
						if (string.IsNullOrEmpty(canvasURL))
						{
							CanvasManager.Load(m_canvas);
							canvasURL = null;
						}
						GameManager.Instance.StartWithScript(scriptText, canvasURL, msg.GetArg<int>("command", 0));
					} 
					else if (!string.IsNullOrEmpty(m_manifest))
					{
						GameManager.Instance.StartWithManifest(m_manifest, msg.GetArg<int>("episode", 1), msg.GetArg<int>("chapter", 1), msg.GetArg<int>("command", 0));
					}
				}
				break;

				case "Stop":
				{
					StopAllEditors();
				}
				break;
				
				case "Pause":
				{
					// "paused" defaults to true, so a Pause with no argument freezes time by
					// setting timeScale to 0.
					Time.timeScale = msg.GetArg<bool>("paused", true) ? 0f : 1f;
				}
				break;

				case "Auth":
					NetworkManager.Instance.OauthRequest(() =>
					{
					}, () =>
					{
					});
					break;

				case "SetURLPrefix":
					m_urlPrefix = msg.GetArg<string>("prefix", string.Empty);
					break;

				case "OnKey":
					foreach (var pair in msg.args)
					{
						switch (pair.Key)
						{
							// Values must be JSON booleans; anything else makes the cast throw.
							case "shift": m_keyShift = (bool)pair.Value; break;
							case "ctrl": m_keyCtrl = (bool)pair.Value; break;
							default:
								Debug.Log("unknown key: " + pair.Key);
								break;
						}
					}
					break;

				case "Log":
					var text = msg.GetArg<string>("message", string.Empty);
					if (!string.IsNullOrEmpty(text))
					{
					}
					var base64Message = msg.GetArg<string>("messageBase64", string.Empty);
					if (!string.IsNullOrEmpty(text))
					{
					}
					break;

				case "Ping":
					return RequestResult(requestID, "Pong");

				case "Test":
					{
					}
					break;
			}
			// Reached by commands that have no reply and by unknown commands.
			return null;
		}

		public static string GetURLPrefix()
		{
			return m_urlPrefix;
		}

		public static bool ShiftButton
		{
			get { return m_keyShift || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift); }
		}
		public static bool CtrlButton
		{
			get { return m_keyCtrl || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl); }
		}

		/// <summary>
		/// Keys other than "cmd_" become args. Strings, ints, booleans and doubles keep their type;
		/// other values, such as objects, arrays or numbers too large for int, are stored as JSON
		/// text. For example, {"cmd_":"Pause","paused":false} sets timeScale to 1 and returns null.
		/// A message without cmd_ returns null.
		/// </summary>
		public string InstantMessage(string message)
		{
			var json = JsonHelper.FromJson(message);
			if (json == null) return null;
			var msg = new MessageObject();
			msg.args = new Dictionary<string, object>();
			foreach (string k in json.Keys)
			{
				if (k == "cmd_")
				{
					msg.cmd = (string)json[k];
					continue;
				}
				JsonData v = json[k];
				if (v == null)
				{
					msg.args.Add(k, null);
				}
				else if (v.IsString)
				{
					msg.args.Add(k, (string)v);
				}
				else if (v.IsInt)
				{
					msg.args.Add(k, (int)v);
				}
				else if (v.IsBoolean)
				{
					msg.args.Add(k, (bool)v);
				}
				else if (v.IsDouble)
				{
					msg.args.Add(k, (double)v);
				}
				else
				{
					msg.args.Add(k, JsonHelper.ToJson(v));
				}
			}
			if (string.IsNullOrEmpty(msg.cmd)) return null;
			return OnMessage(msg);
		}

		public static void OnCommandExecute(int cmdIdx)
		{
		}

		private bool StartCanvasEditor()
		{
			return true;
		}

		private bool StartPreview()
		{
			return true;
		}

		private void StopAllEditors()
		{
			GameManager.Instance.Stop();
		}

		public static byte[] LoadAssetFromURL(string url)
		{
			AssetPack.Header header;
			return LoadAssetFromURL(url, out header);
		}

		/// <summary>
		/// Over HTTP the call spins until the download is done, retrying once with a .gadp
		/// extension on error. A local path is made absolute and gets the same .gadp fallback. The
		/// header is null on failure. Data that does not open as an AssetPack is returned raw with
		/// an empty header; otherwise the pack's payload is returned.
		/// </summary>
		public static byte[] LoadAssetFromURL(string url, out AssetPack.Header header)
		{
			url = m_urlPrefix + url;
			MemoryStream stream = null;
			if (url.StartsWith("http"))
			{
				var www = new WWW(url);
				while (!www.isDone) { }
				if (!string.IsNullOrEmpty(www.error) && FixAssetExtension(ref url))
				{
					www = new WWW(url);
					while (!www.isDone) { }
				}
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.Log("LoadAssetFromURL error: " + www.error);
					header = null;
					return null;
				}
				stream = new MemoryStream(www.bytes);
			}
			else
			{
				url = Path.GetFullPath(url);
				if (!File.Exists(url))
				{
					FixAssetExtension(ref url);
					if (!File.Exists(url))
					{
						header = null;
						return null;
					}
				}
				stream = new MemoryStream(File.ReadAllBytes(url));
			}

			var pack = new AssetPack();
			if (!pack.Open(new BinaryReader(stream)))
			{
				header = new AssetPack.Header();
				return stream.ToArray();
			}

			header = pack.ReadHeader();
			byte[] data = pack.ReadData();
			pack.Close();
			return data;
		}

		/// <summary>
		/// Returns false when there is no extension or it is already .gadp, otherwise rewrites it.
		/// For example, "img/a.PNG" becomes "img/a.gadp" and returns true.
		/// </summary>
		private static bool FixAssetExtension(ref string str)
		{
			var ext = Path.GetExtension(str).ToLower();
			if (string.IsNullOrEmpty(ext) || ext == ".gadp") return false;
			str = Path.ChangeExtension(str, ".gadp");
			return true;
		}

		/// <summary>
		/// A trailing '?' marks a reload request; all trailing '?' are stripped, so "a.png??"
		/// becomes "a.png" and returns true.
		/// </summary>
		public static bool ShouldReload(ref string url)
		{
			if (string.IsNullOrEmpty(url) || url[url.Length - 1] != '?') return false;
			url = url.TrimEnd('?');
			return true;
		}

		/// <summary>
		/// Walks a dotted path such as "a.b" through the current state's JSON and returns silently
		/// if any segment is missing. Only string, int, float and bool values are written, and
		/// value must not be null. With copy set, the ref state is replaced by a new State;
		/// otherwise the existing one is overwritten by FromJson.
		/// </summary>
		private void SetStateValue(string path, object value, ref SceneStateManager.State state, bool copy = false)
		{
			var currentStateStr = SceneStateManager.GetState().ToJson();
			var root = JsonHelper.FromJson(currentStateStr);
			var parsed = path.Split('.');
			var p = root;
			for (int i = 0; i < parsed.Length; ++i)
			{
				var v = parsed[i];
				if (p.Keys.Contains(v))
				{
					if (i < parsed.Length - 1)
					{
						p = p[v];
					}
					else if (value.GetType() == typeof(string))
					{
						p[v] = (string)value;
					}
					else if (value.GetType() == typeof(int))
					{
						p[v] = (int)value;
					}
					else if (value.GetType() == typeof(float))
					{
						p[v] = (float)value;
					}
					else if (value.GetType() == typeof(bool))
					{
						p[v] = (bool)value;
					}
				}
				else
				{
					return;
				}
			}
			if (copy)
			{
				state = new SceneStateManager.State();
			}
			state.FromJson(root.ToJson());
		}

		/// <summary>
		/// An empty id gives an empty string. The result is inserted raw and must already be JSON;
		/// id and error are not escaped. For example, id "7" with result "[]" gives { "requestID" :
		/// "7", "success" : true, "result" : [] }.
		/// </summary>
		private static string RequestResult(string id, string result = "", string error = null)
		{
			if (string.IsNullOrEmpty(id)) return string.Empty;
			bool success = string.IsNullOrEmpty(error);
			string json = "{ \"requestID\" : \"" + id + "\", \"success\" : " + success.ToString().ToLower();
			if (success)
			{
				if (!string.IsNullOrEmpty(result))
				{
					json += ", \"result\" : " + result;
				}
			}
			else
			{
				json += ", \"error\" : \"" + error + "\"";
			}
			return json + " }";
		}

		public static void SendState()
		{
		}

		private static string FromBase64(string str)
		{
			// Invalid base64 throws a FormatException, which propagates out of OnMessage.
			byte[] bytes = Convert.FromBase64String(str);
			return Encoding.UTF8.GetString(bytes);
		}

		private static string ToBase64(string str)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
		}

		private static int GetTicks()
		{
			// Masking the sign bit keeps the value non-negative after TickCount wraps.
			return Environment.TickCount & int.MaxValue;
		}

		private class MessageObject
		{
			public string cmd;
			public Dictionary<string, object> args;

			/// <summary>
			/// Falls back to the default when the arg is missing, null, or of another runtime type.
			/// For example, "command" sent as 2.5 is a double, so GetArg&lt;int&gt; returns 0.
			/// </summary>
			public T GetArg<T>(string name, T defaultValue)
			{
				object ret;
				if (args.TryGetValue(name, out ret))
				{
					if (ret is T)
					{
						return (T)ret;
					}
				}
				return defaultValue;
			}

			public bool HasArg(string name)
			{
				return args.ContainsKey(name);
			}
		}

		/// <summary>
		/// Loads through LoadAssetFromURL and records each load's header by name; a failed load
		/// records null. GetMeta returns a value only after that name has been loaded with a header
		/// meta.
		/// </summary>
		private class EditorResProvider : ResourcesProvider, ResourceMeta.Provider
		{
			protected Dictionary<string, AssetPack.Header> m_headers = new Dictionary<string, AssetPack.Header>();

			protected override byte[] LoadDataImplementation(string name)
			{
				AssetPack.Header header;
				byte[] data = LoadAssetFromURL(name, out header);
				m_headers[name] = header;
				return data;
			}

			public ResourceMeta GetMeta(string name)
			{
				AssetPack.Header header;
				if (m_headers.TryGetValue(name, out header) && header != null && header.meta != null)
				{
					return new ResourceMeta(header.meta);
				}
				return null;
			}
		}

		/// <summary>
		/// Looks names up in a zip archive with a case-insensitive linear scan, using the first
		/// match. A missed name is retried once with the .gadp extension; the recursion stops
		/// because FixAssetExtension refuses .gadp. There is no fallback to URL loading.
		/// </summary>
		private class EditorZipResProvider : EditorResProvider
		{
			private ZipFile m_zip;

			public EditorZipResProvider(string path)
			{
				ReadOptions opt = new ReadOptions { Encoding = Encoding.UTF8 };
				m_zip = ZipFile.Read(path, opt);
			}

			protected override byte[] LoadDataImplementation(string name)
			{
				if (string.IsNullOrEmpty(name)) return null;
				if (m_zip != null)
				{
					foreach (var e in m_zip)
					{
						if (!string.Equals(e.FileName, name, StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}
						// The buffer is sized to the entry's uncompressed size, and extraction
						// writes straight into it through a MemoryStream over that array.
						byte[] data = new byte[e.UncompressedSize];
						var memStream = new MemoryStream(data);
						e.Extract(memStream);
						var pack = new AssetPack();
						if (!pack.Open(data))
						{
							return data;
						}
						m_headers[name] = pack.ReadHeader();
						return pack.ReadData();
					}
				}
				if (FixAssetExtension(ref name))
				{
					return LoadDataImplementation(name);
				}
				return null;
			}

			public bool IsValid()
			{
				return m_zip != null;
			}

			public void Dispose()
			{
				m_zip.Dispose();
			}
		}

		class JSonNode
		{
			public Dictionary<string, object> attributes;
			public List<JSonNode> children;
		}

		class JSonNode2
		{
			public Dictionary<string, object> attributes;
			public string parentId;
			public string before;
			public string after;
		}

		/// <summary>
		/// Entry shape of the GetCanvasTypes reply.
		/// </summary>
		private class JSonObjectInfo
		{
			public string id;
			public string name;
			public string type;
			public List<KeyValuePair<string, List<string>>> variables;
		}
	}

	public class EditorInteractManager_Socket : SingletonMonoBehaviour<EditorInteractManager_Socket>
	{
	}
}
