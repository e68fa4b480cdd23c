// Stand-in for Unity's SceneManager: a scene is built by the builder that the host registered under
// its name; a load takes effect at the start of the next frame, as in Unity. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, bool unload)> sPending = new List<(string, LoadSceneMode, AsyncOperation, bool)>();
        static readonly List<string> sLoaded = new List<string>();

        /// <summary>The host registers the code that builds a scene, as the editor would hold it.</summary>
        public static void Register(string name, Action build) { sBuilders[name] = build; }

        internal static void Reset() { sPending.Clear(); sLoaded.Clear(); }

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode) { sPending.Add((name, mode, new AsyncOperation(), false)); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            sPending.Add((name, mode, op, false));
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            sPending.Add((name, LoadSceneMode.Additive, op, true));
            return op;
        }


        internal static void RunPending()
        {
            // Each queued operation finishes within this one pass, so its isDone turns true at
            // once; Unity's asynchronous loads can take several frames.
            for (int n = sPending.Count; n > 0 && sPending.Count > 0; n--)
            {
                var p = sPending[0];
                sPending.RemoveAt(0);
                if (p.unload)
                {
                    Engine.UnloadScene(p.name);
                    sLoaded.Remove(p.name);
                }
                else
                {
                    if (!sBuilders.TryGetValue(p.name, out Action build))
                    {
                        Debug.LogError("Scene '" + p.name + "' couldn't be loaded because it has not been added to the build settings");
                        p.op.isDone = true;
                        continue;
                    }
                    if (p.mode == LoadSceneMode.Single)
                    {
                        Engine.UnloadAllBut(Engine.DontDestroyScene);
                        sLoaded.Clear();
                        Engine.ActiveScene = p.name;
                        Time.LevelLoaded();
                    }
                    sLoaded.Add(p.name);
                    Engine.BuildScene(p.name, build);
                }
                p.op.isDone = true;
            }
        }
    }
}
