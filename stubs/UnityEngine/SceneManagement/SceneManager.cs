// Stand-in for Unity's SceneManager: a scene has no content here; a load destroys what is not kept, makes the
// scene active, tells the behaviours (OnLevelWasLoaded) and logs the load.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "" };

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            var op = new AsyncOperation();
            Frames.AtNextFrame(() => Activate(sceneName, op));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Frames.AtNextFrame(() => Progress(sceneName, op));
            return op;
        }

        // An asynchronous load is read in one frame, then waits at 0.9 until activation is allowed.
        static void Progress(string sceneName, AsyncOperation op)
        {
            op.progress = 0.9f;
            if (op.allowSceneActivation)
                Activate(sceneName, op);
            else
                Frames.AtNextFrame(() => Progress(sceneName, op));
        }

        static void Activate(string sceneName, AsyncOperation op)
        {
            foreach (GameObject go in GameObject.all.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                Object.DestroyImmediate(go);
            active = new Scene { name = sceneName };
            Debug.Log("SceneManager: loaded scene '" + sceneName + "' (no scene content in the stand-in)");
            op.Finish();
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
                            Lifecycle.Call(mb, "OnLevelWasLoaded", 0);
        }
    }
}
