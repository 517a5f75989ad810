// Stands in for FairyGUI's UIPackage: AddPackage reads a layout resource in plain text (see
// Assets/Resources/FairyGUI/plane.txt) and CreateObject builds its components from it. Format:
//   component <Name> [<ui-url>...] [w=<n>] [h=<n>]      ui://<package>/<Name> makes it too
//     <kind> <child> [<ComponentName>] [attr=value...]  members indented 2 spaces, bottom-most first
//     controller <name> pages=<n>
//     transition <name> [time=<s>] [hooks=<label>:<s>,...]
// kinds: com button progress list text loader image graph group movieclip; attrs: x y w h
// visible=false touchable=false draggable=true text= url= value= max= group= item= items=.
// A component that a name or url makes is a GButton when its name ends in "Btn".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace FairyGUI
{
    public class UIPackage
    {
        class Member
        {
            public string kind, name, component;
            public readonly Dictionary<string, string> attrs = new Dictionary<string, string>();
        }

        class Definition
        {
            public string name, url;
            public UIPackage package;
            public float w = 100, h = 100;
            public readonly List<Member> members = new List<Member>();
        }

        static readonly Dictionary<string, UIPackage> packages = new Dictionary<string, UIPackage>();
        static readonly Dictionary<string, Definition> byURL = new Dictionary<string, Definition>();
        readonly Dictionary<string, Definition> definitions = new Dictionary<string, Definition>();

        public string name { get; private set; }

        public static UIPackage AddPackage(string descFilePath)
        {
            UIUpdater.Watch();
            // The package takes its name from the last part of the path; FairyGUI reads a
            // package's name from its description data.
            string pkgName = descFilePath.Substring(descFilePath.LastIndexOf('/') + 1);
            if (packages.TryGetValue(pkgName, out UIPackage known)) return known;
            TextAsset asset = Resources.Load<TextAsset>(descFilePath);
            if (asset == null) throw new ArgumentException("UI package not found: " + descFilePath);
            var pkg = new UIPackage { name = pkgName };
            pkg.Parse(asset.text.Split('\n'));
            return packages[pkgName] = pkg;
        }

        public static GObject CreateObject(string pkgName, string resName)
        {
            return packages.TryGetValue(pkgName, out UIPackage pkg) && pkg.definitions.TryGetValue(resName, out Definition def) ? Create(def, null) : null;
        }

        internal static GObject CreateObjectFromURL(string url)
        {
            return url != null && byURL.TryGetValue(url, out Definition def) ? Create(def, null) : null;
        }

        /// <summary>The url that names a component in the package (ui://package/Name), else the url itself.</summary>
        internal static string NormalizeURL(string url) => url != null && byURL.TryGetValue(url, out Definition def) ? def.url : url;
        internal static bool Loaded(string pkgName) => packages.ContainsKey(pkgName);

        internal static void Reset()
        {
            packages.Clear();
            byURL.Clear();
        }

        void Parse(string[] lines)
        {
            Definition def = null;
            foreach (string raw in lines)
            {
                string line = raw.TrimEnd('\r', ' ', '\t');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                List<string> words = Words(line);
                if (!line.StartsWith(" "))
                {
                    def = new Definition { name = words[1], url = "ui://" + name + "/" + words[1], package = this };
                    definitions[def.name] = def;
                    byURL[def.url] = def;
                    foreach (string w in words.GetRange(2, words.Count - 2))
                        if (w.StartsWith("ui://")) byURL[w] = def;
                        else if (w.StartsWith("w=")) def.w = Number(w.Substring(2));
                        else if (w.StartsWith("h=")) def.h = Number(w.Substring(2));
                    continue;
                }
                var m = new Member { kind = words[0], name = words[1] };
                for (int i = 2; i < words.Count; i++)
                {
                    int eq = words[i].IndexOf('=');
                    if (eq < 0) m.component = words[i];
                    else m.attrs[words[i].Substring(0, eq)] = words[i].Substring(eq + 1);
                }
                def.members.Add(m);
            }
        }

        /// <summary>Splits at spaces; "quoted words" stay one word, without the quotes.</summary>
        static List<string> Words(string line)
        {
            var words = new List<string>();
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == ' ') continue;
                bool quoted = false;
                var word = new StringBuilder();
                for (; i < line.Length && (quoted || line[i] != ' '); i++)
                    if (line[i] == '"') quoted = !quoted;
                    else word.Append(line[i]);
                words.Add(word.ToString());
            }
            return words;
        }

        static float Number(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        static GObject Create(Definition def, string kind)
        {
            var com = (GComponent)Make(kind ?? (def.name.EndsWith("Btn") ? "button" : "com"));
            com.name = def.name;
            com.resourceURL = def.url;
            com.width = def.w;
            com.height = def.h;
            foreach (Member m in def.members)
                if (m.kind == "controller")
                    com.controllers.Add(new Controller { name = m.name, pageCount = (int)Number(m.attrs["pages"]) });
                else if (m.kind == "transition")
                {
                    var t = new Transition { name = m.name };
                    if (m.attrs.TryGetValue("time", out string time)) t.length = Number(time);
                    if (m.attrs.TryGetValue("hooks", out string hooks))
                        foreach (string h in hooks.Split(','))
                            t.hookTimes.Add(new KeyValuePair<string, float>(h.Substring(0, h.IndexOf(':')), Number(h.Substring(h.IndexOf(':') + 1))));
                    t.hookTimes.Sort((a, b) => a.Value.CompareTo(b.Value));
                    com.transitions.Add(t);
                }
                else
                {
                    GObject child = m.component != null ? Create(def.package.definitions[m.component], m.kind) : Make(m.kind);
                    child.name = m.name;
                    com.AddChild(child);
                    Apply(child, m, def.package.name);
                }
            foreach (Member m in def.members)
                if (m.attrs.TryGetValue("group", out string g)) com.GetChild(m.name).group = (GGroup)com.GetChild(g);
            return com;
        }

        static GObject Make(string kind)
        {
            switch (kind)
            {
                case "com": return new GComponent();
                case "button": return new GButton();
                case "progress": return new GProgressBar();
                case "list": return new GList();
                case "text": return new GTextField();
                case "loader": return new GLoader();
                case "image": return new GImage();
                case "graph": return new GGraph();
                case "group": return new GGroup();
                default: return new GMovieClip();
            }
        }

        static void Apply(GObject o, Member m, string pkgName)
        {
            foreach (KeyValuePair<string, string> a in m.attrs)
            {
                string v = a.Value;
                switch (a.Key)
                {
                    case "x": o.x = Number(v); break;
                    case "y": o.y = Number(v); break;
                    case "w": o.width = Number(v); break;
                    case "h": o.height = Number(v); break;
                    case "visible": o.visible = v == "true"; break;
                    case "touchable": o.touchable = v == "true"; break;
                    case "draggable": o.draggable = v == "true"; break;
                    case "text": if (o is GTextField t) t.text = v; break;
                    case "url": if (o is GLoader l) l.url = v; break;
                    case "value": if (o is GProgressBar p) p.value = Number(v); break;
                    case "max": if (o is GProgressBar q) q.max = Number(v); break;
                    case "item": if (o is GList list) list.defaultItem = v.StartsWith("ui://") ? v : "ui://" + pkgName + "/" + v; break;
                }
            }
            if (o is GList items && m.attrs.TryGetValue("items", out string n))
                for (int i = 0; i < (int)Number(n); i++) items.AddItemFromPool();
        }
    }
}
