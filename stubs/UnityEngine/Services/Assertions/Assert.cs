// Stand-in for the Unity engine (UnityEngine.Assertions): the game imports the namespace but calls nothing in it.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
