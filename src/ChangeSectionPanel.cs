/*
 * Plays the transition when the party moves through a portal into the next section of the map.
 * ChangeSection shows the panel and starts ProcessChangeSection. That coroutine fills in the stage
 * and section names, waits for the panel's "in" animation, slides the leader off along x and
 * rebuilds the map with Map.ResetToPattern. It then plays "out" and the map's jumping animation
 * while the leader and partners ride along with it. At the end it returns the leader to its
 * earlier local position, re-enables control, hides the panel and notifies GameManager.
 */
using UnityEngine;
using System.Collections;
using SyreVik.UUI;
using UnityEngine.UI;
using GameStage;
using SyreVik.Util;
using SyreVik.Framework;

public class ChangeSectionPanel : BaseUiPanel
{
    public Text StageName;

    public Text SectionName;

    public Animator Animator;

    public Block PortalBlock;

    public static void ChangeSection(Block inBlock)
    {
        var changeSection = CanvasControl.Instance.ShowPanel<ChangeSectionPanel>("UIPrefabs/Changestage");
        // A repeat call for the portal already being handled is ignored. PortalBlock is set when
        // the coroutine starts and cleared only at its end.
        if (changeSection.PortalBlock == inBlock)
        {
            return;
        }
        changeSection.StartCoroutine(changeSection.ProcessChangeSection(inBlock));
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// 要等待主角跑步動作播放到最後一幀
    /// 黑屏動畫播放完後,取得主角身上跳跳器的動畫
    /// 播放
    /// 等待動畫播放完
    /// 主角原來的區塊位置重新放回來,刪除跳板器動畫
    /// 執行跳轉地形
    /// 地形跳轉後才顯示地形
    /// 遊戲開始繼續
    /// </summary>
    public IEnumerator ProcessChangeSection(Block inBlock)
    {
        Debug.Log("ProcessChangeSection");

        PortalBlock = inBlock;
        this.StageName.text = Map.Instance.StageTableDatas.StageName;
        this.SectionName.text = Map.Instance.GetNextSectionName(inBlock);
        // Saved so the leader can be put back on this spot after the run-off and the jump have
        // moved it.
        Vector3 theRoleOldPosition = GameStage.GameStageManager.Instance.LeaderRole.RoleBoneAnimation.transform.localPosition;
        int theAnimationHash = Animator.StringToHash("Base Layer.in");
        // Polls the base layer until the "in" state is current, so the run animation starts only
        // once the panel's cover animation has begun.
        while (Animator.GetCurrentAnimatorStateInfo(0).nameHash != theAnimationHash)
        {
            yield return new WaitForEndOfFrame();
        }
        GameStage.GameStageManager.Instance.LeaderRole.Play("run");
        foreach (PartnerRoleControl partner in GameStage.GameStageManager.Instance.GameStage.PartnerRoles)
        {
            if (partner != null)
            {
                partner.Play("run");
            }
        }
        // normalizedTime reaches 1 when one pass of the state has played. Until then the leader
        // moves along +x at 300 units per second, about 5 units a frame at 60 frames per second.
        while (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            GameStage.GameStageManager.Instance.LeaderRole.RoleBoneAnimation.transform.localPosition += new Vector3(Time.deltaTime * 300, 0, 0);
            yield return new WaitForEndOfFrame();
        }
        
        // 清除所掉落的大絕招
        Nugget.ClearAllNugget();

        float theTime = Time.time;
        // The map rebuild happens while the panel covers the screen, and the time it takes is
        // measured around it.
        Map.Instance.ResetToPattern(inBlock);
        if ((Time.time - theTime) < 2.0f)
        {
            yield return new WaitForSeconds(Time.time - theTime);
        }
        

        // The jumping animator is shown only after the "out" state becomes current.
        Animator.SetTrigger("out");
        theAnimationHash = Animator.StringToHash("Base Layer.out");
        while (Animator.GetCurrentAnimatorStateInfo(0).nameHash != theAnimationHash)
        {
            yield return new WaitForEndOfFrame();
        }
        Map.Instance.Generator.JumpingAnimator.gameObject.SetActive(true);
        // On every frame that the jump plays, the leader and each non-null partner are placed on
        // the jumping animator's local position and turned to face right.
        while (AnimatorHelper.IsAnimationPlaying(Map.Instance.Generator.JumpingAnimator))
        {
            GameStage.GameStageManager.Instance.LeaderRole.RoleBoneAnimation.transform.localPosition
                = Map.Instance.Generator.JumpingAnimator.transform.localPosition;
                TurnRight(GameStage.GameStageManager.Instance.LeaderRole.RoleBoneAnimation.transform);
            foreach (PartnerRoleControl partner in GameStage.GameStageManager.Instance.GameStage.PartnerRoles)
            {
                if (partner == null) continue;
                partner.RoleBoneAnimation.transform.localPosition = Map.Instance.Generator.JumpingAnimator.transform.localPosition;
                TurnRight(GameStage.GameStageManager.Instance.PartnerRole.RoleBoneAnimation.transform);
            	GameStage.GameStageManager.Instance.LeaderRole.enabled=false;
            }
            yield return new WaitForEndOfFrame();
        }
        GameStage.GameStageManager.Instance.LeaderRole.RoleBoneAnimation.transform.localPosition 
            = Map.Instance.Generator.JumpingAnimator.transform.localPosition;
            
        // Partners are snapped to the leader's world position so the whole party ends on one spot.
        foreach (PartnerRoleControl partner in GameStage.GameStageManager.Instance.GameStage.PartnerRoles)
        {
            if (partner == null) continue;
            partner.RoleBoneAnimation.transform.position = GameStage.GameStageManager.Instance.LeaderRole.RoleBoneAnimation.transform.position;
        }
        
        // One frame passes before the leader goes idle and is enabled again.
        yield return new WaitForEndOfFrame();
        GameStage.GameStageManager.Instance.LeaderRole.Play("idle");
        
        GameStage.GameStageManager.Instance.LeaderRole.enabled = true;

        // Undoes the run-off and jump offsets that were applied to the bone animation during the
        // sequence.
        GameStage.GameStageManager.Instance.LeaderRole.RoleBoneAnimation.transform.localPosition = theRoleOldPosition;
        
        if (GameStage.GameStageManager.Instance.PartnerRole != null)
        {
            GameStage.GameStageManager.Instance.PartnerRole.enabled = true;
        }
        
        
        Map.Instance.Generator.JumpingAnimator.gameObject.SetActive(false);
        PortalBlock = null;
        this.gameObject.SetActive(false);
        // Both tutorial flags are cleared before the tutorial event is sent, so the new section
        // starts with them unset.
        GameStage.GameStageManager.Instance.GameStage.IsTutorialBossReachPosition = false;
        GameStage.GameStageManager.Instance.GameStage.IsTutorialPlayerReachBoss = false;
        GameManager.Instance.SendMessage("EventTutorialChaneSection");
    }
    
    /// <summary>
    /// Makes a transform face right by forcing its x scale positive: -1 becomes 1, and 1 stays 1.
    /// </summary>
    private void TurnRight(Transform inTransform)
    {
        Vector3 theScale = inTransform.localScale;
        theScale.x = Mathf.Abs(theScale.x);
        inTransform.localScale = theScale;
    }

}
