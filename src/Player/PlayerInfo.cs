using System;
using System.Globalization;
using SyreVik;

namespace Player
{
    /// <summary>
    /// The player's own record as the server sends it (public fields); the currency, level row and energy recovery are worked out here.
    /// </summary>
    public class PlayerInfo
    {
        // 每回復 1 點體力所需秒數
        public const int EnergyRecoverySeconds = 300;

        public string _id = string.Empty;
        public string FormattedId = string.Empty;
        public string Name = string.Empty;
        public string Icon = string.Empty;
        public int Level = 1;
        public int Exp;
        public int Energy;
        // 上次計入體力回復的時間 "yyyy/MM/dd HH:mm:ss"
        public string EnergyTime = string.Empty;

        public int Fire;
        public int Water;
        public int Wood;
        public int Light;
        public int Dark;
        public int Coin;
        public int Cash;

        // 已通過的最後一個冒險關卡，-1 為尚未通過任何關卡
        public int PassedAdventureStageId = -1;
        public string MonthlyExpiryDate = string.Empty;
        public string LastMonthlySendDate = string.Empty;

        public Currency Currency
        {
            get { return new Currency(Fire, Water, Wood, Light, Dark, Coin, Cash); }
            set
            {
                Fire = value.Fire;
                Water = value.Water;
                Wood = value.Wood;
                Light = value.Light;
                Dark = value.Dark;
                Coin = value.Coin;
                Cash = value.Cash;
            }
        }

        public PlayerTableData PlayerTableData
        {
            get { return PlayerTableData.GetTableData(Level); }
        }

        /// <summary>
        /// Adds the energy recovered since EnergyTime, up to the level's MaxEnergy, and moves EnergyTime on by the time used.
        /// </summary>
        public void ConvertToEnergy()
        {
            PlayerTableData tableData = PlayerTableData;
            if (tableData == null || Energy >= tableData.MaxEnergy || string.IsNullOrEmpty(EnergyTime))
                return;

            DateTime now = DateTimeHelper.GetLocalTime();
            DateTime lastTime = DateTimeHelper.TimeStringToDate(EnergyTime);
            int recovered = (int)((now - lastTime).TotalSeconds / EnergyRecoverySeconds);
            if (recovered <= 0)
                return;

            Energy = Math.Min(tableData.MaxEnergy, Energy + recovered);
            DateTime energyTime = Energy >= tableData.MaxEnergy ? now : lastTime.AddSeconds(recovered * EnergyRecoverySeconds);
            EnergyTime = energyTime.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
