// The example host's API: its settings, the server stand-ins it registers, the frame loop and the typed
// commands. Program's command loop and the tests both go through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ExitGames.Client.Photon;
using Server.Reception;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Host
    {
        /// <summary>
        /// One frame's time step.
        /// </summary>
        public const float FRAME = 1f / 30f;

        /// <summary>
        /// The settings (host.cfg, then the overrides Start was given).
        /// </summary>
        public static readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        public static ReceptionServer Reception { get; private set; }
        public static global::Server.Game.GameServer GameServer { get; private set; }

        /// <summary>
        /// The scene loaded last.
        /// </summary>
        public static string Scene { get { return Application.loadedLevelName; } }

        public static bool InMainMenu { get { return Scene == "SelectCharacter" || Scene == "MechAngar"; } }

        public static string Setting(string key)
        {
            return Settings[key];
        }

        /// <summary>
        /// A path setting, relative to the host's output folder.
        /// </summary>
        public static string PathOf(string key)
        {
            return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, Setting(key)));
        }

        /// <summary>
        /// Reads host.cfg, applies the "key=value" overrides, drops every object, registers the server stand-ins,
        /// loads "Start" and runs frames until the main menu is loaded (at most 10 s). True when it got there.
        /// </summary>
        public static bool Start(params string[] arOverrides)
        {
            Settings.Clear();
            foreach (string strLine in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "host.cfg")).Concat(arOverrides))
            {
                string str = strLine.Trim();
                int iEq = str.IndexOf('=');
                if (str.Length > 0 && str[0] != '#' && iEq > 0)
                {
                    Settings[str.Substring(0, iEq).Trim()] = str.Substring(iEq + 1).Trim();
                }
            }
            EngineHost.Reset();
            PhotonServerRegistry.Clear();
            Application.persistentDataPath = PathOf("persistentDataPath");
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf("reception.data")));
            TrueApi.Core.SettingsFile = PathOf("trueapi.config");
            LayerMask.SetLayerName(8, "MapCell");
            LayerMask.SetLayerName(15, "LocalTank");

            Reception = new ReceptionServer(PathOf("reception.data")) { GameHost = Setting("game.host"), Level = Setting("reception.level") };
            PhotonServerRegistry.Register(Setting("reception.address"), Setting("reception.application"), Reception);
            GameServer = global::Server.Game.GameServer.Register(Setting("game.address"), Setting("game.application"));
            Scenes.SetUpLevel(GameServer, Setting("reception.level"));
            GameServer.GameEnded += Reception.AddResults;

            EngineHost.BuildScene = Scenes.Build;
            Load("Start");
            bool bMenu = RunUntil(() => InMainMenu, 300);
            // The menu's own Start shows the player and the preview.
            Run(2);
            return bMenu;
        }

        public static void Load(string strScene)
        {
            EngineHost.LoadScene(strScene);
        }

        public static void Run(int iFrames)
        {
            for (int i = 0; i < iFrames; i++)
            {
                EngineHost.Step(FRAME);
            }
        }

        /// <summary>
        /// Runs frames until the condition holds or iMaxFrames have run; true when it holds.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int iMaxFrames)
        {
            for (int i = 0; i < iMaxFrames && !condition(); i++)
            {
                EngineHost.Step(FRAME);
            }
            return condition();
        }

        // ---------- finding ----------

        static IEnumerable<Transform> All()
        {
            return EngineHost.Roots.SelectMany(EngineHost.Subtree).Select(go => go.transform);
        }

        static string PathTo(Transform t)
        {
            return t.parent == null ? t.name : PathTo(t.parent) + "/" + t.name;
        }

        /// <summary>
        /// The object of a name or a path ("a/b/c" matches the end of its path); an active one first.
        /// </summary>
        public static GameObject Find(string strPath)
        {
            Transform[] found = All().Where(t => ("/" + PathTo(t)).EndsWith("/" + strPath.Trim('/'))).ToArray();
            Transform best = found.FirstOrDefault(t => t.gameObject.activeInHierarchy) ?? found.FirstOrDefault();
            return best != null ? best.gameObject : null;
        }

        /// <summary>
        /// A type of the game or the engine by its name or full name.
        /// </summary>
        public static Type TypeOf(string strName)
        {
            return TypeOrNull(strName) ?? throw new ArgumentException("No type " + strName);
        }

        static Type TypeOrNull(string strName)
        {
            Assembly[] arAssemblies = { typeof(Core.Game).Assembly, typeof(GameObject).Assembly, typeof(ReceptionServer).Assembly };
            return arAssemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.FullName == strName || t.Name == strName);
        }

        /// <summary>
        /// The live component of the type; an active one first.
        /// </summary>
        public static Component Get(Type type)
        {
            Component[] found = All().SelectMany(t => t.GetComponents<Component>()).Where(c => type.IsInstanceOfType(c)).ToArray();
            return found.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? found.FirstOrDefault();
        }

        public static T Get<T>() where T : Component
        {
            return (T)Get(typeof(T));
        }

        // ---------- commands ----------

        /// <summary>
        /// Clicks the button on the object (nothing happens when it is hidden or not interactable, as on screen).
        /// </summary>
        public static bool Press(string strPath)
        {
            GameObject go = Find(strPath);
            Button btn = go != null ? go.GetComponent<Button>() : null;
            if (btn == null)
            {
                Console.WriteLine("No button " + strPath);
                return false;
            }
            if (!btn.IsActive() || !btn.IsInteractable())
            {
                Console.WriteLine("Button " + strPath + (btn.IsActive() ? " is off" : " is hidden"));
            }
            btn.Press();
            return true;
        }

        /// <summary>
        /// Calls "Component.Method" on the live component (or a static method of any type) with the arguments
        /// parsed to its parameters; parameters left out take their defaults. Only the game's own non-public methods are reached.
        /// </summary>
        public static object Call(string strTarget, params string[] arArgs)
        {
            int iDot = strTarget.LastIndexOf('.');
            Type type = TypeOf(strTarget.Substring(0, iDot));
            MethodInfo m = type.GetMethods(BindingFlags.Public | (IsGame(type) ? BindingFlags.NonPublic : 0) | BindingFlags.Instance | BindingFlags.Static)
                .Where(mi => mi.Name == strTarget.Substring(iDot + 1))
                .First(mi => mi.GetParameters().Length >= arArgs.Length && mi.GetParameters().Skip(arArgs.Length).All(p => p.HasDefaultValue));
            object target = m.IsStatic ? null : Get(type) ?? throw new ArgumentException("No live " + type.Name);
            object[] arValues = m.GetParameters().Select((p, i) => i < arArgs.Length ? Parse(arArgs[i], p.ParameterType) : p.DefaultValue).ToArray();
            return m.Invoke(target, arValues);
        }

        /// <summary>
        /// Reads a member chain "Type.member.member..." from the live component of the type (or a static member),
        /// e.g. "Reseption.RcClient.Rc.Group.Members".
        /// </summary>
        public static object Get(string strPath)
        {
            string[] ar = strPath.Split('.');
            int iType = Enumerable.Range(1, ar.Length - 1).Reverse().First(i => TypeOrNull(string.Join(".", ar.Take(i))) != null);
            Type type = TypeOrNull(string.Join(".", ar.Take(iType)));
            object value = typeof(Component).IsAssignableFrom(type) ? Get(type) : null;
            foreach (string strMember in ar.Skip(iType))
            {
                MemberInfo m = (value != null ? value.GetType() : type).GetMember(strMember, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).First();
                value = m is FieldInfo ? ((FieldInfo)m).GetValue(value) : ((PropertyInfo)m).GetValue(value);
            }
            return value;
        }

        /// <summary>
        /// A value as text: a collection one element a line, an object of the game with its public fields and properties.
        /// </summary>
        public static string Describe(object value)
        {
            if (value is System.Collections.IEnumerable && !(value is string))
            {
                return string.Join("\n", ((System.Collections.IEnumerable)value).Cast<object>().Select(Describe));
            }
            if (value == null || !IsGame(value.GetType()) || value is UnityEngine.Object)
            {
                return value == null ? "null" : value.ToString();
            }
            Type t = value.GetType();
            return t.Name + " { " + string.Join(", ", t.GetFields().Select(f => f.Name + "=" + Short(f.GetValue(value)))
                .Concat(t.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + "=" + Short(p.GetValue(value))))) + " }";
        }

        /// <summary>
        /// A member's value: a static data cell (Variant) as its value.
        /// </summary>
        static string Short(object value)
        {
            PropertyInfo isNull = value != null ? value.GetType().GetProperty("IsNull") : null;
            if (isNull != null)
            {
                return (bool)isNull.GetValue(value) ? "" : Short(value.GetType().GetProperty("Value").GetValue(value));
            }
            return value == null ? "null" : value.ToString();
        }

        /// <summary>
        /// A mouse click on the object's collider: its components' OnMouseDown, as the engine sends it.
        /// </summary>
        public static void Click(string strPath)
        {
            foreach (MonoBehaviour c in Find(strPath).GetComponents<MonoBehaviour>())
            {
                MethodInfo m = c.GetType().GetMethod("OnMouseDown", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (m != null)
                {
                    m.Invoke(c, null);
                }
            }
        }

        static bool IsGame(Type t)
        {
            return t.Assembly == typeof(Core.Game).Assembly || t.Assembly == typeof(ReceptionServer).Assembly;
        }

        /// <summary>
        /// Calls a public method of a server stand-in ("reception" or "game"), as the code forming groups would.
        /// </summary>
        public static object Server(string strServer, string strMethod, params string[] arArgs)
        {
            object server = strServer == "reception" ? (object)Reception : GameServer;
            MethodInfo m = server.GetType().GetMethods().First(mi => mi.Name == strMethod && mi.GetParameters().Length == arArgs.Length);
            return m.Invoke(server, m.GetParameters().Select((p, i) => Parse(arArgs[i], p.ParameterType)).ToArray());
        }

        public static Component Place(string strType, params string[] arFields)
        {
            return Scenes.Place(TypeOf(strType), arFields);
        }

        /// <summary>
        /// Parses a typed value: numbers, bools (1/0), enum names, "x,y,z" vectors, "r,g,b[,a]" colours, a pointer event by its "x,y" delta, and
        /// objects by path (the component of the type on it).
        /// </summary>
        public static object Parse(string str, Type t)
        {
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string))
            {
                return str;
            }
            if (t == typeof(bool))
            {
                return str == "1" || str.ToLowerInvariant() == "true";
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, str, true);
            }
            if (t == typeof(Vector3) || t == typeof(Vector2) || t == typeof(Color))
            {
                float[] f = str.Split(',').Select(s => float.Parse(s, inv)).ToArray();
                return t == typeof(Vector3) ? new Vector3(f[0], f[1], f[2]) : t == typeof(Vector2) ? (object)new Vector2(f[0], f[1]) : new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
            }
            if (t == typeof(UnityEngine.EventSystems.PointerEventData))
            {
                return new UnityEngine.EventSystems.PointerEventData() { delta = (Vector2)Parse(str, typeof(Vector2)) };
            }
            if (t == typeof(LayerMask))
            {
                return (LayerMask)int.Parse(str, inv);
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                GameObject go = Find(str);
                return go == null ? null : t == typeof(GameObject) ? go : (object)go.GetComponent(t);
            }
            return Convert.ChangeType(str, Nullable.GetUnderlyingType(t) ?? t, inv);
        }

        /// <summary>
        /// The active objects as a tree: components of the game, poses of world objects, texts, image fills and
        /// colours, slider values, canvas group alpha, playing sounds and the preview colours of renderers.
        /// </summary>
        public static string Show(string strPath = null)
        {
            var sb = new StringBuilder();
            IEnumerable<GameObject> roots = strPath == null ? EngineHost.Roots : new[] { Find(strPath) };
            if (strPath != null && roots.First() != null && !roots.First().activeInHierarchy)
            {
                sb.Append("(hidden) ");
            }
            foreach (GameObject go in roots.Where(g => g != null && (strPath != null || g.activeInHierarchy)))
            {
                Show(go.transform, 0, sb);
            }
            return sb.ToString();
        }

        static void Show(Transform t, int iDepth, StringBuilder sb)
        {
            var inv = CultureInfo.InvariantCulture;
            sb.Append(' ', iDepth * 2).Append(t.name);
            var arGame = t.GetComponents<Component>().Where(c => IsGame(c.GetType()));
            if (arGame.Any())
            {
                sb.Append(" [").Append(string.Join(",", arGame.Select(c => c.GetType().Name))).Append(']');
            }
            if (!(t is RectTransform) && arGame.Any())
            {
                sb.Append(" pos=").Append(Str(t.position)).Append(" rot=").Append(Str(t.eulerAngles));
            }
            foreach (Component c in t.GetComponents<Component>())
            {
                if (c is Text)
                {
                    sb.Append(" \"").Append(((Text)c).text).Append('"');
                }
                else if (c is TMPro.TMP_Text)
                {
                    sb.Append(" \"").Append(((TMPro.TMP_Text)c).text).Append('"');
                }
                else if (c is Button)
                {
                    Text caption = t.GetComponentInChildren<Text>();
                    sb.Append(" (button").Append(caption != null && caption.text.Length > 0 ? " \"" + caption.text + "\"" : "").Append(((Button)c).interactable ? "" : " off").Append(')');
                }
                else if (c is Image)
                {
                    var img = (Image)c;
                    if (img.fillAmount < 1f)
                    {
                        sb.Append(" fill=").Append(img.fillAmount.ToString("0.00", inv));
                    }
                    if (img.color != Color.white)
                    {
                        sb.Append(" color=").Append(Str(img.color));
                    }
                }
                else if (c is Slider)
                {
                    sb.Append(" value=").Append(((Slider)c).value.ToString("0.00", inv));
                }
                else if (c is AudioSource && ((AudioSource)c).isPlaying)
                {
                    sb.Append(" playing ").Append(((AudioSource)c).clip != null ? ((AudioSource)c).clip.name : "");
                }
                else if (c is ParticleSystem)
                {
                    var arFirst = new ParticleSystem.Particle[1];
                    sb.Append(" particles=").Append(((ParticleSystem)c).GetParticles(arFirst) > 0 ? ((ParticleSystem)c).particleCount + " rot=" + Str(arFirst[0].rotation3D) : "0");
                }
                else if (c is CanvasGroup)
                {
                    sb.Append(" alpha=").Append(((CanvasGroup)c).alpha.ToString("0.00", inv));
                }
                else if (c is MeshRenderer && ((MeshRenderer)c).material != null && ((MeshRenderer)c).material.shader != null && ((MeshRenderer)c).material.shader.name == "VC_Standard_Spec")
                {
                    Material mat = ((MeshRenderer)c).material;
                    sb.Append(" colours=").Append(Str(mat.GetColor("_FirstColor"))).Append('/').Append(Str(mat.GetColor("_SecondColor")));
                }
            }
            sb.Append('\n');
            if (t.GetComponent<Button>() != null && !arGame.Any())
            {
                return;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                if (t.GetChild(i).gameObject.activeSelf)
                {
                    Show(t.GetChild(i), iDepth + 1, sb);
                }
            }
        }

        static string Str(Vector3 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##},{1:0.##},{2:0.##})", v.x, v.y, v.z);
        }

        static string Str(Color c)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
        }

        /// <summary>
        /// Runs one typed command line; false on quit. A failing command says why and the session goes on.
        /// </summary>
        public static bool Exec(string strLine)
        {
            string[] ar = Tokens(strLine);
            if (ar.Length == 0 || ar[0].StartsWith("#"))
            {
                return true;
            }
            string[] arArgs = ar.Skip(1).ToArray();
            var inv = CultureInfo.InvariantCulture;
            try
            {
                switch (ar[0])
                {
                    case "load": Load(arArgs[0]); break;
                    case "run": Run(int.Parse(arArgs[0], inv)); break;
                    case "wait":
                        Console.WriteLine(RunUntil(() => Scene == arArgs[0], arArgs.Length > 1 ? int.Parse(arArgs[1], inv) : 300) ? "Scene " + Scene : "Still on " + Scene);
                        break;
                    case "press": Press(arArgs[0]); break;
                    case "click": Click(arArgs[0]); break;
                    case "call":
                        object res = Call(arArgs[0], arArgs.Skip(1).ToArray());
                        if (res != null)
                        {
                            Console.WriteLine(Describe(res));
                        }
                        break;
                    case "server": Console.WriteLine(Describe(Server(arArgs[0], arArgs[1], arArgs.Skip(2).ToArray()) ?? "done")); break;
                    case "get": Console.WriteLine(Describe(Get(arArgs[0]))); break;
                    case "axis": Input.SetAxis(arArgs[0], float.Parse(arArgs[1], inv)); break;
                    case "key": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), arArgs[0], true), arArgs[1] == "1"); break;
                    case "mouse": Input.SetMouseButton(int.Parse(arArgs[0], inv), arArgs[1] == "1"); break;
                    case "slide": Find(arArgs[0]).GetComponent<Slider>().value = float.Parse(arArgs[1], inv); break;
                    case "joy": Utils.Joystick.Joystick.SetValue(arArgs[0], new Vector3(float.Parse(arArgs[1], inv), float.Parse(arArgs[2], inv), 0)); break;
                    case "place": Console.WriteLine("Placed " + PathTo(Place(arArgs[0], arArgs.Skip(1).ToArray()).transform)); break;
                    case "show": Console.Write(Show(arArgs.Length > 0 ? arArgs[0] : null)); break;
                    case "quit": return false;
                    default: Console.WriteLine("Commands: load <scene> | run <frames> | wait <scene> [frames] | press <object> | click <object> | call <Component>.<Method> [args] | "
                        + "server <reception|game> <Method> [args] | get <Type>.<member>... | axis <name> <value> | key <KeyCode> <0|1> | mouse <button> <0|1> | slide <object> <value> | joy <name> <x> <y> | "
                        + "place <Component> [field=value...] | show [object] | quit"); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            return true;
        }

        /// <summary>
        /// Splits at blanks; "double quotes" keep one argument together.
        /// </summary>
        static string[] Tokens(string strLine)
        {
            var ar = new List<string>();
            var sb = new StringBuilder();
            bool bQuoted = false;
            foreach (char ch in strLine + " ")
            {
                if (ch == '"')
                {
                    bQuoted = !bQuoted;
                }
                else if (char.IsWhiteSpace(ch) && !bQuoted)
                {
                    if (sb.Length > 0)
                    {
                        ar.Add(sb.ToString());
                    }
                    sb.Clear();
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return ar.ToArray();
        }
    }
}
