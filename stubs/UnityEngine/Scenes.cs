// Stand-in for the Unity engine: loading a scene. Unity's scene files are not here: the host registers a builder a
// scene name, which makes that scene's objects in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static List<AsyncOperation> loading = new List<AsyncOperation>();

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation { scene = sceneName };
            loading.Add(operation);
            return operation;
        }

        // at the end of each frame: the load goes on to 0.9 and waits there until the scene may be activated,
        // then the old scene's objects are destroyed and the new scene is built
        internal static void tick()
        {
            foreach (var operation in loading.ToList())
            {
                operation.progress = Math.Min(0.9f, operation.progress + 0.1f);
                if (operation.progress < 0.9f || !operation.allowSceneActivation) continue;
                foreach (var g in GameObject.scene.ToList()) Object.Destroy(g);
                builders[operation.scene]();
                operation.progress = 1;
                operation.isDone = true;
                loading.Remove(operation);
            }
        }
    }
}
