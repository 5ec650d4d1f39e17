// Stand-in for the Unity engine (UnityEngine.SystemLanguage): the language this machine reports.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10
    }
}
