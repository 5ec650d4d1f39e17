/*
 * Routes the game's sound calls to the AudioPlayer framework. Effects play on a channel, channel 0
 * unless one is given, and the music calls pass straight through to the player's music controls.
 */
using SyreVik.Framework;

/// <summary>
/// The game's sound calls, played through the AudioPlayer.
/// </summary>
public static class UISound
{
    // Channel names used by some callers; each is the channel the same sounds use elsewhere.
    public const int PlayerSkillSound = 5;
    public const int SoundEffects = 11;

    /// <summary>
    /// The nested classes hold more channel constants for callers, and several of them share the
    /// value 5.
    /// </summary>
    public static class ID
    {
        public const int GAME = 34;
    }

    public static class Type
    {
        public const int SystemMsg = 3;
    }

    public static class ESoundType
    {
        public const int SKILL = 5;
    }

    public static class SoundType
    {
        public const int BattleUI = 5;
        public const int GameUI = 5;
    }

    private const int DefaultChannel = 0;

    public static void Play(string inName)
    {
        // Button and ButtonBack both come through here, so UI click sounds play on the default
        // channel.
        Play(DefaultChannel, inName);
    }

    public static void Play(int inChannel, string inName)
    {
        GameManager.GetFramework<AudioPlayer>().PlayAudio(inChannel, inName);
    }

    public static void Button()
    {
        Play("button");
    }

    public static void ButtonBack()
    {
        Play("button_back");
    }

    public static void StartBGM(string inName, bool inLoop)
    {
        GameManager.GetFramework<AudioPlayer>().PlayMusic(inName, inLoop);
    }

    public static void StopBGM()
    {
        GameManager.GetFramework<AudioPlayer>().StopMusic();
    }

    public static void FadeInBGM(string inName)
    {
        GameManager.GetFramework<AudioPlayer>().FadeInMusic(inName);
    }

    public static void SetMusicVolume(float inVolume)
    {
        // Sets the player's music volume property directly, with no clamping done here.
        GameManager.GetFramework<AudioPlayer>().MusicVolume = inVolume;
    }
}
