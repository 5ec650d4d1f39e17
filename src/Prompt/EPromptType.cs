/*
 * Kinds of prompt notices, from QuestComplete at 0 to DailyLogin at 4.
 */
namespace Prompt
{
    public enum EPromptType
    {
        QuestComplete,
        QuestUpdate,
        NewMail,
        HeroUpdate,
        DailyLogin,
    };
}
