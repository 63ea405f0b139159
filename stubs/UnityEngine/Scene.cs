// Stand-in for the Unity engine: scene management (UnityEngine.SceneManagement). Scenes are the
// build callbacks the host registers with Engine.RegisterScene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly int _buildIndex;
        private readonly string _name;

        internal Scene(int buildIndex, string name)
        {
            _buildIndex = buildIndex;
            _name = name;
        }

        public int buildIndex
        {
            get { return _buildIndex; }
        }

        public string name
        {
            get { return _name; }
        }

        public GameObject[] GetRootGameObjects()
        {
            // The Scene's own build index is not passed on, so every Scene value returns the same
            // roots from Engine.RootObjects(), unlike Unity, where each scene returns only its own
            // root objects.
            List<GameObject> roots = Engine.RootObjects();
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        /// <summary>Replaces the scene at the end of the current frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestLoad(sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            int index = Engine.SceneIndex(sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.RequestLoad(index);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Engine._activeSceneIndex, Engine._activeSceneName);
        }
    }
}
