// Stand-in for the Unity engine: the driver, i.e. the user's input and screen (one command per line of standard input).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class Driver
	{
		static void Out(string line) => Console.Out.WriteLine(line);

		// applies one command; returns the number of frames to run after it
		internal static int Execute(string line, out bool quit)
		{
			quit = false;
			string rest;
			string cmd = FirstToken(line, out rest);
			try
			{
				switch (cmd.ToLowerInvariant())
				{
					case "call": return Call(rest);
					case "click": return Click(Unquote(rest));
					case "type": return TypeText(rest);
					case "key": return Key(rest);
					case "mouse": return Mouse(rest);
					case "drag": return Drag(rest);
					case "scroll": Input.DriverScroll(ParseFloat(Unquote(rest))); return 2;
					case "send": return Send(rest);
					case "broadcast": return BroadcastEvent(rest);
					case "file": FileBrowser.DriverAnswer(Unquote(rest)); return 1;
					case "vr": return Vr(rest);
					case "vraxis": return VrAxis(rest);
					case "vrpose": return VrPose(rest);
					case "wait": return Wait(rest);
					case "show": Show(Unquote(rest)); return 1;
					case "quit":
					case "exit":
						quit = true;
						return 0;
					default:
						Out("unknown command: " + cmd);
						return 1;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
				return 1;
			}
		}

		#region Parsing

		static string FirstToken(string s, out string rest)
		{
			List<string> t = Tokens(s, 1, out rest);
			return t.Count > 0 ? t[0] : "";
		}

		// splits off up to max tokens (double quotes group words); rest is what follows
		static List<string> Tokens(string s, int max, out string rest)
		{
			List<string> list = new List<string>();
			int i = 0;
			while (list.Count < max)
			{
				while (i < s.Length && char.IsWhiteSpace(s[i]))
					i++;
				if (i >= s.Length)
					break;
				StringBuilder sb = new StringBuilder();
				if (s[i] == '"')
				{
					i++;
					while (i < s.Length && s[i] != '"')
					{
						if (s[i] == '\\' && i + 1 < s.Length && (s[i + 1] == '"' || s[i + 1] == '\\'))
							i++;
						sb.Append(s[i]);
						i++;
					}
					i++;
				}
				else
				{
					while (i < s.Length && !char.IsWhiteSpace(s[i]))
						sb.Append(s[i++]);
				}
				list.Add(sb.ToString());
			}
			rest = i < s.Length ? s.Substring(i).Trim() : "";
			return list;
		}

		static List<string> AllTokens(string s) => Tokens(s, int.MaxValue, out _);

		static string Unquote(string s)
		{
			s = (s ?? "").Trim();
			if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
				return s.Substring(1, s.Length - 2);
			return s;
		}

		static float ParseFloat(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

		internal static object ConvertArg(string s, Type t, out bool ok)
		{
			ok = true;
			Type u = Nullable.GetUnderlyingType(t);
			if (u != null)
			{
				if (s == null || s == "null")
					return null;
				t = u;
			}
			try
			{
				if (t == typeof(string) || t == typeof(object))
					return s;
				if (t.IsEnum)
				{
					if (Enum.TryParse(t, s, true, out object e))
						return e;
					ok = false;
					return null;
				}
				if (t == typeof(bool))
				{
					if (s == "1") return true;
					if (s == "0") return false;
					return bool.Parse(s);
				}
				if (t == typeof(char))
					return s[0];
				if (t.IsPrimitive || t == typeof(decimal))
					return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
				// a scene object is given by its path
				if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				{
					GameObject go = GameObject.Find(s);
					object found = go == null || t == typeof(GameObject) ? go : go.GetComponent(t);
					ok = found != null;
					return found;
				}
			}
			catch (Exception)
			{
			}
			ok = false;
			return null;
		}

		#endregion

		#region Commands

		static bool TypeMatches(Type t, string name)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.Name == name || t.FullName == name)
					return true;
			return false;
		}

		// call [<path>/]<Component>.<Method> [args]
		static int Call(string rest)
		{
			string target = FirstToken(rest, out string argText);
			int dot = target.LastIndexOf('.');
			if (dot <= 0)
			{
				Out("call: expected <Component>.<Method>");
				return 1;
			}
			string typeName = target.Substring(0, dot);
			string methodName = target.Substring(dot + 1);
			List<string> args = AllTokens(argText);
			bool quoted = argText.IndexOf('"') >= 0;

			// <path>/<Component>: the component on that object
			int slash = typeName.LastIndexOf('/');
			GameObject at = slash > 0 ? GameObject.Find(typeName.Substring(0, slash)) : null;
			typeName = typeName.Substring(slash + 1);
			Component found = null;
			foreach (GameObject go in Engine.AllSceneObjects(false))
			{
				if (slash > 0 && go != at)
					continue;
				foreach (Component c in go.m_components)
					if (!c.m_destroyed && TypeMatches(c.GetType(), typeName))
					{
						found = c;
						break;
					}
				if (found != null)
					break;
			}
			if (found == null)
			{
				Out("call: no active component " + typeName);
				return 1;
			}
			foreach (MethodInfo m in found.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
			{
				if (m.Name != methodName || m.IsGenericMethodDefinition)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				List<string> a = args;
				if (ps.Length == 1 && ps[0].ParameterType == typeof(string) && args.Count > 1 && !quoted)
					a = new List<string> { argText };
				int required = 0;
				foreach (ParameterInfo p in ps)
					if (!p.IsOptional)
						required++;
				if (a.Count < required || a.Count > ps.Length)
					continue;
				object[] values = new object[ps.Length];
				bool ok = true;
				for (int i = 0; i < ps.Length && ok; i++)
				{
					if (i < a.Count)
						values[i] = ConvertArg(a[i], ps[i].ParameterType, out ok);
					else
						values[i] = ps[i].DefaultValue;
				}
				if (!ok)
					continue;
				object r = m.Invoke(m.IsStatic ? null : found, values);
				Out("called " + found.GetType().Name + "." + methodName + (m.ReturnType == typeof(void) ? "" : " = " + (r == null ? "null" : Convert.ToString(r, CultureInfo.InvariantCulture))));
				return 1;
			}
			Out("call: no public method " + typeName + "." + methodName + " taking " + args.Count + " argument(s) of those values");
			return 1;
		}

		// the components under the pointer that take its enter and exit (the windows that hold the last clicked control)
		static List<Component> s_pointerOver = new List<Component>();

		// moves the pointer over that object and the objects above it (null: outside every window)
		static void PointerOver(GameObject go)
		{
			List<Component> over = new List<Component>();
			for (Transform t = go?.transform; t != null; t = t.parent)
				over.AddRange(t.gameObject.m_components.FindAll(c => !c.m_destroyed && c is EventSystems.IPointerEnterHandler));
			EventSystems.PointerEventData data = new EventSystems.PointerEventData(EventSystems.EventSystem.current);
			foreach (Component c in s_pointerOver)
				if (!c.m_destroyed && !over.Contains(c) && c is EventSystems.IPointerExitHandler exit)
					exit.OnPointerExit(data);
			foreach (Component c in over)
				if (!s_pointerOver.Contains(c))
					((EventSystems.IPointerEnterHandler)c).OnPointerEnter(data);
			s_pointerOver = over;
		}

		// click <path>
		static int Click(string path)
		{
			GameObject go = GameObject.Find(path);
			if (go == null)
			{
				Out("click: no active object " + path);
				return 1;
			}
			PointerOver(go);
			foreach (Component c in go.m_components.ToArray())
				if (!c.m_destroyed && c.DriverClick())
				{
					// the press selects the control, as Unity's pointer down does
					if (c is UI.Selectable && EventSystems.EventSystem.current != null)
						EventSystems.EventSystem.current.SetSelectedGameObject(go);
					Out("clicked " + path);
					return 1;
				}
			Out("click: nothing to click at " + path);
			return 1;
		}

		// type <path> <text>
		static int TypeText(string rest)
		{
			string path = FirstToken(rest, out string text);
			text = Unquote(text);
			GameObject go = GameObject.Find(path);
			if (go == null)
			{
				Out("type: no active object " + path);
				return 1;
			}
			foreach (Component c in go.m_components.ToArray())
				if (!c.m_destroyed && c.DriverType(text))
				{
					Out("typed into " + path);
					return 1;
				}
			Out("type: no input field at " + path);
			return 1;
		}

		// key <KeyCode> [down|up]: down this frame, up the next; or held down until `key <KeyCode> up`
		static int Key(string rest)
		{
			List<string> t = AllTokens(rest);
			string name = Unquote(rest);
			string state = null;
			// a held key ends in down or up, unless that is the end of the key's name (page down)
			if (t.Count > 1 && (t[t.Count - 1] == "down" || t[t.Count - 1] == "up") && !IsKeyName(name))
			{
				state = t[t.Count - 1];
				name = string.Join(" ", t.GetRange(0, t.Count - 1));
			}
			Input.DriverKey(KeyOf(name), state);
			return state == null ? 2 : 1;
		}

		static KeyCode KeyOf(string name)
		{
			KeyCode k;
			if (!Enum.TryParse(name, true, out k) || int.TryParse(name, out _))
				k = Input.KeyFromName(name);
			return k;
		}

		static bool IsKeyName(string name)
		{
			try
			{
				KeyOf(name);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		// mouse <x> <y> [left|right|middle]
		static int Mouse(string rest)
		{
			List<string> t = AllTokens(rest);
			if (t.Count < 2)
			{
				Out("mouse: expected <x> <y> [left|right]");
				return 1;
			}
			int button = 0;
			if (t.Count > 2)
			{
				switch (t[2].ToLowerInvariant())
				{
					case "right": button = 1; break;
					case "middle": button = 2; break;
					case "none": button = -1; break;
					default: button = 0; break;
				}
			}
			PointerOver(null);
			Input.DriverMouse(ParseFloat(t[0]), ParseFloat(t[1]), button);
			return Input.ClickFrames + 1;
		}

		// drag <x0> <y0> <x1> <y1> [left|right|middle]: pressed at the first point, moved over a few frames, released at the second
		static int Drag(string rest)
		{
			List<string> t = AllTokens(rest);
			if (t.Count < 4)
			{
				Out("drag: expected <x0> <y0> <x1> <y1> [left|right|middle]");
				return 1;
			}
			int button = t.Count > 4 ? Array.IndexOf(new[] { "left", "right", "middle" }, t[4].ToLowerInvariant()) : 0;
			return Input.DriverDrag(new Vector2(ParseFloat(t[0]), ParseFloat(t[1])), new Vector2(ParseFloat(t[2]), ParseFloat(t[3])), Math.Max(0, button));
		}

		// send <GameObject> <Method> [arg]
		static int Send(string rest)
		{
			List<string> t = Tokens(rest, 2, out string arg);
			if (t.Count < 2)
			{
				Out("send: expected <GameObject> <Method> [arg]");
				return 1;
			}
			GameObject go = GameObject.Find(t[0]);
			if (go == null)
			{
				Out("send: no active object " + t[0]);
				return 1;
			}
			arg = Unquote(arg);
			go.SendMessage(t[1], arg.Length == 0 ? null : arg, SendMessageOptions.RequireReceiver);
			Out("sent " + t[1] + " to " + t[0]);
			return 1;
		}

		// broadcast <event> [arg]: a button of the missing scene that broadcasts a Messenger event
		static int BroadcastEvent(string rest)
		{
			string name = FirstToken(rest, out string arg);
			arg = Unquote(arg);
			if (arg.Length == 0)
				Messenger.Broadcast(name);
			else
				Messenger.Broadcast<string>(name, arg);
			Out("broadcast " + name);
			return 1;
		}

		// vr <Left|Right> <button> [down|up]
		static int Vr(string rest)
		{
			List<string> t = AllTokens(rest);
			if (t.Count < 2)
			{
				Out("vr: expected <Left|Right> <button> [down|up]");
				return 1;
			}
			string hand = Hand(t[0]);
			string state = t.Count > 2 ? t[2].ToLowerInvariant() : null;
			DriverState.DriverButton(hand, t[1], state);
			return state == null ? 2 : 1;
		}

		static string Hand(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1).ToLowerInvariant();

		// vraxis <Left|Right> <x> <y>
		static int VrAxis(string rest)
		{
			List<string> t = AllTokens(rest);
			if (t.Count < 3)
			{
				Out("vraxis: expected <Left|Right> <x> <y>");
				return 1;
			}
			DriverState.DriverAxis(Hand(t[0]), new Vector2(ParseFloat(t[1]), ParseFloat(t[2])));
			return 1;
		}

		// vrpose <Head|Left|Right> <x> <y> <z> [<yaw> <pitch> [<roll>]]
		static int VrPose(string rest)
		{
			List<string> t = AllTokens(rest);
			if (t.Count < 4)
			{
				Out("vrpose: expected <Head|Left|Right> <x> <y> <z> [<yaw> <pitch> [<roll>]]");
				return 1;
			}
			Vector3? angles = t.Count > 5 ? new Vector3(ParseFloat(t[5]), ParseFloat(t[4]), t.Count > 6 ? ParseFloat(t[6]) : 0f) : null;
			if (!DriverState.DriverPose(Hand(t[0]), new Vector3(ParseFloat(t[1]), ParseFloat(t[2]), ParseFloat(t[3])), angles))
				Out("vrpose: no tracked " + t[0]);
			return 1;
		}

		// wait <seconds>
		static int Wait(string rest)
		{
			float seconds = ParseFloat(Unquote(rest));
			return Math.Max(1, (int)Math.Round(seconds * 60.0));
		}

		// show [path]: the active hierarchy with what the components show
		static void Show(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				foreach (GameObject root in Engine.s_roots.ToArray())
					if (!root.m_destroyed && root.m_activeSelf)
						ShowTree(root, 0);
				return;
			}
			GameObject go = GameObject.Find(path);
			if (go == null)
			{
				Out("show: no active object " + path);
				return;
			}
			ShowTree(go, 0);
		}

		static void ShowTree(GameObject go, int indent)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(' ', indent * 2).Append(go.name);
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed)
					continue;
				string s;
				try
				{
					s = c.DriverShow();
				}
				catch (Exception e)
				{
					s = "<" + e.GetType().Name + ">";
				}
				if (!string.IsNullOrEmpty(s))
					sb.Append("  ").Append(s);
			}
			Out(sb.ToString());
			foreach (Transform t in go.m_transform.m_children.ToArray())
				if (!t.m_gameObject.m_destroyed && t.m_gameObject.m_activeSelf)
					ShowTree(t.m_gameObject, indent + 1);
		}

		#endregion
	}
}
