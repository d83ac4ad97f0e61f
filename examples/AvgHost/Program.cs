/*
 * Hosts one start of the project from the command line: the start name and data folder go to
 * Starts.Load, the scene runs once, and then each non-blank line of standard input is echoed and
 * dispatched by Run. The scene runs once more after every command, even a failed one, so each
 * command's effects are applied before the next line is read. Commands name objects by
 * '/'-separated paths that Find resolves over active objects only. Show prints the tree using the
 * same paths, with [k] suffixes, so a printed path can be typed back into a command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using SimpleFileBrowser;
using UnityEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AvgHost
{
    /// <summary>
    /// Does Unity's part for the project: builds a start's scene, runs its frames and passes typed input to it.
    /// Usage: AvgHost START DATA_DIR [PROJECT], then one command a line on standard input (see README.md).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit code 2 means bad arguments; the third argument is optional and becomes "" when
            // absent.
            if (args.Length < 2 || !Starts.names.Contains(args[0]))
            {
                Console.Error.WriteLine($"usage: AvgHost {string.Join("|", Starts.names)} DATA_DIR [PROJECT]");
                return 2;
            }
            Starts.Load(args[0], args[1], args.Length > 2 ? args[2] : "");
            // Passes the same argument that "wait 1" would parse, before any input is read.
            Scene.Run(1);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }
                // The echo keeps each command next to the log and console lines it produces.
                Console.WriteLine("> " + line);
                try
                {
                    // Splitting with a count of 3 keeps every space in the last word: "type
                    // Panel/Name my project" gives ["type", "Panel/Name", "my project"]. A command
                    // missing words[1] throws IndexOutOfRangeException, which is logged below.
                    Run(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e)
                {
                    // Exceptions thrown inside a method called through MethodInfo.Invoke (the
                    // "menu" command) arrive wrapped in TargetInvocationException, so the inner
                    // exception is logged instead.
                    Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
                }
                Scene.Run(1);
            }
            return 0;
        }

        private static void Run(string[] words)
        {
            string rest = words.Length > 2 ? words[2] : "";
            switch (words[0])
            {
                case "click":
                    // A Button takes priority; otherwise every IPointerDownHandler on that same
                    // object (not its children) gets its own new event.
                    var button = Find(words[1]).GetComponent<Button>();
                    if (button != null)
                    {
                        button.onClick.Invoke();
                        break;
                    }
                    Handlers<IPointerDownHandler>(words[1]).ForEach(h => h.OnPointerDown(new PointerEventData()));
                    break;
                case "hover":
                    Handlers<IPointerEnterHandler>(words[1]).ForEach(h => h.OnPointerEnter(new PointerEventData()));
                    break;
                case "leave":
                    Handlers<IPointerExitHandler>(words[1]).ForEach(h => h.OnPointerExit(new PointerEventData()));
                    break;
                case "type":
                    var input = Find(words[1]).GetComponent<InputField>();
                    // The text is set before onEndEdit fires, so listeners that read input.text
                    // see the same value; with no third word both are "".
                    input.text = rest;
                    input.onEndEdit.Invoke(rest);
                    break;
                case "toggle":
                    // Any value other than exactly "on" turns the toggle off.
                    Find(words[1]).GetComponent<Toggle>().isOn = rest == "on";
                    break;
                case "pick":
                    // Everything after the command is split again on spaces, so each word becomes
                    // one absolute file path; a path containing a space becomes two picks.
                    FileBrowser.Pick(string.Join(" ", words.Skip(1)).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToArray());
                    break;
                case "cancel":
                    FileBrowser.HideDialog(true);
                    break;
                case "menu":
                    foreach (MonoBehaviour behaviour in Find(words[1]).GetComponents<MonoBehaviour>())
                    {
                        // Only instance methods whose [ContextMenu] item equals rest exactly are
                        // called, on every MonoBehaviour of the object; methods without the
                        // attribute give null, which never equals rest, and rest is never null.
                        foreach (MethodInfo method in Methods(behaviour).Where(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == rest))
                        {
                            method.Invoke(behaviour, null);
                        }
                    }
                    break;
                case "press":
                    Press(Find(words[1]), rest);
                    break;
                case "set":
                    Set(Find(words[1]), rest.Split(' ', 2));
                    break;
                case "wait":
                    // The invariant culture makes "0.5" parse the same in every locale.
                    Scene.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "show":
                    foreach (GameObject root in Scene.Roots)
                    {
                        Show(root, "", 0);
                    }
                    break;
                default:
                    // An unknown command is logged rather than thrown, and Main still runs a frame
                    // after it.
                    Debug.LogError("unknown command: " + words[0]);
                    break;
            }
        }

        private static IEnumerable<MethodInfo> Methods(object target)
        {
            // Static methods are excluded, since Invoke is called with a behaviour as the target.
            return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        private static List<T> Handlers<T>(string path)
        {
            // Looks only at the components on the object itself; Find throws when the path does
            // not resolve.
            return Find(path).GetComponents<T>().ToList();
        }

        /// <summary>
        /// The inspector's button for an [InvokeButton] method, drawn by the project's inspector editor.
        /// </summary>
        private static void Press(GameObject gameObject, string methodName)
        {
            // Takes the first Editor subclass in AvgMaker's assembly that carries [CustomEditor];
            // First throws if there is none.
            Type editorType = typeof(DRATEREX.Avg.AvgMaker).Assembly.GetTypes().First(t => typeof(Editor).IsAssignableFrom(t) && t.IsDefined(typeof(CustomEditor)));
            CustomEditor customEditor = editorType.GetCustomAttribute<CustomEditor>();
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                Type type = behaviour.GetType();
                // The type must match exactly, or may be a subclass when editorForChildClasses is
                // set; for example, an editor declared for MonoBehaviour with that flag matches
                // every component.
                if (type == customEditor.inspectedType || (customEditor.editorForChildClasses && customEditor.inspectedType.IsAssignableFrom(type)))
                {
                    // Each matching component gets its own new editor instance, with target set
                    // before drawing.
                    var editor = (Editor)Activator.CreateInstance(editorType);
                    editor.target = behaviour;
                    // pressed holds methodName only for this one OnInspectorGUI call and is reset
                    // to null right after it.
                    GUILayout.pressed = methodName;
                    editor.OnInspectorGUI();
                    GUILayout.pressed = null;
                }
            }
        }

        /// <summary>
        /// An inspector edit of a serialized field, then the component's OnValidate.
        /// </summary>
        private static void Set(GameObject gameObject, string[] fieldAndValue)
        {
            // Components are tried in GetComponents order, and only the first one that has the
            // field is changed.
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                FieldInfo field;
                try
                {
                    // An ArgumentException from Starts.Field is taken to mean this component has
                    // no such field.
                    field = Starts.Field(behaviour.GetType(), fieldAndValue[0]);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                string text = fieldAndValue.Length > 1 ? fieldAndValue[1] : "";
                Type type = field.FieldType;
                // A TextAsset is read from the file named by the value, with a leading '@'
                // stripped. Enums are parsed by name, and anything else goes through
                // Convert.ChangeType. For example, "set Maker speed 1.5" gives the pair ["speed",
                // "1.5"], and a float field gets 1.5. An empty value for a number field throws
                // FormatException.
                field.SetValue(behaviour, type == typeof(TextAsset) ? new TextAsset(File.ReadAllText(text.TrimStart('@')))
                    : type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
                // OnValidate runs after the value is stored, as it would after an edit in the
                // inspector.
                behaviour.SendMessage("OnValidate");
                return;
            }
            // Reached only when no component on the object has the field.
            Debug.LogError($"no field {fieldAndValue[0]} on {gameObject.name}");
        }

        /// <summary>
        /// The active object at a '/'-separated path of names, matched from any object down; name[k] is the k-th of same-named siblings.
        /// </summary>
        private static GameObject Find(string path)
        {
            // Every active object is tried as the start of the path, in depth-first order from the
            // active roots, and the first full match wins. For example, "List/Item[1]" can begin
            // at a List object at any depth; its second active child named Item is returned.
            string[] names = path.Split('/');
            foreach (GameObject start in Scene.Roots.Where(o => o.activeSelf).SelectMany(Hierarchy))
            {
                GameObject found = start;
                for (int i = 0; i < names.Length && found != null; i++)
                {
                    IEnumerable<GameObject> candidates = i == 0 ? Siblings(start) : Children(found);
                    // For the first name, mustBe demands that the match is start itself, including
                    // its [k], so each object is tried only as itself and not through a same-named
                    // sibling.
                    found = Pick(candidates, names[i], i == 0 ? start : null);
                }
                if (found != null)
                {
                    return found;
                }
            }
            throw new ArgumentException("no object at " + path);
        }

        private static GameObject Pick(IEnumerable<GameObject> candidates, string name, GameObject mustBe)
        {
            // Without a suffix, k is 0. "Item[2]" gives k = 2 and name "Item", and
            // ElementAtOrDefault yields null when fewer than three match.
            int k = 0;
            if (name.EndsWith("]"))
            {
                k = int.Parse(name.Substring(name.LastIndexOf('[') + 1).TrimEnd(']'));
                name = name.Substring(0, name.LastIndexOf('['));
            }
            GameObject picked = candidates.Where(o => o.name == name).ElementAtOrDefault(k);
            return mustBe == null || picked == mustBe ? picked : null;
        }

        private static IEnumerable<GameObject> Children(GameObject gameObject)
        {
            // Only active children count, in transform order, so the k in [k] skips inactive
            // siblings.
            return Enumerable.Range(0, gameObject.transform.childCount).Select(i => gameObject.transform.GetChild(i).gameObject).Where(o => o.activeSelf);
        }

        private static IEnumerable<GameObject> Siblings(GameObject gameObject)
        {
            // For a root object, its siblings are the active scene roots.
            return gameObject.transform.parent == null ? Scene.Roots.Where(o => o.activeSelf) : Children(gameObject.transform.parent.gameObject);
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject gameObject)
        {
            // Walks the tree depth-first, parent before children, lazily, so Find stops walking at
            // its first match.
            return new[] { gameObject }.Concat(Children(gameObject).SelectMany(Hierarchy));
        }

        private static void Show(GameObject gameObject, string parentPath, int depth)
        {
            // An inactive object hides its whole subtree from the listing.
            if (!gameObject.activeSelf)
            {
                return;
            }
            List<GameObject> same = Siblings(gameObject).Where(o => o.name == gameObject.name).ToList();
            // The [k] suffix appears only when another active sibling shares the name, and k
            // counts among those siblings as Pick does. For example, two active "Item" children
            // print as Item[0] and Item[1].
            string path = parentPath + gameObject.name + (same.Count > 1 ? $"[{same.IndexOf(gameObject)}]" : "");
            var shows = new List<string>();
            foreach (Component component in gameObject.GetComponents<Component>())
            {
                switch (component)
                {
                    case Text text:
                        string color = text.color.ToString();
                        // The color is appended only when its text form differs from white.
                        shows.Add($"\"{text.text}\"" + (color == Color.white.ToString() ? "" : " " + color));
                        break;
                    case InputField input:
                        shows.Add($"[{input.text}]");
                        break;
                    case Toggle toggle:
                        shows.Add(toggle.isOn ? "(on)" : "(off)");
                        break;
                    case RawImage image:
                        // Alpha is formatted with "0.##", so 0.5 prints as "0.5" and 1 as "1".
                        shows.Add($"image {(image.texture == null ? "none" : image.texture.name)} alpha {image.color.a:0.##}");
                        break;
                    case Image image:
                        shows.Add($"image {image.color}");
                        break;
                    case CanvasGroup group:
                        shows.Add($"group alpha {group.alpha:0.##}");
                        break;
                    case Button _:
                        shows.Add("[button]");
                        break;
                }
            }
            // Each line is indented two spaces per depth and shows the object's full path,
            // followed by what its components show.
            Console.WriteLine(new string(' ', depth * 2) + path + (shows.Count > 0 ? "  " + string.Join(" ", shows) : ""));
            foreach (GameObject child in Children(gameObject))
            {
                Show(child, path + "/", depth + 1);
            }
        }
    }
}
