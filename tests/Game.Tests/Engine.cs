using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine and the game keep their state in statics, as in Unity: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Engine
    {
        // PlayerPrefs and saved files of the tests go to a folder of their own.
        public static void FreshPlayer()
        {
            // A new, unique folder on every call, so PlayerPrefs and saves of an earlier test are
            // never read; the folder is not deleted here.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        }

        // The game keeps state in statics (singletons, queues, first-entry flags); a new process starts them afresh. The
        // values after the game's static constructors ran are kept once, and every game puts them back.
        private static List<KeyValuePair<FieldInfo, object>> s_statics;

        public static void FreshStatics()
        {
            // The snapshot is taken on the first call only; every later call just restores it.
            if (s_statics == null)
            {
                s_statics = new List<KeyValuePair<FieldInfo, object>>();
                // Open generic types are skipped, since their static fields can't be read without
                // type arguments.
                Type[] types = typeof(Currency).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition).ToArray();
                foreach (Type type in types)
                {
                    // Static constructors are run first, so the kept values are what they set; one
                    // that throws doesn't stop the rest.
                    try { RuntimeHelpers.RunClassConstructor(type.TypeHandle); } catch (TypeInitializationException) { }
                }
                foreach (FieldInfo field in types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                {
                    // Constants have no storage and can't be set.
                    if (!field.IsLiteral)
                        s_statics.Add(new KeyValuePair<FieldInfo, object>(field, Keep(field.GetValue(null))));
                }
            }
            foreach (KeyValuePair<FieldInfo, object> kept in s_statics)
            {
                object now = kept.Key.GetValue(null);
                // Collections are refilled in place rather than replaced, so references the game
                // already holds keep working, and readonly fields get their contents back too. A
                // collection field that is now null is left null; other readonly fields are never
                // set.
                if (kept.Value is Contents contents && now != null)
                    contents.PutBack(now);
                else if (!kept.Key.IsInitOnly && !(kept.Value is Contents))
                    kept.Key.SetValue(null, kept.Value);
            }
        }

        // What a collection held: lists and dictionaries get their items back, other collections (queues, sets) are emptied.
        private sealed class Contents
        {
            public List<object> Items = new List<object>();
            public List<DictionaryEntry> Entries = new List<DictionaryEntry>();

            public void PutBack(object collection)
            {
                // Arrays are kept as the same reference (see Keep) and left as they are here.
                if (collection is Array)
                    return;
                if (collection is IDictionary map)
                {
                    map.Clear();
                    // Entries go back in the order they were enumerated when kept.
                    Entries.ForEach(x => map.Add(x.Key, x.Value));
                }
                else if (collection is IList list)
                {
                    list.Clear();
                    Items.ForEach(x => list.Add(x));
                }
                else if (Items.Count == 0)
                {
                    // A queue or set is only emptied when it was empty when kept; one that held
                    // items is left as it is, and a type without a parameterless Clear is left
                    // too.
                    collection.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(collection, null);
                }
            }
        }

        private static object Keep(object value)
        {
            // Strings are enumerable but are kept as values, like anything that is not a
            // collection.
            if (value is string || !(value is IEnumerable) || value is Array)
                return value;
            var contents = new Contents();
            if (value is IDictionary map)
            {
                foreach (DictionaryEntry entry in map)
                    contents.Entries.Add(entry);
            }
            else
            {
                foreach (object item in (IEnumerable)value)
                    contents.Items.Add(item);
            }
            return contents;
        }

        // Runs frames until the condition holds, as the host's frame loop would (at most the given game seconds).
        public static void RunUntil(Func<bool> condition, float seconds = 30f)
        {
            // The condition is checked before every frame, so one that already holds runs no
            // frame; t counts game time, not wall time.
            for (float t = 0f; t < seconds && !condition(); t += EngineLoop.FrameStep)
            {
                EngineLoop.RunFrame();
            }
        }
    }

    // A server that answers every route with the same JSON, for the error paths.
    public sealed class FixedAnswerServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _answer;

        public FixedAnswerServer(string answer)
        {
            _answer = answer;
            int port = FreePort();
            Address = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Address + "/");
            _listener.Start();
            // A background thread, so a server left open never keeps the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Address { get; private set; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = _listener.GetContext();
                    // Every request, whatever its method or path, gets the same body with the
                    // default status 200.
                    byte[] body = Encoding.UTF8.GetBytes(_answer);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (HttpListenerException)
                {
                    // Stopping the listener ends the wait in GetContext with this exception, which
                    // ends the thread.
                    return;
                }
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 makes the OS pick a free port; it is released again, so the
            // listener can take it.
            var socket = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
