// Stand-in for the Unity engine's scene management: loading a scene asks the host to build it again.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => true;
        public bool IsValid() => name != null;
        public GameObject[] GetRootGameObjects() => Engine.SceneObjects().Where(g => g.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        // Host-facing: the scenes in the build, in build-index order.
        public static readonly List<string> scenesInBuild = new List<string>();
        static Scene active;

        internal static void SetActive(string name)
        {
            if (!scenesInBuild.Contains(name)) scenesInBuild.Add(name);
            active = new Scene { name = name, buildIndex = scenesInBuild.IndexOf(name) };
        }

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(scenesInBuild[sceneBuildIndex]);
    }
}
