// Host program: does what the Unity player does for this game — runs the frame loop and feeds it typed input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Host
{
	public static class Program
	{
		/// <summary>
		/// Filled by the background reader thread and drained by the main loop between frames. This
		/// queue is the only hand-off between the two threads.
		/// </summary>
		static ConcurrentQueue<string> s_lines = new ConcurrentQueue<string>();
		/// <summary>
		/// Set by the reader once stdin ends. It is volatile so the main loop sees the change
		/// without a lock. EOF, an empty queue and an expired wait together end the run.
		/// </summary>
		static volatile bool s_bEof;
		/// <summary>
		/// Clock time in seconds before which no further command runs; only "wait" sets it.
		/// </summary>
		static double s_fWaitUntil;
		static Stopwatch s_clock = Stopwatch.StartNew();
		/// <summary>
		/// Last pointer position, kept between "press", "drag" and "release" so that a release and
		/// its pointer event reuse it.
		/// </summary>
		static Vector2 s_mouse;

		public static int Main(string[] args)
		{
			// Level and resource builders are registered before the first level is loaded by name.
			Scenes.Register();
			Thread reader = new Thread(ReadInput);
			reader.IsBackground = true;
			reader.Start();

			EngineHost.LoadLevelNow("Start");
			double fNext = s_clock.Elapsed.TotalSeconds;
			while (!EngineHost.QuitRequested)
			{
				try
				{
					// An exception from a frame is logged and the loop goes on, so one failing
					// script does not end the run.
					EngineHost.Step();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError(e.ToString());
				}

				string line;
				bool bQuit = false;
				// Commands run only after any pending wait has elapsed. Several can run in one
				// frame, and "quit" stops the drain at once.
				while (!bQuit && Now() >= s_fWaitUntil && s_lines.TryDequeue(out line))
				{
					bQuit = !Execute(line);
				}
				// The loop ends on quit, or once input is at EOF, everything queued has run and
				// the last wait has passed, so a trailing "wait" still gets its frames.
				if (bQuit || (s_bEof && s_lines.IsEmpty && Now() >= s_fWaitUntil))
				{
					break;
				}

				// fNext advances by one frame length per loop, about 0.0333 s at the default 30
				// fps. Sleeping to that absolute time keeps the average rate steady when a frame
				// runs short.
				int iFps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
				fNext += 1.0 / iFps;
				double fSleep = fNext - Now();
				if (fSleep > 0)
				{
					Thread.Sleep((int)(fSleep * 1000));
				}
				else
				{
					// After a late frame the schedule restarts from now instead of catching up
					// with back-to-back frames.
					fNext = Now();
				}
			}
			Console.Out.Flush();
			return 0;
		}

		static double Now()
		{
			return s_clock.Elapsed.TotalSeconds;
		}

		static void ReadInput()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				s_lines.Enqueue(line);
			}
			s_bEof = true;
		}

		/// <summary>
		/// Returns false only for "quit". Blank lines and lines starting with # are skipped without
		/// echo. Other lines are echoed with "&gt; ", and any exception is reported as "command
		/// failed" instead of stopping the run.
		/// </summary>
		static bool Execute(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return true;
			}
			Console.WriteLine("> " + line);
			// Splits into at most three words: the command, the first argument and the untouched
			// rest. So "type login a b" keeps "a b" as the text.
			string[] w = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (w[0])
				{
				case "wait":
					// The wait is relative to now: "wait 1.5" holds commands for 1.5 s of clock
					// time while frames keep running.
					s_fWaitUntil = Now() + double.Parse(w[1], CultureInfo.InvariantCulture);
					break;
				case "type":
					Find(w[1]).GetComponent<InputField>().text = w.Length > 2 ? w[2] : "";
					break;
				case "click":
					// w[2] is the method name, optionally followed after its first space by one
					// argument: "click x SetLevel 3" calls SetLevel with "3".
					Click(Find(w[1]), w[2].Split(' ')[0], w[2].IndexOf(' ') > 0 ? w[2].Substring(w[2].IndexOf(' ') + 1) : null);
					break;
				case "key":
					// Key names are matched against KeyCode without regard to case.
					Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					break;
				case "press":
					// Form is press NAME X Y, so both coordinates sit in the rest word.
					string[] xy = w[2].Split(' ');
					s_mouse = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
					Input.SetMouse(s_mouse, true, false);
					Find(w[1]).GetComponent<Selectable>().OnPointerDown(Pointer());
					break;
				case "drag":
					// drag X Y only moves the held pointer; no object receives an event.
					s_mouse = new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
					Input.SetMouse(s_mouse, true, false);
					break;
				case "release":
					// Releases at the last pressed or dragged position.
					Input.SetMouse(s_mouse, false, false);
					Find(w[1]).GetComponent<Selectable>().OnPointerUp(Pointer());
					break;
				case "show":
					foreach (GameObject go in EngineHost.SceneObjects)
					{
						if (go.transform.parent == null)
						{
							Show(go.transform, "");
						}
					}
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("unknown command: " + w[0]);
					break;
				}
			}
			catch (Exception e)
			{
				// Reflection wraps errors thrown by invoked methods, so the inner message is shown
				// when there is one.
				Console.WriteLine("command failed: " + line + ": " + (e.InnerException ?? e).Message);
			}
			return true;
		}

		// NAME or NAME#N: the Nth scene object of that name
		static GameObject Find(string name)
		{
			// Only a # after the first character splits the name; without one the first match
			// wins. iNth counts down on each match, so "btn#2" returns the second "btn" in
			// SceneObjects order.
			int iSharp = name.LastIndexOf('#');
			int iNth = iSharp > 0 ? int.Parse(name.Substring(iSharp + 1)) : 1;
			string strName = iSharp > 0 ? name.Substring(0, iSharp) : name;
			foreach (GameObject go in EngineHost.SceneObjects)
			{
				if (go.name == strName && --iNth == 0)
				{
					return go;
				}
			}
			throw new ArgumentException("no object " + name);
		}

		static PointerEventData Pointer()
		{
			// The pointer id -1 is the left mouse button in the UI event system; the position is
			// the last press or drag.
			PointerEventData data = new PointerEventData(null);
			data.position = s_mouse;
			data.pointerId = -1;
			return data;
		}

		/// <summary>
		/// "onClick" fires the Button's listeners. Any other name is looked up among the public
		/// instance methods of the object's MonoBehaviours. The first method with that name taking
		/// no parameter (no arg) or one parameter (with arg) is called, with the text converted to
		/// that parameter's type.
		/// </summary>
		static void Click(GameObject go, string method, string arg)
		{
			if (method == "onClick")
			{
				go.GetComponent<Button>().onClick.Invoke();
				return;
			}
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == method && ps.Length == (arg == null ? 0 : 1))
					{
						object[] a = arg == null ? null : new object[] { Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
						m.Invoke(mb, a);
						return;
					}
				}
			}
			throw new ArgumentException("no method " + method + " on " + go.name);
		}

		/// <summary>
		/// Inactive objects and their whole subtree are skipped, because activeSelf is checked
		/// before recursing. Each printed line adds a Text's string, an InputField value in
		/// brackets, a fill amount other than 1 (e.g. fill=0.25) and the world position of item
		/// views.
		/// </summary>
		static void Show(Transform t, string indent)
		{
			if (!t.gameObject.activeSelf)
			{
				return;
			}
			string s = indent + t.name;
			Text text = t.GetComponent<Text>();
			if (text != null)
			{
				s += " \"" + text.text + "\"";
			}
			InputField field = t.GetComponent<InputField>();
			if (field != null)
			{
				s += " [" + field.text + "]";
			}
			Image img = t.GetComponent<Image>();
			if (img != null && img.fillAmount != 1f)
			{
				s += " fill=" + img.fillAmount.ToString("0.##", CultureInfo.InvariantCulture);
			}
			if (t.GetComponent<MMO.Client.Unity.Items.ItemView>() != null)
			{
				Vector3 p = t.position;
				s += string.Format(CultureInfo.InvariantCulture, " at ({0:0.#}, {1:0.#}, {2:0.#})", p.x, p.y, p.z);
			}
			Console.WriteLine(s);
			for (int i = 0; i < t.childCount; ++i)
			{
				Show(t.GetChild(i), indent + "  ");
			}
		}
	}
}
