// Registers the scenes that the game loads by name, and the prefabs, as the editor's build would
// hold them.
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void Register()
    {
        Prefabs.Register();
        SceneManager.Register("Main", MainScene.Build);
        SceneManager.Register("GamePVPMobile", GameScene.Build);
        SceneManager.Register("Arena01_Env", () => GameScene.Environment("Arena01"));
        SceneManager.Register("Arena01", () => GameScene.Arena("Arena01"));
        SceneManager.Register("Arena02_Env", () => GameScene.Environment("Arena02"));
        SceneManager.Register("Arena02", () => GameScene.Arena("Arena02"));
    }
}
