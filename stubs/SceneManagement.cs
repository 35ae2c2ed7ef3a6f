// Stand-in for the engine's scene management (UnityEngine.SceneManagement): nothing the game calls, only the namespace.
namespace UnityEngine.SceneManagement {
    public static class SceneManager {
    }
}
