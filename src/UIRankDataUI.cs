/*
 * A ranking row; assigning RankData copies name, rank and score into the texts at once, so editing
 * the stored object changes nothing on screen until it is assigned again.
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik.Ranking;

public class UIRankDataUI : MonoBehaviour
{
        public Text Name;
        public Text Rank;
        public Text Score;
        public RawImage Icon;

        RankData _rankData;
        public RankData RankData
        {
            get { return _rankData; }
            set
            {
                _rankData = value;
                Name.text = _rankData.Name;
                Rank.text = _rankData.Rank.ToString();
                Score.text = _rankData.Score.ToString();
            }
        }
    
}
