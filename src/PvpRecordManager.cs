/*
 * Keeps the player's attack and defence match records in PlayerPrefs and syncs them with the
 * server; it can also push an unviewed-record count to RenewManager. A sync first reads both boxes
 * to send their LastId values. For each box whose LastId differs from the server's, it takes the
 * server's records, carries over which were already viewed, sorts them newest first and saves
 * them. The box properties reload from PlayerPrefs on every read, so edits to a box reach later
 * reads only once saved through SaveRecordViewed.
 */
using SyreVik.Framework;
using Pvp;
using Player;
using UnityEngine;
using System.Collections.Generic;
using SyreVik.Renew;

/// <summary>
/// PvP記錄數據
/// </summary>
public class PvpRecordBox
{
    [System.NonSerialized]
    public string PlayerId;
    [System.NonSerialized]
    public string ObjectId;
    public int LastId = 0;     // box's PvpMatchRecordBox._id (unique) (start with 1)
    public List<PvpMatchRecord> Records = new List<PvpMatchRecord>();

    /// <summary>
    /// Counts records with Viewed false; an empty box gives 0.
    /// </summary>
    public int NewRecordCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Records.Count; ++i)
            {
                if (Records[i].Viewed == false)
                    ++count;
            }

            return count;
        }
    }
}

public class PvpRecordManager : GameFramework
{
    #region RenewManager
    
    int _newRecordCount;
    /// <summary>
    /// Setting the count also pushes a RenewData under "RENEW_RECORD_COUNT" with the count as text,
    /// switched on only above zero: 3 gives "3" and on, 0 gives "0" and off.
    /// </summary>
    public int NewRecordCount
    {
        get { return _newRecordCount; }
        set
        {
            _newRecordCount = value;
            var data = new RenewData()
            {
                TextString = _newRecordCount.ToString(),
                OnOff = _newRecordCount > 0
            };
            SyreVik.Framework.GameManager.GetFramework<RenewManager>().SendRenewData("RENEW_RECORD_COUNT", data);
        }
    }

    public void RenewRecordCount()
    {
    }

    #endregion


    #region manage RecordBox

    /// <summary>
    /// Filled by each read of AttackRecordBox or DefenseRecordBox. ProcessRecordBoxSync compares
    /// the server's box with these fields, so they have to be read first, as RequestRecordBoxSync
    /// does when building its request.
    /// </summary>
    PvpRecordBox _attackRecordBox;
    PvpRecordBox _defenseRecordBox;

    #region propertyName

    public const string LocalAttackRecordBoxKey = "AttackRecordBox";
    public const string LocalDefeseRecordBoxKey = "DefenseRecordBox";
    public const string LastAttackRecordBoxViewKey = "LastAttackRecordBoxView";
    public const string LastDefenseRecordBoxViewKey = "LastDefenseRecordBoxView";

    public string GetLocalRecordBoxKey(bool inAttack)
    {
        return inAttack ? LocalAttackRecordBoxKey : LocalDefeseRecordBoxKey;
    }

    public string GetLocalRecordBoxViewKey(bool inAttack)
    {
        return inAttack ? LastAttackRecordBoxViewKey : LastDefenseRecordBoxViewKey;
    }

    #endregion

    #region manage RecordBox

    public PvpRecordBox AttackRecordBox
    {
        get
        {
            _attackRecordBox = LoadLocalRecorcdBox(true);
            RenewRecordCount();
            return _attackRecordBox;
        }
    }


    public PvpRecordBox DefenseRecordBox
    {
        get
        {
            _defenseRecordBox = LoadLocalRecorcdBox(false);
            RenewRecordCount();
            return _defenseRecordBox;
        }
    }

    /// <summary>
    /// Never returns null: missing, empty or unparsable data and exceptions all give a new empty
    /// box with LastId 0, so the first sync takes any server box whose LastId is not 0.
    /// </summary>
    PvpRecordBox LoadLocalRecorcdBox(bool inAttack)
    {
        try
        {
            var jsonString = WWW.UnEscapeURL(PlayerPrefs.GetString(GetLocalRecordBoxKey(inAttack), string.Empty));
            if (string.IsNullOrEmpty(jsonString))
            {
                Debug.LogWarning("Local RecordBox data is null or empty.Return empty RecordBox");
                return new PvpRecordBox();
            }

            SimpleJson.JsonObject jsonObject = (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(jsonString);
            var value = SyreVik.Util.JsonSerializer.s_JsonSerializer.Deserialize<PvpRecordBox>(jsonObject);
            if (value != null)
                return value;

            Debug.LogWarning("Parse Local RecordBox failed.Return empty RecordBox.");
            return new PvpRecordBox();
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("RecordBox exception:\n" + e.ToString());
            return new PvpRecordBox();
        }
    }

    /// <summary>
    /// A null box is ignored. Otherwise the JSON is URL-escaped before storing, matching the
    /// unescape on load, and the record count is renewed.
    /// </summary>
    void SaveLocalRecordBox(PvpRecordBox inRecordBox, bool inAttack)
    {
        if (inRecordBox == null)
            return;

        var jsonString = SyreVik.Util.JsonSerializer.s_JsonSerializer.SerializeToJson(inRecordBox).ToString();
        PlayerPrefs.SetString(GetLocalRecordBoxKey(inAttack), WWW.EscapeURL(jsonString));

        SyreVik.Framework.GameManager.GetFramework<PvpRecordManager>().RenewRecordCount();
    }
    #endregion

    public void SaveRecordViewed(PvpRecordBox inRecordBox, bool inAttack)
    {
        SaveLocalRecordBox(inRecordBox, inAttack);
    }

    #endregion

    #region Request

    public void RequestRecordBoxSync(System.Action<bool, ResponseRecordBoxSync> inCallback)
    {
        PlayerManager playerMgr = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();

        ///requestData
        RequestRecordBoxSync request = new RequestRecordBoxSync()
        {
            PlayerId = playerMgr.AccountData.Player._id,
            LastAttackRecordId = AttackRecordBox.LastId,
            LastDefenseRecordId = DefenseRecordBox.LastId
        };
        // serialize the requestData to jsonObject
        var requestJsonObject = SyreVik.Util.JsonSerializer.s_JsonSerializer.SerializeToJson(request);

        SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request("PvpRecordHandler.RequestRecordBoxSync", requestJsonObject, (inServerError, inJsonResponse) =>
        {
            if (inServerError != null)
            {
                Debug.Log(inServerError.Message);
                if (inCallback != null)
                    inCallback(false, null);
                return;
            }

            // deserialize from jsonObject to responseData
            ResponseRecordBoxSync responseData = SyreVik.Util.JsonSerializer.s_JsonSerializer.Deserialize<ResponseRecordBoxSync>(inJsonResponse);

            // do the sync datas
            ProcessRecordBoxSync(responseData.AttackBox, true);
            ProcessRecordBoxSync(responseData.DefenseBox, false);

            if (inCallback != null)
                inCallback(true, responseData);
        });
    }

    void ProcessRecordBoxSync(PvpRecordBox inRecordBox, bool isAattck)
    {
        // If the server's LastId matches the local one, nothing is replaced. Otherwise each local
        // record marked Viewed marks the server record with the same Id as viewed; other server
        // records keep the flag the server sent. Records are then sorted by Id descending, so Ids
        // 3, 7, 5 become 7, 5, 3, and saved under the attack or defence key.
        PvpRecordBox localRecordBox = isAattck ? _attackRecordBox : _defenseRecordBox;

        if (inRecordBox.LastId != localRecordBox.LastId)
        {
            foreach (PvpMatchRecord oldRecord in localRecordBox.Records)
            {
                if (oldRecord.Viewed == false)
                    continue;

                // find same record with old
                PvpMatchRecord sameRecord = inRecordBox.Records.Find(x => x.Id == oldRecord.Id);
                if (sameRecord == null)
                    continue;

                sameRecord.Viewed = true;
            }

            localRecordBox = inRecordBox;
            // sort records with x.Id descending
            localRecordBox.Records.Sort((x, y) => { return -x.Id.CompareTo(y.Id); });
            // save 
            SaveLocalRecordBox(localRecordBox, isAattck);

            Debug.Log("RecordBox last record id update to:" + inRecordBox.LastId);
        }
        else
        {
            Debug.Log("RecordBox sync: no new records");
        }
    }

    #endregion
}
