/*
 * Ranking panel that rebuilds its list every time it is enabled. DisplayData destroys the existing
 * rows. In world mode it then queries the ranking list for the player's server and creates one row
 * per entry; in the other mode nothing is loaded and the list stays empty. Start creates the
 * player's own RankData with name and score. The query callback fills in rank and current score.
 * ShowWorldRanking and ShowFBRanking reload only when the mode actually changes.
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik.UUI;
using SyreVik.Framework;
using SyreVik.Localization;
using System.Collections.Generic;
using SimpleJson;
using SmoothMoves;

using SyreVik.Ranking;
using Player;


public class UIRankingPanel : BaseUiPanel
{   
        public UIRankDataUI UIRankDataUIPrefab;
        public GameObject ListContainer;
        public UIRankDataUI SelfRankDataUI;

        private bool IsWorld = true;


        private void OnEnable()
        {
            DisplayData();
        }

        private void OnDisable()
        {
        }

        void DisplayData()
        {
            //Clear List
            for (int i = ListContainer.transform.childCount - 1; i >= 0; --i)
            {
                GameObject go = ListContainer.transform.GetChild(i).gameObject;
                // Destroy is deferred to the end of the frame, so detaching first removes the row
                // from the container immediately.
                go.transform.SetParent(null);
                GameObject.Destroy(go);
            }

            if (IsWorld)
            {
                // World ranking passes no friend list.
                QueryDataFromServer(null);
            }
            else
            {
            }
        }

        void QueryDataFromServer(List<string> inFBFriends)
        {
            string inServerID = GameManager.GetFramework<PlayerManager>().ServerID;
            GameManager.GetFramework<RankingManager>().QueryRankingList(inServerID, inFBFriends,
            (RankingContainer<RankData> inRankingContainer) =>
            {
                SelfRankDataUI.RankData.Rank = inRankingContainer.Rank;
                SelfRankDataUI.RankData.Score = GameManager.GetFramework<PlayerManager>().Score;
                // Reassigning the same object runs the setter, which redraws the self row with the
                // updated rank and score.
                SelfRankDataUI.RankData = SelfRankDataUI.RankData;
                foreach (RankData rankData in inRankingContainer.RankList)
                {
                    UIRankDataUI rankDataUI = Instantiate(UIRankDataUIPrefab);
                    rankDataUI.transform.SetParent(ListContainer.transform);
                    // Parenting keeps world position and can alter local scale, so the prefab's
                    // scale is restored.
                    rankDataUI.transform.localScale = UIRankDataUIPrefab.transform.localScale;
                    rankDataUI.RankData = rankData;
                }
            });
        }

        // Use this for initialization
        void Start()
        {
            SelfRankDataUI.RankData = new RankData();
            SelfRankDataUI.RankData.Name = GameManager.GetFramework<PlayerManager>().Name;
            SelfRankDataUI.RankData.Score = GameManager.GetFramework<PlayerManager>().Score;
        }

        public void ShowWorldRanking()
        {
            if (IsWorld == true)
                return;

            IsWorld = true;
            DisplayData();
        }

        public void ShowFBRanking()
        {
            if (IsWorld == false)
                return;

            IsWorld = false;
            DisplayData();
        }
}
