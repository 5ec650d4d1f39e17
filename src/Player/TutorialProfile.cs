namespace Player
{
    /// <summary>
    /// Which tutorials the player has finished (AccountData.Tutorial).
    /// </summary>
    public class TutorialProfile
    {
        public bool TutorialFinished;
        public bool PvpTutorialFinished;
    }
}
