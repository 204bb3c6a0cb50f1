// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): loading a scene
// destroys every object in the scene and runs the builder that the host registered for that name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active;

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string sceneName)
        {
            foreach (GameObject g in Engine.scene.ToArray())
            {
                Object.Destroy(g);
            }
            active = sceneName;
            builders[sceneName]();
        }
    }
}
