using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Host.Scenes;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: the build list, the frame loop at a fixed step and the typed
    /// commands of the start (wait, key, click, drag, type, menu, show ...).
    /// </summary>
    public static class Runner
    {
        public const float Step = 1f / 30f;
        public static bool Ended => EngineLoop.QuitRequested;

        /// <summary>
        /// Registers the scenes in build order, loads index 0 and runs its first frame.
        /// </summary>
        public static void Boot()
        {
            EngineLoop.Reset();
            Layers.Setup();
            Builds.Register();
            // The pointer rests in the middle of the screen, away from the edge-scroll borders.
            Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
            SceneManager.LoadScene(0);
            Frames(1);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n && !Ended; i++)
            {
                EngineLoop.Frame(Step);
            }
        }

        public static void Wait(float seconds)
        {
            Frames((int)Math.Round(seconds / Step));
        }

        /// <summary>
        /// Runs one typed command and returns what it prints.
        /// </summary>
        public static string Exec(string line)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#"))
            {
                return "";
            }
            string rest = line.Trim().Substring(w[0].Length).Trim();
            switch (w[0])
            {
                case "wait": Wait(Num(w[1])); break;
                case "frames": Frames(int.Parse(w[1])); break;
                case "key": Press(Key(w[1])); break;
                case "hold": Input.SetKey(Key(w[1]), true); Frames(1); break;
                case "release": Input.SetKey(Key(w[1]), false); Frames(1); break;
                case "click": return Click(w[1], w.Contains("right"), w.Length > 2 && int.TryParse(w[^1], out int n) ? n : 1);
                case "clickat": return ClickAt(new Vector3(Num(w[1]), 0, Num(w[2])), w.Contains("right")) ? "" : w[1] + " " + w[2] + " is not on screen\n";
                case "drag": PointerInput.Drag(Find(w[1]), Find(w[2])); Frames(1); break;
                case "hover": PointerInput.Enter(Find(w[1])); Frames(1); break;
                case "unhover": PointerInput.Exit(Find(w[1])); Frames(1); break;
                case "type": PointerInput.Type(Find(w[1]), rest.Substring(w[1].Length).Trim()); Frames(1); break;
                case "choose": PointerInput.Choose(Find(w[1]), int.Parse(w[2])); Frames(1); break;
                case "pick": Crosstales.FB.FileBrowser.NextPath = rest; break;
                case "twitch": TwitchConnect.TwitchChat.Receive(w[1], rest.Substring(w[1].Length).Trim()); Frames(1); break;
                case "menu": return Menu(w[1], rest.Substring(w[1].Length).Trim());
                case "show": return Show(w.Length > 1 ? w[1] : null);
                case "quit": Application.Quit(); break;
                default: return "unknown command: " + w[0] + "\n";
            }
            return "";
        }

        static float Num(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static KeyCode Key(string name)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Frames(1);
            Input.SetKey(key, false);
            Frames(1);
        }

        /// <summary>
        /// Finds an active object by its path in the hierarchy, in any loaded scene.
        /// </summary>
        public static GameObject Find(string path)
        {
            GameObject go = path.Contains('[') ? FindIndexed(path) : GameObject.Find(path);
            if (go == null)
            {
                throw new ArgumentException("no active object at " + path);
            }
            return go;
        }

        /// <summary>
        /// A path whose parts may pick among same-named objects: "Decks/DeckRow(Clone)[2]" is the
        /// third active "DeckRow(Clone)" under "Decks".
        /// </summary>
        static GameObject FindIndexed(string path)
        {
            IEnumerable<Transform> level = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                int open = part.IndexOf('[');
                string name = open < 0 ? part : part.Substring(0, open);
                int index = open < 0 ? 0 : int.Parse(part.Substring(open + 1, part.Length - open - 2));
                found = level.Where(t => t.name == name && t.gameObject.activeInHierarchy).Skip(index).FirstOrDefault();
                if (found == null)
                {
                    return null;
                }
                level = found.Cast<Transform>();
            }
            return found.gameObject;
        }

        static string Click(string path, bool right, int count)
        {
            GameObject go = Find(path);
            if (go.GetComponent<RectTransform>() != null)
            {
                PointerInput.Click(go, right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left, count);
                Frames(1);
                return "";
            }
            Collider col = go.GetComponentInChildren<Collider>();
            return ClickAt(col != null ? col.bounds.center : go.transform.position, right) ? "" : path + " is not on screen\n";
        }

        /// <summary>
        /// Aims the mouse at a world point through the main camera and presses a button for one
        /// frame, so the game's own raycasts run; a point the camera does not show is not
        /// clicked (false).
        /// </summary>
        static bool ClickAt(Vector3 point, bool right)
        {
            int button = right ? 1 : 0;
            Camera cam = Camera.main;
            Vector3 screen = cam.WorldToScreenPoint(point);
            if (screen.z <= 0 || !cam.pixelRect.Contains(screen))
            {
                return false;
            }
            Input.SetMousePosition(screen);
            Frames(1);
            Input.SetMouseButton(button, true);
            Frames(1);
            Input.SetMouseButton(button, false);
            Frames(1);
            return true;
        }

        /// <summary>
        /// Runs on an object what the editor's inspector runs: a component's [ContextMenu] item by
        /// its menu name ("Get Costs"), or a public method with one number as an inspector button
        /// passes it ("FateManagerDebug.AddPoints 25").
        /// </summary>
        static string Menu(string path, string item)
        {
            GameObject go = Find(path);
            string[] w = item.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float number = 0;
            bool numbered = w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] p = m.GetParameters();
                    if (numbered ? m.IsPublic && p.Length == 1 && (p[0].ParameterType == typeof(int) || p[0].ParameterType == typeof(float)) && c.GetType().Name + "." + m.Name == w[0]
                        : p.Length == 0 && m.GetCustomAttribute<ContextMenu>()?.menuItem == item)
                    {
                        try
                        {
                            m.Invoke(c, numbered ? new[] { Convert.ChangeType(number, p[0].ParameterType) } : null);
                        }
                        catch (TargetInvocationException e)
                        {
                            EngineLoop.Report(e.InnerException);
                        }
                        Frames(1);
                        return "";
                    }
                }
            }
            return "no menu item " + item + " on " + path + "\n";
        }

        /// <summary>
        /// Lists the active objects under a path (or every root) with their texts and values.
        /// </summary>
        static string Show(string path)
        {
            var sb = new StringBuilder();
            IEnumerable<GameObject> roots = path != null
                ? new[] { Find(path) }
                : UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
            foreach (GameObject root in roots)
            {
                Describe(root.transform, path ?? root.name, sb);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A source's clip, volume, loop and playing state (a source with neither clip nor sound
        /// is left out), and the volume its mixer group's mixer holds ("MusicVolume" for the
        /// group "Music") once one is set.
        /// </summary>
        static string Sound(AudioSource audio)
        {
            string s = "clip=" + (audio.clip != null ? "\"" + audio.clip.name + "\"" : "none")
                + " volume=" + audio.volume.ToString("0.###", CultureInfo.InvariantCulture) + " loop=" + audio.loop + " playing=" + audio.isPlaying;
            AudioMixerGroup group = audio.outputAudioMixerGroup;
            if (group != null && group.audioMixer != null && group.audioMixer.GetFloat(group.name + "Volume", out float db))
            {
                s += " " + group.name + "Volume=" + db.ToString("0.##", CultureInfo.InvariantCulture) + "dB";
            }
            return s;
        }

        static void Describe(Transform t, string path, StringBuilder sb)
        {
            var values = new List<string>();
            foreach (Component c in t.GetComponents<Component>())
            {
                switch (c)
                {
                    case TMP_Text tmp: values.Add("\"" + tmp.text + "\""); break;
                    case Text text: values.Add("\"" + text.text + "\""); break;
                    case InputField input: values.Add("input=\"" + input.text + "\""); break;
                    case Slider slider: values.Add("value=" + slider.value.ToString(CultureInfo.InvariantCulture)); break;
                    case Toggle toggle: values.Add("on=" + toggle.isOn); break;
                    case TMP_Dropdown dd: values.Add("choice=" + dd.value); break;
                    case Button button: values.Add(button.interactable ? "button" : "button(off)"); break;
                    case AudioSource audio when audio.clip != null || audio.isPlaying: values.Add(Sound(audio)); break;
                }
            }
            sb.Append(path);
            if (values.Count > 0)
            {
                sb.Append(" : ").Append(string.Join(" ", values));
            }
            sb.Append('\n');
            foreach (Transform child in t)
            {
                if (child.gameObject.activeSelf)
                {
                    Describe(child, path + "/" + child.name, sb);
                }
            }
        }
    }
}
