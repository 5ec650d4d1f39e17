/*
 * Checks a table read from CSV and looked up by key, and that a server error code reaches
 * PlayerManager's login callback as a null account.
 */
using Item;
using Player;
using SyreVik.Framework;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void ATableReadsItsCsvAndFindsRowsByKey()
        {
            ItemEnhanceTableData quality2 = ItemEnhanceTableData.GetTableData(2);

            Assert.Equal(new[] { 150, 300, 600, 1200, 2400 }, quality2.LevelExps);
            Assert.Equal(5, quality2.MaxLevel);
            Assert.Equal(new Currency(0, 0, 0, 0, 0, 2, 0), quality2.CostPerExp);
            // A level far past MaxLevel is expected to give the last entry, 2400.
            Assert.Equal(2400, quality2.GetExp(99));
            // An unknown key is expected to give a row whose exp list is empty, not a null row.
            Assert.Empty(ItemEnhanceTableData.GetTableData(42).LevelExps);
        }

        [Fact]
        public void AServerErrorReachesTheManagersCallback()
        {
            // The engine loop and the player are reset so state left by earlier tests cannot
            // answer the login.
            UnityEngine.EngineLoop.Reset();
            Engine.FreshPlayer();
            using (var server = new FixedAnswerServer("{\"ErrorCode\": 1, \"ErrorMessage\": \"LOGIN_FAILED_MSG\"}"))
            {
                WWWManager.ServerAddress = server.Address;
                bool answered = false;
                AccountData account = new AccountData();
                PlayerManager playerManager = GameManager.GetFramework<PlayerManager>();

                playerManager.Login(inAccount => { answered = true; account = inAccount; });
                // RunUntil keeps pumping the engine loop until the callback has set answered.
                Engine.RunUntil(() => answered);

                Assert.True(answered);
                Assert.Null(account);
                Assert.False(playerManager.IsLogin);
            }
        }
    }
}
