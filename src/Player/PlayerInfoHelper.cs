/*
 * Keeps one PlayerInfo object in step with the player values saved in PlayerPrefs under four keys.
 * Each getter rereads its key, and when an info object is held it also overwrites the matching
 * field, so PlayerPrefs wins over whatever the object held. SetId and SetFormattedId only store
 * the value locally. SetName and SetIconId act only when the value changes: they save it, send a
 * server request, raise a renew event and update the PvP rank data. Every setter dereferences
 * _info, so SetInfo must have produced an object first.
 */
using SyreVik.Framework;
using SyreVik.Util;
using SimpleJson;
using UnityEngine;

namespace Player
{
    public class PlayerInfoHelper
    {

        /// <summary>
        /// These PlayerPrefs key strings must stay fixed, or values saved under the old keys are no
        /// longer read.
        /// </summary>
        public const string PLAYER_ID_KEY = "PlayerId";
        public const string PLAYER_FORMATTED_ID_KEY = "PlayerFormattedId";
        public const string PLAYER_NAME_KEY = "PlayerName";
        public const string PLAYER_ICON_KEY = "PlayerIcon";

        PlayerInfo _info = null;

        public PlayerInfoHelper(PlayerInfo info) 
        {
            SetInfo(info);
        }

        public PlayerInfo GetInfo()
        { 
            return _info;
        }
        
        public void SetInfo(PlayerInfo info)
        { 
            if (info == null)
            {
                // On the constructor call _info is still null, so the getters used here only read
                // PlayerPrefs and yield empty strings for missing keys. On a later call they also
                // refresh the object being replaced.
                info = TryGetLocalInfo();
            }
            
            _info = info;
        }
        
        public PlayerInfo TryGetLocalInfo()
        {
            return new PlayerInfo()
            {
                _id = GetId(),
                FormattedId = GetFormattedId(),
                Name = GetName(),
                Icon = GetIconId(),
            };
        }

        public string GetId()
        {
            if (_info == null)
            { 
                return PlayerPrefs.GetString(PLAYER_ID_KEY, string.Empty);
            }

            // The field is refreshed from storage on every read, which discards any unsaved value
            // held in the object.
            _info._id = PlayerPrefs.GetString(PLAYER_ID_KEY, string.Empty);
            return _info._id;
        }

        public void SetId(string inId)
        {
            // There is no null check here, unlike the getters, so _info must already be set.
            _info._id = inId;
            PlayerPrefs.SetString(PLAYER_ID_KEY, _info._id);
        }

        public string GetFormattedId()
        {
            if (_info == null)
            { 
                return PlayerPrefs.GetString(PLAYER_FORMATTED_ID_KEY, string.Empty);
            }

            _info.FormattedId = PlayerPrefs.GetString(PLAYER_FORMATTED_ID_KEY, string.Empty);
            return _info.FormattedId;
        }

        public void SetFormattedId(string inId)
        {
            _info.FormattedId = inId;
            PlayerPrefs.SetString(PLAYER_FORMATTED_ID_KEY, _info.FormattedId);
        }

        public string GetName()
        {
            if (_info == null)
            { 
                return PlayerPrefs.GetString(PLAYER_NAME_KEY, string.Empty);
            }

            _info.Name = PlayerPrefs.GetString(PLAYER_NAME_KEY, string.Empty);
            return _info.Name;    
        }

        public void SetName(string inName)
        {
            // GetName also reloads _info.Name from PlayerPrefs before the comparison. With "A"
            // stored, SetName("A") does nothing, while SetName("B") saves, requests and notifies.
            string oldName = GetName();
            
            bool bDiff = ( oldName != inName );
            if ( bDiff )
            {
                _info.Name = inName;
                PlayerPrefs.SetString(PLAYER_NAME_KEY, inName);

                RequestUpdateName(_info.Name);

                // 改名字，發換名訊息
                GameManager.GetFramework<SyreVik.Renew.RenewManager>().SendRenewData("RENEW_PLAYER_NAME", new SyreVik.Renew.RenewData()
                {
                    TextString = _info.Name,
                }
                );
                // Rank data is updated only when account data exists; otherwise the change stays
                // local and on the server.
                PlayerManager pMgr = GameManager.GetFramework<PlayerManager>();
                if (pMgr.AccountData != null)
                    pMgr.AccountData.PvpRankData.SetName(_info.Name);
            }
        }
        private void RequestUpdateName(string inName)
        { 
            var requestData = new RequestPlayerNameUpdate()
            {
                PlayerId = GetId(),
                Name = inName,
            };
            JsonObject json = JsonSerializer.s_JsonSerializer.SerializeToJson(requestData);
            Debug.Log("PlayerHandler.UpdatePlayerName");
            // The callback ignores both the error and the result, so the local value stays changed
            // whatever the server answers.
            GameManager.GetFramework<WWWManager>().Request("PlayerHandler.UpdatePlayerName", json, (WWWError inError, JsonObject inResult) => 
            {
                return;
            }, true);
        }

        public string GetIconId()
        {
            if (_info == null)
            { 
                return PlayerPrefs.GetString(PLAYER_ICON_KEY, string.Empty);
            }

            _info.Icon = PlayerPrefs.GetString(PLAYER_ICON_KEY, string.Empty);
            return _info.Icon;
        }

        public void SetIconId(string inIconId)
        {
            string oldIcon = GetIconId();
            
            bool bDiff = ( oldIcon != inIconId );
            if ( bDiff )
            {
                _info.Icon = inIconId;
                PlayerPrefs.SetString(PLAYER_ICON_KEY, inIconId);

                RequestUpdateIcon(_info.Icon);
                // The event rereads the icon through GetIconId, which now returns the id just
                // saved.
                SendRenewIconEvent();
                PlayerManager pMgr = GameManager.GetFramework<PlayerManager>();
                if (pMgr.AccountData != null)
                    pMgr.AccountData.PvpRankData.SetIcon(_info.Icon);
            }
        }

        public void SendRenewIconEvent()
        {

            string playerIcon = GetIconId();
            int iconPageId = 0;
            // An empty id becomes page 0, and a non-numeric id makes int.Parse throw. For example,
            // "7" gives "icon07", "" gives "icon00", and "123" gives "icon123", because "00" only
            // pads to two digits.
            if(playerIcon.Length > 0)
            {
                iconPageId = int.Parse(playerIcon);
            }
            GameManager.GetFramework<SyreVik.Renew.RenewManager>().SendRenewData("RENEW_PLAYER_ICON", new SyreVik.Renew.RenewSpriteData()
            {
                SpriteCollectionName = RoleElementTypeUI.RoleIconSpriteCollectionName,
                TextString = string.Format("icon{0}", iconPageId.ToString("00")),
            }
            );
        }
        private void RequestUpdateIcon(string inIconId)
        { 
            var requestData = new RequestPlayerIconUpdate()
            {
                PlayerId = GetId(),
                IconId = inIconId,
            };
            JsonObject json = JsonSerializer.s_JsonSerializer.SerializeToJson(requestData);

            // The request uses the same ignored callback as the name update, so the icon saved in
            // PlayerPrefs is never rolled back.
            GameManager.GetFramework<WWWManager>().Request("PlayerHandler.UpdatePlayerIcon", json, (WWWError inError, JsonObject inResult) => 
            {
                return;
            }, true);
        }
    }
}
