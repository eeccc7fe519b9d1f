// Stand-in for the Unity engine: the player loop, time, application, screen, input, and the
// console that stands for the screen and keyboard (the visible UI text is printed; typed lines
// press keys and click buttons).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static readonly ConcurrentQueue<string> s_Lines = new ConcurrentQueue<string>();
        static double s_LastFrameTime;
        static string s_LastScreen;
        static GameObject s_Hovered;
        internal static bool s_QuitRequested;

        /// <summary>Whether Application.Quit was called; the player loop then ends.</summary>
        public static bool quitRequested => s_QuitRequested;

        internal static double now => s_Clock.Elapsed.TotalSeconds;

        /// <summary>Prints the visible text whenever it changes (for a person at the console).</summary>
        public static bool printScreen { get; set; }

        /// <summary>Runs one frame: input, Start and Update, coroutines, LateUpdate, the layout and graphic rebuild, then destruction.</summary>
        public static void Frame()
        {
            double time = now;
            Time.deltaTime = (float)(s_LastFrameTime == 0 ? 0 : time - s_LastFrameTime);
            s_LastFrameTime = time;
            Time.frameCount++;
            Input.BeginFrame();
            while (s_Lines.TryDequeue(out var line)) Interpret(line);

            var behaviours = Behaviours();
            foreach (var behaviour in behaviours.Where(b => !b.m_Started))
            {
                if (!behaviour.isActiveAndEnabled) continue;
                behaviour.m_Started = true;
                Messages.Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours) if (behaviour.isActiveAndEnabled && behaviour.m_Started) Messages.Send(behaviour, "Update");
            foreach (var behaviour in behaviours) if (behaviour.gameObject.activeInHierarchy && !behaviour.m_Destroyed) behaviour.StepCoroutines();
            foreach (var behaviour in behaviours) if (behaviour.isActiveAndEnabled && behaviour.m_Started) Messages.Send(behaviour, "LateUpdate");

            CanvasUpdate.Rebuild();
            Scene.DestroyPending();
            if (printScreen) PrintScreenIfChanged();
        }

        /// <summary>The behaviours in the scene, ordered by [DefaultExecutionOrder] then hierarchy.</summary>
        static List<MonoBehaviour> Behaviours() => Scene.AllGameObjects()
            .Where(g => g.activeInHierarchy)
            .SelectMany(g => g.m_Components.OfType<MonoBehaviour>())
            .Select((b, i) => (b, i))
            .OrderBy(p => p.b.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0)
            .ThenBy(p => p.i)
            .Select(p => p.b)
            .ToList();

        /// <summary>Runs frames at the frame rate until Application.Quit, then quits.</summary>
        public static void Run(int framesPerSecond = 60)
        {
            // Scripts keep tasks waiting on the thread pool; a pool as small as the machine's
            // cores would leave new tasks queued behind them.
            ThreadPool.GetMinThreads(out int workers, out int completionPorts);
            ThreadPool.SetMinThreads(Math.Max(workers, 16), completionPorts);
            var thread = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) s_Lines.Enqueue(line);
            }) { IsBackground = true };
            thread.Start();
            while (!s_QuitRequested)
            {
                double start = now;
                Frame();
                int wait = (int)((1.0 / framesPerSecond - (now - start)) * 1000);
                if (wait > 0) Thread.Sleep(wait);
            }
            Quit();
        }

        /// <summary>Ends the application: OnApplicationQuit, quitting, then every object is destroyed.</summary>
        public static void Quit()
        {
            foreach (var behaviour in Behaviours()) Messages.Send(behaviour, "OnApplicationQuit");
            Application.RaiseQuitting();
            Scene.Clear();
        }

        /// <summary>Queues a typed line, as if a person had typed it.</summary>
        public static void Type(string line) => s_Lines.Enqueue(line);

        /// <summary>
        /// A key name presses that key for one frame; "click NAME" clicks the button or toggle of
        /// the active object NAME; "hover NAME" moves the pointer onto it; "choose NAME OPTION"
        /// picks a dropdown's option; "screen" prints the visible text.
        /// </summary>
        static void Interpret(string line)
        {
            line = line.Trim();
            if (line.Length == 0) return;
            var words = line.Split(new[] { ' ' }, 2);
            var command = words[0].ToLowerInvariant();
            var argument = words.Length > 1 ? words[1] : null;
            if (command == "screen")
            {
                Console.WriteLine(ScreenText());
            }
            else if (command == "click" && argument != null)
            {
                var target = Scene.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == argument);
                var selectable = target?.GetComponent<Selectable>();
                if (selectable is Button button) button.onClick.Invoke();
                else if (selectable is Toggle toggle) toggle.isOn = !toggle.isOn;
                else Console.WriteLine($"Nothing to click named \"{argument}\".");
            }
            else if (command == "hover" && argument != null)
            {
                var target = Scene.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == argument);
                var eventData = new EventSystems.PointerEventData();
                foreach (var handler in s_Hovered?.GetComponents<EventSystems.IPointerExitHandler>() ?? new EventSystems.IPointerExitHandler[0]) handler.OnPointerExit(eventData);
                s_Hovered = target;
                foreach (var handler in target?.GetComponents<EventSystems.IPointerEnterHandler>() ?? new EventSystems.IPointerEnterHandler[0]) handler.OnPointerEnter(eventData);
            }
            else if (command == "choose" && argument != null)
            {
                var dropdown = Scene.AllGameObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Dropdown>()).FirstOrDefault(d => d != null && argument.StartsWith(d.name + " "));
                var option = dropdown == null ? -1 : dropdown.options.FindIndex(o => o.text == argument.Substring(dropdown.name.Length + 1));
                if (option >= 0) dropdown.value = option;
                else Console.WriteLine($"No dropdown option \"{argument}\".");
            }
            else if (!Input.Press(line))
            {
                Console.WriteLine($"Unknown key or command \"{line}\". Type a key name (H, F11, Escape), click NAME, hover NAME, choose NAME OPTION or screen.");
            }
        }

        static readonly System.Text.RegularExpressions.Regex s_Tags = new System.Text.RegularExpressions.Regex("<[^>]+>");

        /// <summary>
        /// The window's mode, then the text of every active Text and TMP_Text in hierarchy order, as
        /// drawn: rich-text tags are dropped, text under a fully faded canvas group is not seen, and
        /// text under a canvas group that is not interactable is greyed.
        /// </summary>
        public static string ScreenText()
        {
            var lines = new List<string> { $"[{Application.productName}: {(Screen.fullScreen ? "full screen" : "window")} {Screen.width}x{Screen.height}]" };
            Transform lastParent = null;
            foreach (var component in Scene.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components))
            {
                var text = component is Text uiText && uiText.enabled ? uiText.text : component is TMPro.TMP_Text tmp && tmp.enabled ? tmp.text : null;
                if (string.IsNullOrWhiteSpace(text)) continue;
                var groups = component.GetComponentsInParents<CanvasGroup>();
                if (groups.Any(g => g.alpha <= 0)) continue;
                var greyed = groups.Any(g => !g.interactable);
                text = s_Tags.Replace(text, "");
                // A pair of texts under one parent, such as a label and its value, share a line.
                if (lastParent != null && component.transform.parent == lastParent && lastParent.GetComponentsInChildren<Text>().Length == 2)
                {
                    lines[lines.Count - 1] += "  " + text;
                }
                else
                {
                    lines.Add((greyed ? "(greyed) " : "") + text);
                }
                lastParent = component.transform.parent;
            }
            return string.Join(Environment.NewLine, lines);
        }

        static double s_LastPrint;

        /// <summary>How often the screen may be printed again, in seconds.</summary>
        public static double printInterval { get; set; } = 0.5;

        static void PrintScreenIfChanged()
        {
            if (now - s_LastPrint < printInterval) return;
            var screen = ScreenText();
            if (screen == s_LastScreen) return;
            s_LastScreen = screen;
            s_LastPrint = now;
            Console.WriteLine("----------------------------------------");
            Console.WriteLine(screen);
        }

        /// <summary>Closes the scene and resets the time and input, for a fresh start.</summary>
        public static void Reset()
        {
            Scene.Clear();
            while (s_Lines.TryDequeue(out _)) { }
            s_QuitRequested = false;
            s_LastScreen = null;
            Time.frameCount = 0;
            Input.BeginFrame();
        }
    }
}

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float time => (float)StandIn.Player.now;
        public static double realtimeSinceStartupAsDouble => StandIn.Player.now;
    }

    public static class Application
    {
        public static event Action quitting;
        public static bool isPlaying => true;
        public static string companyName { get; set; } = "Valvalix";
        public static string productName { get; set; } = "Device Dashboard";
        public static string version { get; set; } = "1.0.0";
        public static string persistentDataPath => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), companyName, productName);

        public static void Quit() => StandIn.Player.s_QuitRequested = true;

        internal static void RaiseQuitting() => quitting?.Invoke();
    }

    public struct DisplayInfo
    {
        public int width;
        public int height;
        public string name;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        public static DisplayInfo mainWindowDisplayInfo => new DisplayInfo { width = 1920, height = 1080, name = "Display 1" };

        public static void GetDisplayLayout(List<DisplayInfo> displayLayout)
        {
            displayLayout.Clear();
            displayLayout.Add(mainWindowDisplayInfo);
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => s_Pressed.Contains(key);

        internal static void BeginFrame() => s_Pressed.Clear();

        /// <summary>Presses the named key for this frame; false for a name that is no key.</summary>
        internal static bool Press(string name)
        {
            if (string.Equals(name, "Esc", StringComparison.OrdinalIgnoreCase)) name = "Escape";
            if (!Enum.TryParse(name, true, out KeyCode key) || key == KeyCode.None) return false;
            s_Pressed.Add(key);
            return true;
        }
    }
}
