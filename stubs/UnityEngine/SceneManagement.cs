// Stand-in for the Unity engine: scene loading, with the host building each scene's objects.
using System;

namespace UnityEngine.SceneManagement
{
    /// <summary>Loads a scene: the current objects are destroyed at the end of the frame, then the host builds the new ones.</summary>
    public static class SceneManager
    {
        /// <summary>Set by the host: builds the objects of the scene with the given build index.</summary>
        public static Action<int> SceneBuilder { get; set; }

        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Object.Destroy(go);
                }
            }
            PlayerLoop.sceneToLoad = sceneBuildIndex;
        }
    }
}
