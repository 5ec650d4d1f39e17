/*
 * Turns a prompt event's payload into a count for the prompt type and shows the dot when that
 * count is above zero.
 */
using System.Collections;
using Role;
using SyreVik.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Prompt
{
    /// <summary>
    /// 提示紅點：數量大於 0 時顯示。ListenEvent 時自己收聽 Type 的提示事件（PromptDispatcher.Send），否則由擁有者呼叫 Refresh。
    /// </summary>
    public class PromptUI : MonoBehaviour
    {
        public bool ListenEvent;
        public EPromptType Type;
        public GameObject PromptObject;
        public Text CountText;

        void Awake()
        {
            if (ListenEvent)
            {
                GameManager.Instance.RegisterEvent(PromptDispatcher.EventPrefix + Type, this, OnPrompt);
            }
        }

        void OnDestroy()
        {
            // Unregisters whether or not Awake registered, using the same key built from the
            // prefix and Type.
            GameManager.Instance.UnRegisterEvent(PromptDispatcher.EventPrefix + Type, this);
        }

        public void Refresh(int inCount)
        {
            // CountText is set even while the dot is hidden.
            PromptObject.SetActive(inCount > 0);
            CountText.text = inCount.ToString();
        }

        private void OnPrompt(object inData)
        {
            switch (Type)
            {
                case EPromptType.QuestComplete:
                case EPromptType.QuestUpdate:
                    // Quest prompts count the entries of the sent collection.
                    Refresh(((ICollection)inData).Count);
                    break;
                case EPromptType.DailyLogin:
                    Refresh((bool)inData ? 0 : 1);      // 今天還沒簽到
                    break;
                case EPromptType.HeroUpdate:
                    // Hero prompts ignore the payload and count roles where IsEquipable is true;
                    // any other type leaves the dot unchanged.
                    Refresh(GameManager.GetFramework<RoleManager>().RoleList.FindAll(x => x.IsEquipable()).Count);
                    break;
            }
        }
    }
}
