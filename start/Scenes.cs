// The host's part of the scenes: Unity scenes are not written, so each scene the game loads is registered here with the
// root objects it held (entry point, canvas, board). Shared with the tests.
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public const string Title = "Title";
    public const string Game = "TestGame1";
    public const string TalkTest = "TalkTest";

    public static void Register()
    {
        SceneManager.RegisterScene(Title, () =>
        {
            Canvas();
            new GameObject("TitleEntryPoint").AddComponent<TitleEntryPoint>();
        });
        SceneManager.RegisterScene(Game, () =>
        {
            // The board comes first: Map.Instance is set in its Start, before the entry point's Start shows the main panel.
            Board(Object.Instantiate(Resources.Load<GameObject>("Scenes/Board")).GetComponent<Map>());
            Canvas().AddComponent<UIControl>();
            new GameObject("TestGame1EntryPoint").AddComponent<TestGame1EntryPoint>();
        });
        SceneManager.RegisterScene(TalkTest, () =>
        {
            Canvas();
            new GameObject("TalkTestEntryPoint").AddComponent<TalkTestEntryPoint>();
        });
    }

    // The scene's wiring between parts of the board that are not parent and child: the leader walks among the blocks
    // (under the generator), the camera is moved by its root and seen by the spell-item area.
    private static void Board(Map map)
    {
        map.LeaderRole = map.Generator.GetComponentInChildren<LeaderRoleControl>(true);
        map.GameCamera = map.CameraRoot.GetComponentInChildren<Camera>(true);
        map.SpellItemArea.TargetCamera = map.GameCamera;
    }

    private static GameObject Canvas()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasControl>();
        return canvas;
    }
}
