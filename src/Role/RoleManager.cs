/*
 * Gives access to the heroes held in PlayerManager's account data, stores per-mode team choices in
 * PlayerPrefs, and sends hero upgrade requests to the server. Each request method follows one
 * path: build a request with the player id, serialise and log it, send it through WWWManager, and
 * on an error log it and call back with false and null. On success it deserialises the response,
 * writes whatever hero, currency, item and quest data that request returns into local state, and
 * only then calls back with true, so the callback already sees the updated data.
 */
using System;
using System.Collections.Generic;
using Player;
using Skill;
using SyreVik.Framework;
using SyreVik.Util;
using UnityEngine;

namespace Role
{
    public class RoleManager : GameFramework
    {
        /// <summary>
        /// Keys are built as prefix plus the mode enum's name, such as "SelectTeam_Normal"; the
        /// roles key also appends the team number.
        /// </summary>
        const string SelectTeamKey = "SelectTeam_";
        const string SelectTeamRolesKey = "SelectTeamRoles_";

        //////////////////  Profiles  //////////////////
        // 擁有的角色
        public List<RoleInfo> RoleList => GameManager.GetFramework<PlayerManager>().AccountData.Roles;

        // 出關前選擇的隊伍(一般模式)
        public static int SelectedTeam
        {
            // There is no getter; the value is only written, always for Normal mode, through
            // SetSelectTeam.
            set { SetSelectTeam(value, ERoleSelectMode.Normal); }
        }

        //////////////////  Methods  //////////////////

        // 取得角色(by type)
        public RoleInfo GetRole(string inRoleType)
        {
            // Returns the first owned role of that type, or null when none is owned.
            return RoleList.Find(x => x.Type == inRoleType);
        }

        // 取得角色列表(依序，略過沒有的角色)
        public List<RoleInfo> GetRoleInfos(List<string> inRoleTypes)
        {
            // Input order is kept and unowned types are skipped; a type listed twice yields the
            // same RoleInfo twice.
            var roleInfos = new List<RoleInfo>();
            foreach (var roleType in inRoleTypes)
            {
                var role = GetRole(roleType);
                if (role != null)
                {
                    roleInfos.Add(role);
                }
            }
            return roleInfos;
        }

        //////////////////  Team selection (存在本機)  //////////////////

        // 取得該模式選擇的隊伍編號
        public static int GetSelectTeam(ERoleSelectMode inMode)
        {
            // A mode with no saved choice reads as team 0.
            return PlayerPrefs.GetInt(SelectTeamKey + inMode, 0);
        }

        // 設定該模式選擇的隊伍編號
        public static void SetSelectTeam(int inTeam, ERoleSelectMode inMode)
        {
            // Only the team number is written; role lists already saved under each team's key stay
            // untouched.
            PlayerPrefs.SetInt(SelectTeamKey + inMode, inTeam);
        }

        // 取得該模式所選隊伍的角色(複本，只含擁有的角色)
        public static List<string> GetSelectTeamRoles(ERoleSelectMode inMode)
        {
            // RoleManager is fetched from GameManager because this method is static and needs the
            // owned-role list.
            var roleManager = GameManager.GetFramework<RoleManager>();
            // The key depends on the currently selected team, so switching teams with
            // SetSelectTeam changes which saved list is read.
            var saved = PlayerPrefs.GetString(TeamRolesKey(inMode), string.Empty);
            var roleTypes = new List<string>();
            // Empty pieces are dropped and types the player does not own are filtered out, so an
            // unset key returns an empty list and the result holds only owned types.
            foreach (var roleType in saved.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (roleManager.GetRole(roleType) != null)
                {
                    roleTypes.Add(roleType);
                }
            }
            return roleTypes;
        }

        // 設定該模式所選隊伍的角色
        public static void SetSelectTeamRoles(List<string> inRoleTypes, ERoleSelectMode inMode)
        {
            // Stored as one comma-joined string under the current team's key, so role types must
            // not contain commas to read back intact.
            PlayerPrefs.SetString(TeamRolesKey(inMode), string.Join(",", inRoleTypes));
        }

        // 取得該模式所選隊伍的角色資料
        public static List<RoleInfo> GetSelectTeamRoleInfos(ERoleSelectMode inMode)
        {
            // Each entry is the live RoleInfo from RoleList that GetRole finds, not a copy.
            return GameManager.GetFramework<RoleManager>().GetRoleInfos(GetSelectTeamRoles(inMode));
        }

        // PVP教學用的隊伍：一般模式的隊伍
        public static List<string> GetPvpTutorialRoles(out List<RoleInfo> outRoleInfos)
        {
            // Both lists come from the same filtered team, so every type resolves and the two
            // lists match in length and order.
            outRoleInfos = GetSelectTeamRoleInfos(ERoleSelectMode.Normal);
            return GetSelectTeamRoles(ERoleSelectMode.Normal);
        }

        static string TeamRolesKey(ERoleSelectMode inMode)
        {
            // Mode Normal with team 2 selected gives "SelectTeamRoles_Normal_2", so each mode and
            // team keeps its own role list.
            return SelectTeamRolesKey + inMode + "_" + GetSelectTeam(inMode);
        }

        //////////////////  Server requests  //////////////////

        // 技能升級
        public void SkillLevelup(RoleInfo inRole, SkillInfo inSkill, Action<bool, ResponseSkillLevelUp> inCallback)
        {
            var playerManager = GameManager.GetFramework<PlayerManager>();
            // PlayerId comes from PlayerInfo while the role type and skill id come from the
            // arguments; the log records just these three fields.
            var request = new RequestSkillLevelUp()
            {
                PlayerId = playerManager.PlayerInfo._id,
                RoleType = inRole.Type,
                SkillId = inSkill.ID
            };
            var requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
            Debug.Log("Request RoleHandler.SkillLevelup\n" +
                      "PlayerId:" + request.PlayerId + "\n" +
                      "RoleType:" + request.RoleType + "\n" +
                      "SkillId:" + request.SkillId);

            GameManager.GetFramework<WWWManager>().Request("RoleHandler.SkillLevelup", requestJson, (inError, inResult) =>
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    // inCallback may be null; every call site checks it before invoking, on both
                    // the error and success paths.
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                    return;
                }

                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseSkillLevelUp>(inResult);

                // Currency is applied first, and the role and skill are then found again by the
                // ids in the response rather than taken from inRole and inSkill.
                playerManager.CurrencyUpdate(response.UpdateCurrency);

                var role = GetRole(response.RoleType);
                // When either the role or the skill is missing locally, only the level write is
                // skipped; the currency and quest updates still apply.
                if (role != null)
                {
                    var skill = role.GetSkill(response.SkillId);
                    if (skill != null)
                    {
                        skill.Level = response.ModifiedLevel;
                    }
                }

                GameManager.GetFramework<Quest.QuestManager>().UpdateQuestProgress(response.UpdateQuestProgress);

                if (inCallback != null)
                {
                    inCallback(true, response);
                }
            }, true);
        }

        // 角色升階
        public void RoleRankUp(RoleInfo inRole, Action<bool, ResponseRoleRankUp> inCallback)
        {
            var playerManager = GameManager.GetFramework<PlayerManager>();
            var request = new RequestRoleRankUp()
            {
                PlayerId = playerManager.PlayerInfo._id,
                RoleType = inRole.Type
            };
            var requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
            Debug.Log("Request RoleHandler.RoleRankUp\n" +
                      "PlayerId:" + request.PlayerId + "\n" +
                      "RoleType:" + request.RoleType);

            GameManager.GetFramework<WWWManager>().Request("RoleHandler.RoleRankUp", requestJson, (inError, inResult) =>
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                    return;
                }

                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseRoleRankUp>(inResult);

                // Rank up applies only the returned role and quest progress; no currency or item
                // data is read from this response.
                UpdateRole(response.Role);

                GameManager.GetFramework<Quest.QuestManager>().UpdateQuestProgress(response.UpdateQuestProgress);

                if (inCallback != null)
                {
                    inCallback(true, response);
                }
            }, true);
        }

        // 角色升星(消耗靈魂石)
        public void RoleRarityUp(RoleInfo inRole, Action<bool, ResponseRoleRarityUp> inCallback)
        {
            var playerManager = GameManager.GetFramework<PlayerManager>();
            var request = new RequestRoleRarityUp()
            {
                PlayerId = playerManager.PlayerInfo._id,
                RoleType = inRole.Type
            };
            var requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
            Debug.Log("Request RoleHandler.RoleRarityUp\n" +
                      "PlayerId:" + request.PlayerId + "\n" +
                      "RoleType:" + request.RoleType);

            GameManager.GetFramework<WWWManager>().Request("RoleHandler.RoleRarityUp", requestJson, (inError, inResult) =>
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                    return;
                }

                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseRoleRarityUp>(inResult);

                // Among the upgrades of an owned role, rarity up alone also refreshes item data,
                // alongside the role and currency.
                UpdateRole(response.UpdateRole);
                playerManager.CurrencyUpdate(response.UpdateCurrency);
                GameManager.GetFramework<Item.ItemManager>().UpdateItemDatas(response.UpdateItemDatas);

                GameManager.GetFramework<Quest.QuestManager>().UpdateQuestProgress(response.UpdateQuestProgress);

                if (inCallback != null)
                {
                    inCallback(true, response);
                }
            }, true);
        }

        // 角色升級(經驗值足夠時)
        public void RoleLevelUp(RoleInfo inRole, Action<bool, ResponseRoleLevelUp> inCallback)
        {
            var playerManager = GameManager.GetFramework<PlayerManager>();
            var request = new RequestRoleLevelUp()
            {
                PlayerId = playerManager.PlayerInfo._id,
                RoleType = inRole.Type
            };
            var requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
            Debug.Log("Request RoleHandler.RoleLevelUp\n" +
                      "PlayerId:" + request.PlayerId + "\n" +
                      "RoleType:" + request.RoleType);

            GameManager.GetFramework<WWWManager>().Request("RoleHandler.RoleLevelUp", requestJson, (inError, inResult) =>
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                    return;
                }

                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseRoleLevelUp>(inResult);

                UpdateRole(response.ModifiedRole);
                playerManager.CurrencyUpdate(response.UpdateCurrency);

                GameManager.GetFramework<Quest.QuestManager>().UpdateQuestProgress(response.UpdateQuestProgress);

                if (inCallback != null)
                {
                    inCallback(true, response);
                }
            }, true);
        }

        // 以靈魂石召喚角色
        public void SummonRole(string inRoleType, Action<bool, ResponseSummonRole> inCallback)
        {
            var playerManager = GameManager.GetFramework<PlayerManager>();
            var request = new RequestSummonRole()
            {
                PlayerId = playerManager.PlayerInfo._id,
                RoleType = inRoleType
            };
            var requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
            Debug.Log("Request RoleHandler.SummonRole\n" +
                      "PlayerId:" + request.PlayerId + "\n" +
                      "RoleType:" + request.RoleType);

            GameManager.GetFramework<WWWManager>().Request("RoleHandler.SummonRole", requestJson, (inError, inResult) =>
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                    return;
                }

                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseSummonRole>(inResult);

                // A summoned role is added only when none of that type is owned; if one already
                // exists, the local RoleInfo is left as it is and only currency, items and quests
                // are updated.
                if (GetRole(response.ModifiedRole.Type) == null)
                {
                    // The response object itself goes into RoleList, so later UpdateRole calls
                    // modify that instance.
                    RoleList.Add(response.ModifiedRole);
                }
                playerManager.CurrencyUpdate(response.UpdateCurrency);
                GameManager.GetFramework<Item.ItemManager>().UpdateItemDatas(response.ModifiedItemDatas);

                GameManager.GetFramework<Quest.QuestManager>().UpdateQuestProgress(response.UpdateQuestProgress);

                if (inCallback != null)
                {
                    inCallback(true, response);
                }
            }, true);
        }

        // 以server回傳的角色更新本地的角色(面板持有同一個物件)
        void UpdateRole(RoleInfo inUpdated)
        {
            // A null role in a response is ignored, as is a role type the player does not own
            // locally.
            if (inUpdated == null)
            {
                return;
            }

            var role = GetRole(inUpdated.Type);
            if (role == null)
            {
                return;
            }

            // Replacing the list entry instead would leave any holder of the old RoleInfo with
            // stale values.
            role.Exp = inUpdated.Exp;
            role.Level = inUpdated.Level;
            role.Rarity = inUpdated.Rarity;
            role.Rank = inUpdated.Rank;
            role.Equippeds = inUpdated.Equippeds;
            // An empty skill list from the server keeps the current skills; a non-empty one
            // replaces them and InitSkill is then called on the new list.
            if (inUpdated.SkillList.Count > 0)
            {
                role.SkillList = inUpdated.SkillList;
                role.InitSkill();
            }
        }
    }
}
