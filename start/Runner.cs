using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixberex;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Start
{
    /// <summary>
    /// Boots the game as the engine would, then runs the typed commands of the README's command table
    /// ("Start"), one a line, printing the game's log and the answers.
    /// </summary>
    public class Runner
    {
        private const float FRAME = 1f / 45f;

        private readonly TextWriter m_Output;

        public Runner(string dataFolder, TextWriter output)
        {
            // Numbers print and parse the same on every machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            m_Output = output;
            EngineHost.Output = output;
            EngineHost.DataPath = dataFolder;

            Prefabs.RegisterAll();
            Scene.BuildGame();
            // One second of frames takes the game from AppLoader to the main menu.
            Run(1f);
        }

        /// <summary>
        /// The player leaves: the app loses focus and pauses, as a phone sends it to the background.
        /// </summary>
        public void Quit()
        {
            EngineHost.SendApplicationMessage("OnApplicationFocus", false);
            EngineHost.SendApplicationMessage("OnApplicationPause", true);
            Run(FRAME);
        }

        public void Execute(string commandLine)
        {
            string[] words = commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return;
            m_Output.WriteLine("> " + string.Join(" ", words));
            string command = words[0];
            string[] args = words.Skip(1).ToArray();
            int needed = command == "drag" ? 4 : "wait key hit enter open".Split(' ').Contains(command) ? 1 : 0;
            if (args.Length < needed)
            {
                m_Output.WriteLine(command + " needs " + needed + " argument" + (needed > 1 ? "s" : ""));
                return;
            }
            try
            {
                Run(command, args);
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                m_Output.WriteLine("error: " + inner.GetType().Name + ": " + inner.Message);
            }
        }

        private void Run(string command, string[] args)
        {
            switch (command)
            {
                case "tap":
                case "toggle":
                    Widget(command == "toggle", args);
                    return;
                case "drag":
                    float[] p = args.Select(float.Parse).ToArray();
                    Drag(new Vector3(p[0], p[1], 0f), new Vector3(p[2], p[3], 0f));
                    return;
                case "wait":
                    Run(float.Parse(args[0]));
                    return;
                case "key":
                    EngineHost.PressKey(Enum.Parse<KeyCode>(args[0], true));
                    break;
                case "hit":
                case "enter":
                    if (!Touch(command == "hit", args[0]))
                        return;
                    break;
                case "pause":
                case "resume":
                    EngineHost.SendApplicationMessage("OnApplicationPause", command == "pause");
                    break;
                case "blur":
                case "focus":
                    EngineHost.SendApplicationMessage("OnApplicationFocus", command == "focus");
                    break;
                case "open":
                    if (!Open(args[0], args.Skip(1).ToArray()))
                        return;
                    break;
                case "screen":
                    Screen();
                    return;
                case "state":
                    State();
                    return;
                case "demo":
                    Scene.BuildDemo();
                    m_Output.WriteLine("demo: Mover, Sucker, Stopper");
                    break;
                default:
                    m_Output.WriteLine("unknown command: " + command);
                    return;
            }
            Run(FRAME);
        }

        /// <summary>
        /// Runs frames for that many seconds (at least one).
        /// </summary>
        private void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FRAME));
            for (int i = 0; i < frames; i++)
                EngineHost.Step(FRAME);
        }

        /// <summary>
        /// Touch down, move in five steps, release: a frame a step.
        /// </summary>
        private void Drag(Vector3 from, Vector3 to)
        {
            for (int i = 0; i <= 5; i++)
            {
                EngineHost.SetMouse(Vector3.Lerp(from, to, i / 5f), true);
                EngineHost.Step(FRAME);
            }
            EngineHost.SetMouse(to, false);
            EngineHost.Step(FRAME);
        }

        /// <summary>
        /// `tap PANEL FIELD` / `toggle PANEL FIELD on|off` on an open panel, as a finger would: a hidden
        /// or disabled widget is not pressed. FIELD is a dotted path of fields and indexes; an index picks
        /// an array element or the INDEX-th active list cell: `tap MainPanel 2.m_BtnAd`,
        /// `tap SignPanel m_Signs.0.m_GetButton`.
        /// </summary>
        private void Widget(bool isToggle, string[] args)
        {
            string state = isToggle && args.Length > 0 ? args[args.Length - 1] : null;
            string[] path = string.Join(".", isToggle ? args.Take(args.Length - 1) : args).Split('.', StringSplitOptions.RemoveEmptyEntries);
            if (path.Length < 2 || (isToggle && state != "on" && state != "off"))
            {
                m_Output.WriteLine(isToggle ? "usage: toggle PANEL FIELD on|off" : "usage: tap PANEL FIELD");
                return;
            }
            object value = OpenPanels().FirstOrDefault(x => x.name == path[0] || x.GetType().Name == path[0]);
            if (value == null)
                m_Output.WriteLine("no open panel " + path[0]);
            for (int i = 1; i < path.Length && value != null; i++)
                value = Member(value, path[i]);
            if (value == null)
                return;

            string name = string.Join(".", path);
            Selectable widget = value is GameObject go ? go.GetComponent<Selectable>() : value as Selectable;
            if (isToggle ? !(widget is Toggle) : !(widget is Button))
                m_Output.WriteLine("no " + (isToggle ? "toggle " : "button ") + name);
            else if (!widget.gameObject.activeInHierarchy || !widget.interactable)
                m_Output.WriteLine(name + (widget.interactable ? " is hidden" : " is disabled"));
            else
            {
                if (isToggle)
                    ((Toggle)widget).isOn = state == "on";
                else
                    ((Button)widget).onClick.Invoke();
                Run(FRAME);
            }
        }

        /// <summary>
        /// One step of a widget path: a field, an array or list element, or a list cell. Says what is
        /// missing and gives null.
        /// </summary>
        private object Member(object owner, string part)
        {
            object value = null;
            int index;
            bool isIndex = int.TryParse(part, out index);
            if (isIndex)
            {
                IList items = owner as IList ?? (owner as Component)?.GetComponentsInChildren<UListItemView>();
                if (items != null && index >= 0 && index < items.Count)
                    value = items[index];
            }
            else
            {
                FieldInfo field = Prefabs.FindField(owner.GetType(), part);
                value = field?.GetValue(owner);
            }
            if (value == null || (value is Object obj && obj == null))
            {
                m_Output.WriteLine("no " + (isIndex ? "item " : "field ") + part + " in " + owner.GetType().Name);
                return null;
            }
            return value;
        }

        /// <summary>
        /// The open panels, top first.
        /// </summary>
        private static List<AbstractPanel> OpenPanels()
        {
            List<AbstractPanel> panels = TMonoSingleton<UIMgr>.S.GetOpenPanels();
            panels.Reverse();
            return panels;
        }

        /// <summary>
        /// The ball's contact with the scene object NAME: OnCollisionEnter after a head-on bounce
        /// (`hit`), or OnTriggerEnter with the ball's collider (`enter`). The ball is the game's, else
        /// the demo's mover.
        /// </summary>
        private bool Touch(bool isHit, string name)
        {
            List<GameObject> objects = EngineHost.SceneObjects.Where(x => x.activeInHierarchy).ToList();
            GameObject target = objects.LastOrDefault(x => x.name.Replace("(Clone)", "") == name);
            BallBase ballBase = TSingleton<LevelMgr>.S.BallBase;
            GameObject ball = ballBase != null ? ballBase.gameObject : objects.LastOrDefault(x => x.name == "Mover");
            if (target == null || ball == null)
            {
                m_Output.WriteLine(target == null ? "no object " + name : "no ball");
                return false;
            }
            if (isHit)
            {
                Rigidbody body = ball.GetComponent<Rigidbody>();
                Vector3 impulse = Vector3.zero;
                if (body != null && !body.isKinematic)
                {
                    impulse = -2f * body.mass * body.velocity;
                    body.velocity = -body.velocity;
                }
                Vector3 point = (ball.transform.position + target.transform.position) / 2f;
                target.SendMessage("OnCollisionEnter", new Collision(ball, point, impulse), SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                target.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
            }
            return true;
        }

        /// <summary>
        /// `open ID ARGS…`: UIMgr opens the panel of a UIID or EngineUI name, the args as strings.
        /// </summary>
        private bool Open(string name, string[] args)
        {
            UIID id;
            EngineUI engineId;
            if (Enum.TryParse(name, out id) && Enum.IsDefined(id))
                TMonoSingleton<UIMgr>.S.OpenPanel(id, null, args);
            else if (Enum.TryParse(name, out engineId) && Enum.IsDefined(engineId))
                TMonoSingleton<UIMgr>.S.OpenPanel(engineId, null, args);
            else
            {
                m_Output.WriteLine("no panel id " + name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The text picture: each open panel, top first, with its visible texts, buttons and toggles.
        /// </summary>
        private void Screen()
        {
            List<AbstractPanel> panels = OpenPanels();
            if (panels.Count == 0)
                m_Output.WriteLine("(no panels)");
            foreach (AbstractPanel panel in panels)
            {
                m_Output.WriteLine("[" + panel.name + "]");
                Widgets(panel.transform, "  ");
            }
        }

        private void Widgets(Transform root, string indent)
        {
            int cell = 0;
            for (int i = 0; i < root.childCount; i++)
            {
                Transform child = root.GetChild(i);
                // Hidden or shrunk to nothing: not seen.
                if (!child.gameObject.activeSelf || child.localScale.x == 0f)
                    continue;
                string name = child.name;
                string inner = indent;
                Text text = child.GetComponent<Text>();
                Button button = child.GetComponent<Button>();
                Toggle toggle = child.GetComponent<Toggle>();
                // A list cell, or an array element that is no widget (a sign slot, a life marker), heads its part.
                if (child.GetComponent<UListItemView>() != null || (name.Contains('[') && child.GetComponent<Graphic>() == null && button == null && toggle == null))
                {
                    m_Output.WriteLine(indent + (child.GetComponent<UListItemView>() != null ? "cell " + cell++ : name));
                    inner = indent + "  ";
                }
                // A label the code never fills shows its name only (its art text is blank).
                if (text != null && text.color.a > 0f)
                    m_Output.WriteLine(indent + "text " + name + (string.IsNullOrEmpty(text.text) ? "" : ": " + text.text));
                if (button != null)
                    m_Output.WriteLine(indent + "button " + name + (button.interactable ? "" : " (disabled)"));
                if (toggle != null)
                    m_Output.WriteLine(indent + "toggle " + name + (toggle.isOn ? " on" : " off"));
                Widgets(child, inner);
            }
        }

        private void State()
        {
            GameData data = DataClassHandler<GameData>.data;
            LevelMgr level = TSingleton<LevelMgr>.S;
            m_Output.WriteLine(string.Format("grade {0} progress {1} health {2} coins {3} gems {4} chances {5} ball {6}",
                data.levelData.GetCurGrade(), level.levelProgress, level.ballHealth, data.GetCoins(), data.GetGems(),
                data.wheelData.chance, data.ballData.ballId));
            GameObject mover = GameObject.Find("Mover");
            if (mover != null)
                m_Output.WriteLine("demo mover at " + mover.transform.position);
        }
    }
}
