// Stand-in for UnityEngine.SceneManagement and AsyncOperation: not the engine; only what this game calls.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>
        /// The mode is ignored, whereas Unity honors it.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Engine.RequestLoad(sceneBuildIndex);
    }
}
