// Stand-in for Unity's SceneManager: a load asked for in a frame happens at that frame's end,
// with the scene that the host registered under that index.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
    }
}
