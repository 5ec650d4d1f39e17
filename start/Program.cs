// The start: the engine's part of the game. Registers the scenes, loads the title scene (or the one named on the command
// line), runs its first frames, then reads typed input (see stubs/UnityEngine/Host/TypedInput.cs) until the end of input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : Scenes.Title);
        EngineLoop.RunSeconds(1f);
        TypedInput.Run(Console.In);
    }
}
