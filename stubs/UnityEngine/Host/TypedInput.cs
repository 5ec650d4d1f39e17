// Part of the Unity engine stand-in: the host's typed input, which stands for the player's touches and the engine's
// animation events (shared DESIGN.md, "The start"). One line at a time:
//   Type.Method [arg ...]  calls that public method on the active component of that type (a prefab button or animation event;
//                          with no public one, a private method of that name, as an animation event may call);
//                          an argument is a string or number, or Type#n for the n-th active component of that type (0-based)
//   type Type#n text...    types the text into the InputField of that component's GameObject (Type#n alone: the newest)
//   tap X Y                taps the board at world point X, Y
//   drag A B               drags component A onto component B (Type#n each) through their EventSystems handlers
//   gui Label              presses that IMGUI button
//   gui #n text            types text into the n-th IMGUI text field drawn (0-based)
//   wait S                 runs S seconds of frames
//   screen                 prints the open panels and the text of their active Text components
// After each line but wait, one second of frames runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class TypedInput
    {
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Execute(line);
            }
        }

        public static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            Console.WriteLine("> " + line);
            List<string> words = Split(line);
            try
            {
                switch (words[0])
                {
                    case "wait":
                        EngineLoop.RunSeconds(Number(words[1]));
                        return;
                    case "screen":
                        PrintScreen();
                        return;
                    case "tap":
                        Input.Tap(new Vector3(Number(words[1]), Number(words[2]), 0f));
                        break;
                    case "gui":
                        if (words.Count > 1 && words[1].StartsWith("#"))
                            GUI.Type(int.Parse(words[1].Substring(1)), string.Join(" ", words.Skip(2)));
                        else
                            GUI.Press(line.Substring(3).Trim());
                        break;
                    case "drag":
                        Drag(Find(words[1]), Find(words[2]));
                        break;
                    case "type":
                        TypeText(Find(words[1]), string.Join(" ", words.Skip(2)));
                        break;
                    default:
                        Call(words[0], words.Skip(1).ToList());
                        break;
                }
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("input error: " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("input error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
            EngineLoop.RunSeconds(1f);
        }

        // The live, active components of a type (by its name or a base type's name), oldest first.
        public static List<MonoBehaviour> Active(string typeName)
        {
            return MonoBehaviour.s_all.Where(b => b._active && IsA(b.GetType(), typeName)).ToList();
        }

        private static bool IsA(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Name == name)
                    return true;
            }
            return false;
        }

        private static MonoBehaviour Find(string reference)
        {
            string[] parts = reference.Split('#');
            List<MonoBehaviour> found = Active(parts[0]);
            int n = parts.Length > 1 ? int.Parse(parts[1]) : found.Count - 1;
            if (n < 0 || n >= found.Count)
                throw new ArgumentException("no active " + reference + " (" + found.Count + " active)");
            return found[n];
        }

        private static void Call(string target, List<string> args)
        {
            int dot = target.LastIndexOf('.');
            if (dot < 0)
                throw new ArgumentException("unknown input: " + target);
            MonoBehaviour component = Find(target.Substring(0, dot));
            string methodName = target.Substring(dot + 1);
            MethodInfo method = FindMethod(component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance), methodName, args.Count)
                ?? FindMethod(component.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly), methodName, args.Count);
            if (method == null)
                throw new ArgumentException(component.GetType().Name + " has no public " + methodName + " taking " + args.Count + " argument(s)");
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = i < args.Count ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            }
            method.Invoke(component, values);
        }

        private static MethodInfo FindMethod(MethodInfo[] methods, string name, int argCount)
        {
            return methods.Where(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= argCount && m.GetParameters().Length >= argCount)
                .OrderBy(m => m.GetParameters().Length)
                .FirstOrDefault();
        }

        // The player's typing into an input field: InputField.text is set, as the field's own editing would.
        private static void TypeText(MonoBehaviour target, string text)
        {
            InputField field = target as InputField ?? target.GetComponent<InputField>();
            if (field == null)
                throw new ArgumentException(target.GetType().Name + " has no InputField");
            field.text = text;
        }

        private static object Convert(string text, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type))
                return Find(text);
            if (type == typeof(GameObject))
                return Find(text).gameObject;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(string) || type == typeof(object))
                return text;
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static void Drag(MonoBehaviour from, MonoBehaviour to)
        {
            PointerEventData data = new PointerEventData();
            data.pointerDrag = from.gameObject;
            data.position = to.transform.position;
            foreach (IBeginDragHandler h in from.GetComponents<IBeginDragHandler>())
                h.OnBeginDrag(data);
            // as in Unity, drag and end drag go to pointerDrag, which a begin-drag handler may have changed
            GameObject dragged = data.pointerDrag != null ? data.pointerDrag : from.gameObject;
            foreach (IDragHandler h in dragged.GetComponents<IDragHandler>())
                h.OnDrag(data);
            // Only the target's own object gets the drop; Unity also looks up its parents for a
            // drop handler.
            foreach (IDropHandler h in to.GetComponents<IDropHandler>())
                h.OnDrop(data);
            foreach (IEndDragHandler h in dragged.GetComponents<IEndDragHandler>())
                h.OnEndDrag(data);
        }

        // The open panels are the active children of each canvas root.
        public static void PrintScreen()
        {
            foreach (GameObject root in GameObject.s_all.Where(g => !g.IsTemplate && g.transform.parent == null && g.activeSelf && g.GetComponent<Canvas>() != null).ToList())
            {
                foreach (Transform panel in root.transform)
                {
                    if (!panel.gameObject.activeSelf)
                        continue;
                    Console.WriteLine("[" + panel.name + "]");
                    foreach (Text text in panel.GetComponentsInChildren<Text>())
                    {
                        if (text.enabled && !string.IsNullOrEmpty(text.text))
                            Console.WriteLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
                    }
                }
            }
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i]))
                {
                    i++;
                    continue;
                }
                if (line[i] == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    if (end < 0)
                        end = line.Length;
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                int start = i;
                while (i < line.Length && !char.IsWhiteSpace(line[i]))
                    i++;
                words.Add(line.Substring(start, i - start));
            }
            return words;
        }
    }
}
