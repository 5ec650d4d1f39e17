// Stand-in for the Unity engine (UnityEngine.PrimitiveType): the shapes GameObject.CreatePrimitive makes.
namespace UnityEngine
{
    public enum PrimitiveType
    {
        Cube = 3
    }
}
