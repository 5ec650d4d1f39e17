// Stand-in for the Unity engine (UnityEngine.SerializeField, UnityEngine.HideInInspector): inspector attributes the cloner reads.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
