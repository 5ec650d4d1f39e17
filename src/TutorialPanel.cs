using SyreVik.UUI;

// 新手教學面板：戰鬥中檢查教學是否進行中（BaseFightBehavior.CheckTurtorial）
public class TutorialPanel : BaseUiPanel
{
}
