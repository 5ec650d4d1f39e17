namespace SyreVik.Util
{
    /// <summary>
    /// A debug menu drawn with IMGUI by the GUIMenuManager while it is selected.
    /// </summary>
    public class BaseGUIMenu
    {
        public string Name { get; private set; }

        public BaseGUIMenu(string inName)
        {
            Name = inName;
        }

        public virtual void OnGUI()
        {
        }
    }
}
