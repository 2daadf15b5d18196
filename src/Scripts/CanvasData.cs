/*
 * Loads a canvas scene from XML into layers, canvas-wide attributes and a tree of typed nodes, and
 * writes the same model back out as XML or JSON. Load follows include elements recursively and
 * collects each file's root element. It then turns layer elements into Layer objects and every
 * other element into a node through ParseNode. ParseNode maps XML attribute names onto field
 * names, and CreateNode picks the Node subclass and fills its public fields by reflection.
 * XmlWriteNode applies the reverse mapping, so id and name survive a round trip, and nodes offer
 * tree walks, asset listing and variant collection over their children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using System.Xml;

namespace QuavoTo
{
    public class CanvasData
    {
        /// <summary>
        /// Filled by Load from layer elements and written back field by field in ToXml, so any
        /// public field added here also appears as an XML attribute.
        /// </summary>
        public class Layer
        {
            public string name;
            public string camera;
            public float influence = 1.0f;                
        }

        /// <summary>
        /// String map behind the canvas root attributes; the outer class reads and writes
        /// m_attributes directly, hence internal.
        /// </summary>
        public class GenericAttributes
        {
            internal Dictionary<string, string> m_attributes = new Dictionary<string, string>();

            public GenericAttributes() { } //readability

            public bool Has(string a)
            {
                return m_attributes.ContainsKey(a);
            }

            public string Get(string a)
            {
                string v;
                // A null key yields null here instead of reaching the dictionary.
                return a != null && m_attributes.TryGetValue(a, out v) ? v : null;
            }

            public int GetInt(string a, int def = 0)
            {
                string v;
                int iv;
                // Falls back to def when the key is missing or the text is not an integer;
                // int.TryParse here uses the current culture, unlike GetFloat.
                return m_attributes.TryGetValue(a, out v) && v != null && int.TryParse(v, out iv) ? iv : def;
            }

            public float GetFloat(string a, float def = 0.0f)
            {
                string v;
                float iv;
                // Invariant culture keeps '.' as the decimal separator whatever the device locale,
                // matching how ToXml writes floats.
                return m_attributes.TryGetValue(a, out v) && v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out iv) ? iv : def;                
            }
        }

        //serializable
        public class Node
        {
            /// <summary>
            /// Public fields double as the XML attribute set: ParseNodeAttributes, SetAttribute and
            /// XmlWriteNode all find them by reflection, so a new public field becomes readable and
            /// writable from XML. id comes from the XML name attribute or a generated _ID# value,
            /// and name comes from uiname.
            /// </summary>
            public string id;                           //unique ID in scene
            public string name;                         //displayed for debugging
            public string type;                         //type of node
            /// <summary>
            /// When writing, a child's layer is omitted if it matches the nearest ancestor's
            /// explicit layer.
            /// </summary>
            public string layer;                        //layer name
            public float x, y;
            public List<Node> children;
            public bool visible = true;
            public float scale = 1.0f;

            /// <summary>
            /// Derived from the runtime class, e.g. an Image gives image, which CreateNode maps
            /// back; type holds the XML element name and may differ.
            /// </summary>
            public string kind { get { return GetType().Name.ToLower(); } }     //content type of node, lower case

            public Vector2 GetPos()
            {
                return new Vector2(x, y);
            }

            public void SetPos(Vector2 p)
            {
                x = p.x;
                y = p.y;
            }

            /// <summary>
            /// Base nodes contribute nothing of their own; overrides yield their own path and then
            /// delegate here, so the walk covers the whole subtree depth first. Unset paths come
            /// through as null.
            /// </summary>
            public virtual IEnumerable<string> GetAssetsList()
            {
                if (children != null)
                    foreach (var c in children)
                        foreach (var a in c.GetAssetsList())
                            yield return a;
            }

            /// <summary>
            /// Pre-order walk: the node itself first, then each child's subtree in list order.
            /// </summary>
            public void ForEach(Action<Node> action)
            {
                action(this);
                if (children != null)
                    foreach (var n in children)
                        n.ForEach(action);
            }

            /// <summary>
            /// Pre-order walk that passes each node the origin and scale of its parent's frame, not
            /// its own. Example: a root at (10,0) with scale 2 gets ((0,0),1); its child at (5,0)
            /// gets ((10,0),2); that child's own child gets ((20,0),2) if the child's scale is 1. A
            /// node's own world position is therefore pos + GetPos() * scale.
            /// </summary>
            public void ForEach(Action<Node, Vector2, float> action, Vector2 pos = new Vector2(), float scale = 1.0f)
            {
                action(this, pos, scale);
                // These updates run after the callback, so changes the callback makes to x, y or
                // scale already affect the children.
                pos += GetPos() * scale;
                scale *= this.scale;
                if (children != null)
                    foreach (var n in children)
                        n.ForEach(action, pos, scale);
            }

            /// <summary>
            /// Gathers, per Variants name in this subtree, the distinct names of that node's direct
            /// children, merging nodes that share a name. Example: two Variants named hair with
            /// children short,long and long,bald yield hair -&gt; [short, long, bald]. Order
            /// follows first appearance; unnamed Variants and unnamed children are skipped.
            /// </summary>
            public List<KeyValuePair<string, List<string>>> GetVars()
            {
                var result = new List<KeyValuePair<string, List<string>>>();
                ForEach(n =>
                {
                    // Exact type check, so subclasses of Variants are not collected.
                    if (n.GetType() != typeof(Variants))
                        return;
                    if (String.IsNullOrEmpty(n.name))
                        return;
                    // Find returns a default pair with a null Value when no entry exists yet,
                    // which is the signal to add one.
                    var list = result.Find(e => e.Key == n.name).Value;
                    if (list == null)
                    {
                        list = new List<string>();
                        result.Add(new KeyValuePair<string, List<string>>(n.name, list));
                    }
                    if (n.children != null)
                        foreach (var vc in n.children)
                        {
                            if (String.IsNullOrEmpty(vc.name))
                                continue;
                            if (list.Contains(vc.name))
                                continue;
                            list.Add(vc.name);
                        }
                });
                return result;
            }

            /// <summary>
            /// Sets the public field whose name matches exactly (case-sensitive) after converting
            /// the string with invariant culture; returns false for unknown names. Conversion
            /// errors such as FormatException propagate to the caller.
            /// </summary>
            public bool SetAttribute(string name, string value)
            {
                if (String.IsNullOrEmpty(name))
                    return false;
                // children cannot be filled from a string, and kind is a computed property, so
                // both are rejected up front.
                if (String.Compare(name, "children") == 0)
                    return false;
                if (String.Compare(name, "kind") == 0)
                    return false;
                    
                var fields = GetType().GetFields();
                foreach (var f in fields)
                {
                    if (String.Compare(name, f.Name) != 0)
                        continue;
                    f.SetValue(this, Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Copies only the fields declared on Node itself, so subclass fields on either side
            /// keep their values; other may be any Node subclass.
            /// </summary>
            public void CopyBaseFrom(Node other)
            {
                if (other == null)
                    return;
                var fields = typeof(Node).GetFields();
                foreach (var f in fields)
                    f.SetValue(this, Convert.ChangeType(f.GetValue(other), f.FieldType));
            }
        }

        //serializable
        public class Modifications
        {
            /// <summary>
            /// Maps a change name either to true (Changed) or to an accumulated float delta
            /// (ChangedFloat); a name has to stay with one of the two, since ChangedFloat unboxes
            /// the stored value as float.
            /// </summary>
            Dictionary<string, object> data = new Dictionary<string, object>();

            public IEnumerable<KeyValuePair<string, object>> Changes()
            {
                foreach (var e in data)
                    yield return e;
            }

            public void Changed(string name)
            {
                data[name] = true;
            }

            public void ChangedFloat(string name, float delta)
            {
                // Deltas below 0.00001 in magnitude are dropped, so tiny jitter never creates an
                // entry. Example: ChangedFloat("x", 0.5) then ChangedFloat("x", -0.2) stores about
                // 0.3.
                if (Mathf.Abs(delta) < 0.00001f)
                    return;
                object v;
                if (data.TryGetValue(name, out v))
                    data[name] = (float)v + delta;
                else
                    data[name] = delta;
            }

            public void Clear()
            {
                data.Clear();
            }
        }

        public class Image : Node      //node is valid without attributes
        {
            public string path;      //asset path, relative to app root
            public float w, h;       //dimensions, for some UI layout math
            public float px = 0.5f; public float py = 0.5f;      //pivot point (0.0 - 1.0). Real pivot is this * w;h
            public float r = 1.0f; public float g = 1.0f; public float b = 1.0f; public float a = 1.0f;

            public Color GetColor()
            {
                return new Color(r, g, b, a);
            }

            public Vector2 GetPivot()
            {
                return new Vector2(px, py);
            }

            public Vector2 GetSize()
            {
                return new Vector2(w, h);
            }

            public void SetSize(Vector2 s)
            {
                w = s.x;
                h = s.y;
            }

            public override IEnumerable<string> GetAssetsList()
            {
                yield return path;
                foreach (var a in base.GetAssetsList())
                    yield return a;
            }
        }

        public class Animation : Node
        {
            public string path; //video file path

            public override IEnumerable<string> GetAssetsList()
            {
                yield return path;
                foreach (var a in base.GetAssetsList())
                    yield return a;
            }
        }

        public class Scroll : Node
        {
            public float speedx;
            public float speedy;
            public float perspx;
            public float perspy;
            public float scalex = 1.0f;
            public float scaley = 1.0f;
        }

        public class Variants : Node
        {
            /// <summary>
            /// The @ is needed because default is a C# keyword; reflection sees the field as
            /// default, so the XML attribute is named default too.
            /// </summary>
            public string @default;
        }

        public class Sequence : Node
        {
            public bool loop;
            public string times;
        }

        public class Breath : Node
        {
            public string heightmap;
            public float weightRX, weightRY, weightGX, weightGY, weightBX, weightBY, weightAX, weightAY;    //inversed
            public float speedR = 1.0f, speedG = 1.0f, speedB = 1.0f, speedA = 1.0f;

            public override IEnumerable<string> GetAssetsList()
            {
                yield return heightmap;
                foreach (var a in base.GetAssetsList())
                    yield return a;
            }
        }

        public class Text : Node
        {
            public string text;    //a text to be displayed
            public int size = 24;
            public float r = 1.0f, g = 1.0f, b = 1.0f, a = 1.0f;

            public Color GetColor()
            {
                return new Color(r, g, b, a);
            }
        }

        /// <summary>
        /// Has no fields of its own; CreateNode maps anchor elements here so that kind reads
        /// anchor.
        /// </summary>
        public class Anchor : Node { }

        /// <summary>
        /// Include is not among CreateNode's cases, so include elements inside a canvas load as
        /// plain Node objects.
        /// </summary>
        public class Include : Node { }

        /// <summary>
        /// Static and never reset, so generated _ID# numbers keep increasing across every
        /// CanvasData instance and every Load in the process.
        /// </summary>
        static int m_invalidIDCount = 0;

        //need this as drop-in replacement of JsonUtility.FromJson, because it can't parse abstract classes, 
        //and also does not preserve declaration order
        public static Node CreateNode(string kind, Dictionary<string, string> attributes = null)
        {
            // A missing kind falls back to plain Node; type defaults to kind only when the
            // attributes lack a non-empty one, so ParseNode's element name wins.
            if (String.IsNullOrEmpty(kind))
                kind = "node";
            if (attributes == null)
                attributes = new Dictionary<string, string>();
            string v;
            if (!attributes.TryGetValue("type", out v) || String.IsNullOrEmpty(v))
                attributes["type"] = kind;

            // Unknown kinds, node itself included, drop to the base Node after the switch; parts
            // is accepted as another name for variants.
            switch (kind)
            {
                case "image":
                    return ParseNodeAttributes<Image>(attributes);
                case "text":
                    return ParseNodeAttributes<Text>(attributes);
                case "animation":
                    return ParseNodeAttributes<Animation>(attributes);
                case "breath":
                    return ParseNodeAttributes<Breath>(attributes);
                case "scroll":
                    return ParseNodeAttributes<Scroll>(attributes);
                case "sequence":
                    return ParseNodeAttributes<Sequence>(attributes);
                case "anchor":
                    return ParseNodeAttributes<Anchor>(attributes);
                case "variants":
                    return ParseNodeAttributes<Variants>(attributes);
                case "parts": //compatibility
                    attributes["kind"] = "variants"; //new code always uses kind, so not using ContainsKey
                    return ParseNodeAttributes<Variants>(attributes);
            }
            return ParseNodeAttributes<Node>(attributes);
        }

        /// <summary>
        /// Creates T and fills each public field, inherited ones included, from the attribute of
        /// the same name; missing or empty values keep the field's initializer, and keys with no
        /// matching field are ignored. Convert.ChangeType throws FormatException or
        /// OverflowException on bad text, which Load catches.
        /// </summary>
        static Node ParseNodeAttributes<T>(Dictionary<string, string> attr) where T : Node, new()
        {
            var o = new T();
            var fields = o.GetType().GetFields();
            foreach (var f in fields)
            {
                string v;
                if (!attr.TryGetValue(f.Name, out v) || String.IsNullOrEmpty(v))
                    continue;
                f.SetValue(o, Convert.ChangeType(v, f.FieldType, CultureInfo.InvariantCulture));
            }
            return o;
        }        
 
        /// <summary>
        /// Concatenates three JsonHelper results into one object; Load reads only XML, so this
        /// output is not loaded back by this class.
        /// </summary>
        public string ToJson()
        {
            return "{ " +
                "\"attributes\": " + JsonHelper.ToJson(m_attributes.m_attributes) + ", " +
                "\"layers\": " + JsonHelper.ToJson(Layers) + ", " +
                "\"nodes\": " + JsonHelper.ToJson(m_nodes) +
                "}";
        }

        //need this, as default serializer attaches field types and no simple way to customize it
        static void XmlWriteNode(Node n, XmlWriter w, string layer)
        {
            // The element name is the node's type, the name its source element had.
            w.WriteStartElement(n.type);

            // as is written only when the class differs from the element name and is not the base
            // Node, e.g. an Image loaded from <logo as="image"> writes back as <logo as="image">,
            // while a plain <image> element needs no as.
            if (String.Compare(n.type, n.kind) != 0 && String.Compare(n.kind, "node") != 0) //0 == identical
                w.WriteAttributeString("as", n.kind);

            var fields = n.GetType().GetFields();
            foreach (var f in fields)
            {
                // Skipped names are either carried by the element itself (type, kind), written as
                // child elements (children), or never output.
                if (f.Name == "type" || f.Name == "kind" || f.Name == "children" || f.Name == "editorID" || f.Name == "attributes")
                    continue;
                var vv = f.GetValue(n);
                if (vv == null)
                    continue;

                // Defaults are omitted to keep files short: visible only appears when false, x and
                // y only when non-zero; on load ParseNodeAttributes then leaves the initializers
                // in place.
                if (f.Name == "visible" && (bool)vv)    //value type can't be null
                    continue;
                if ((f.Name == "x" || f.Name == "y") && (float)vv == 0.0f)  //not convenient but we don't need them that often
                    continue;
                var v = Convert.ToString(vv, CultureInfo.InvariantCulture);
                if (String.IsNullOrEmpty(v))
                    continue;
                // Compared against the layer inherited from the closest ancestor that set one;
                // top-level nodes receive null, so their layer is always written.
                if (f.Name == "layer" && String.Compare(layer, v) == 0)   //don't need such redundancy
                    continue;
                if (f.Name == "modifications")  //omit: these are only added at runtime
                    continue;
                // The swapped names mirror ParseNode: the id is stored as XML name and the display
                // name as uiname.
                if (f.Name == "name")
                    w.WriteAttributeString("uiname", v);  //to keep ID and name independent from user's many intentions
                else if (f.Name == "id")
                    w.WriteAttributeString("name", v);
                else
                    w.WriteAttributeString(f.Name, v);
            }

            // Children get this node's layer for the redundancy check above, or the ancestor's
            // when this node has none.
            if (n.layer != null) //set for certain node(s)
                layer = n.layer;

            if (n.children != null)
                foreach (var c in n.children)
                    XmlWriteNode(c, w, layer);

            w.WriteEndElement();
        }

        /// <summary>
        /// Writes an indented document: a canvas root carrying the canvas attributes, then every
        /// layer, then the node trees in list order.
        /// </summary>
        public string ToXml()
        {
            using (var stringWriter = new StringWriter())
            {
                var xmlTextWriterSettings = new XmlWriterSettings() { Indent = true };
                using (var w = XmlWriter.Create(stringWriter, xmlTextWriterSettings))
                {
                    w.WriteStartDocument();
                    w.WriteStartElement("canvas");
                    foreach (var a in m_attributes.m_attributes)
                        w.WriteAttributeString(a.Key, a.Value);
                    foreach (var l in Layers)
                    {
                        w.WriteStartElement("layer");
                        // Every non-null public field of Layer becomes an attribute, so influence
                        // is always written.
                        var fields = l.GetType().GetFields();
                        foreach (var f in fields)
                        {
                            var lv = f.GetValue(l);
                            if (lv != null)
                                w.WriteAttributeString(f.Name, Convert.ToString(lv, CultureInfo.InvariantCulture));
                        }
                        w.WriteEndElement();
                    }
                    foreach (var n in m_nodes)
                        XmlWriteNode(n, w, null);
                    w.WriteEndDocument();
                    w.Close();
                }
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Replaces all current content with the file and its includes. Returns false if the file
        /// or any include cannot be read or parsed, an include loop is found, a root is not canvas,
        /// or a node attribute fails to convert.
        /// </summary>
        public bool Load(string fileName)
        {
            //json version is obsolete and crippled
            //would have to overwrite part of JsonUtility.FromJsonOverwrite to support serialize/deserialze from abstract templates
            //(abstract iteself is fixable, but need new version of Unity and proper testing)

            m_attributes.m_attributes.Clear();
            m_nodes.Clear();
            Layers.Clear();
            Includes.Clear();

            var data = new List<XmlElement>();    //concat duplicates and process in reverse order      
            var loading = new List<string>();     //files being loaded: an include of one of them (a loop) fails

            // Declared before assignment so the lambda can call itself for nested includes.
            Func<string, bool> load = null;
            load = (name) =>
            {
                // Only files still on the current include chain are in loading, so a loop fails
                // the whole load, while a file included twice from different places is loaded and
                // added twice.
                if (loading.Contains(name))
                    return false;
                loading.Add(name);
                var text = ResourcesProvider.LoadText(name);
                if (text == null)
                    return false;
                var doc = new XmlDocument();
                // With no resolver, DTDs and external entities referenced by the text are not
                // fetched.
                doc.XmlResolver = null;
                try
                {
                    doc.LoadXml(text);
                }
                catch (XmlException)
                {
                    return false;
                }
                var root = doc.DocumentElement;
                if (root == null || root.Name != "canvas")
                    return false;
                var includes = root.SelectNodes("include");
                foreach (XmlElement file in includes)
                {
                    // Include paths are relative to the directory of the including file.
                    var o = Path.GetDirectoryName(name) + '/' + file.GetAttribute("path");
                    if (!load(o))
                        return false;
                    Includes.Add(o);
                }
                loading.Remove(name);
                // A root is added after its includes, so data ends up in post-order: for main.xml
                // including a.xml then b.xml, data is [a, b, main].
                data.Add(root);
                return true;
            };

            if (!load(fileName))
                return false;
            if (data.Count < 1)
                return false;

            // Reversal puts the top file first, giving [main, b, a]; only its root attributes
            // become canvas attributes, and its layers and nodes come before those of its
            // includes.
            data.Reverse();
            foreach (XmlAttribute a in data[0].Attributes)
                m_attributes.m_attributes.Add(a.Name, a.Value);

            foreach (var root in data)
            { 
                foreach (XmlNode ch in root.ChildNodes)
                {
                    // Attributes is null for text, comments and other non-element children, so
                    // only elements pass.
                    if (ch.Attributes == null)
                        continue;
                    if (ch.Name == "layer")
                    {
                        var name = ReadXmlAttribute(ch, "name");
                        if (String.IsNullOrEmpty(name))
                            continue;
                        var l = new Layer();
                        l.name = name;
                        l.camera = ReadXmlAttribute(ch, "camera");
                        // TryParse writes 0 into influence on failure, so the default of 1 is
                        // restored explicitly.
                        if (!float.TryParse(ReadXmlAttribute(ch, "influence"), NumberStyles.Float, CultureInfo.InvariantCulture, out l.influence))
                            l.influence = 1.0f;
                        Layers.Add(l);
                        continue;
                    }
                    // Every element other than layer, include elements among them, becomes a
                    // top-level node.
                    try
                    {
                        m_nodes.Add(ParseNode(ch));
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException)
                    {
                        // Bad attribute text aborts the load; layers and nodes added before this
                        // point remain.
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null both for non-element nodes and for absent attributes.
        /// </summary>
        static string ReadXmlAttribute(XmlNode x, string name)
        {
            if (x.Attributes == null)
                return null;
            var a = x.Attributes[name];
            return a == null ? null : a.Value;
        }

        /// <summary>
        /// Translates XML naming into field naming before CreateNode: the as attribute, or else the
        /// element name, picks the class, the element name becomes type, XML name becomes id, and
        /// uiname becomes name, falling back to the id. Example: &lt;hero uiname="Hero"/&gt; with
        /// the counter at 0 gets id _ID#0, name Hero and type hero, and builds a plain Node.
        /// </summary>
        static Node ParseNode(XmlNode x)
        {
            var kind = ReadXmlAttribute(x, "as");
            if (String.IsNullOrEmpty(kind))
                kind = x.Name;

            var attrs = new Dictionary<string, string>();
            foreach (XmlAttribute a in x.Attributes)
                attrs.Add(a.Name, a.Value);
            attrs.Remove("as");
            attrs["type"] = x.Name;

            string id;
            if (!attrs.TryGetValue("name", out id))
                id = "_ID#" + (m_invalidIDCount++);
            attrs["id"] = id;

            string name;
            if (attrs.TryGetValue("uiname", out name))
                attrs.Remove("uiname");
            else
                name = id;
            attrs["name"] = name;

            var n = CreateNode(kind, attrs);
            // The list is created whenever any child XML node exists, so an element holding only
            // text or comments gets an empty list rather than null.
            if (x.ChildNodes.Count > 0)
                n.children = new List<Node>();
            foreach (XmlNode ch in x.ChildNodes)
            {
                if (ch.Attributes == null)
                    continue;
                n.children.Add(ParseNode(ch));
            }


            return n;
        }

        public List<Layer> Layers = new List<Layer>();          //layers in explicit order, before nodes
        GenericAttributes m_attributes = new GenericAttributes(); //may be used like WxH customization params for certain parts
        List<Node> m_nodes = new List<Node>();                  //Image/Text renderables that would be put on layers (flat)
        public List<string> Includes = new List<string>();     //this is in case we'd ever need something, ha ha

        public CanvasData() { } //need this for readability

        public int Width { get { return m_attributes.GetInt("w", 0); } }  //actually it can be used as default size just the same:
        public int Height { get { return m_attributes.GetInt("h", 0); } } //if asset is missing, defaults to 0-sized video

        public bool HasAttribute(string a) { return m_attributes.Has(a); }
        public string Attribute(string a) { return m_attributes.Get(a); }  //null if none
        public int AttributeInt(string a) { return m_attributes.GetInt(a, 0); } //default value if none or unable to convert to int
        public void SetAttribute(string a, string value) { m_attributes.m_attributes[a] = value; }

        public List<Node> Nodes { get { return m_nodes; } }         //sequential

        /// <summary>
        /// Searches only the top-level list, not children, and returns the first match or null.
        /// </summary>
        public Node GetNode(string id)
        {
            foreach (var n in m_nodes)
                if (n.id == id)
                    return n; 
            return null;
        }

        /// <summary>
        /// Lazily yields top-level nodes whose type (element name) matches exactly; a null type
        /// yields all of them.
        /// </summary>
        public IEnumerable<Node> GetNodes(string type)
        {
            foreach (var n in m_nodes)
                if (type == null || n.type == type)
                    yield return n;           
        }

    }
}
