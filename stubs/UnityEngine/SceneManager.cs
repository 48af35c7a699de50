// Stand-in for Unity's engine: scene loading. Not Unity: the host sets the build list and lays
// out each scene as code.
using System;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
    public int buildIndex { get; internal set; }
}

/// <summary>
/// Loads are done at the end of the frame. The host sets the build list and lays out scenes.
/// </summary>
public static class SceneManager
{
    public static string[] scenesInBuild = { };
    public static Action<string> layout;
    private static Scene active;
    private static int pending = -1;

    public static int sceneCountInBuildSettings => scenesInBuild.Length;
    public static Scene GetActiveScene() => active;
    public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
    public static void LoadScene(string sceneName) => pending = Array.IndexOf(scenesInBuild, sceneName);

    internal static void LoadPending()
    {
        if (pending < 0)
        {
            return;
        }
        active = new Scene { name = scenesInBuild[pending], buildIndex = pending };
        pending = -1;
        Host.Load(() => layout(active.name));
    }
}
