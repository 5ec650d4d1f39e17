using System.Collections.Generic;
using System.Linq;
using GameServer;
using GameStage;
using Player;
using SyreVik.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Jobs G4–G6: fights on stage 1's board (Patterns.csv p1: its monsters at (3,0) and (5,1), the party starting at (0,0)),
    // monster behaviours, the active skill, partner skills and buffs. The party is Crusader (leader, Str Light) and Thief.
    public class FightTests : System.IDisposable
    {
        // A test may fix the crit rolls.
        public void Dispose()
        {
            AttackData.Rand = new System.Random();
        }

        private static BaseGameStage Stage
        {
            get { return GameStageManager.Instance.GameStage; }
        }

        private static Block BlockAt(int x, int y)
        {
            return Map.Instance.GetBlock(new Vector2(x, y));
        }

        private static string Tap(Play play, int x, int y)
        {
            Vector3 at = BlockAt(x, y).transform.position;
            return play.Type(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y), "wait 1");
        }

        private static Account ServerAccount(Play play)
        {
            return play.Server.Accounts[GameManager.GetFramework<PlayerManager>().PlayerInfo._id];
        }

        // The first launch, then the tutorial counted as done and the game relaunched.
        private static Play Launch()
        {
            typeof(GameStageManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            BaseGameResultProcessor.IsEnforceGetItem = false;
            BaseGameResultProcessor.IsEnforceMove = false;
            Time.timeScale = 1f;
            Play play = new Play();
            play.FirstLogin();
            ServerAccount(play).Data.Tutorial.TutorialFinished = true;
            play.Relaunch();
            play.Type("InitialPanel.OnLoginButtonClicked", "InitialAnimationEventReceiver.OnFadeoutAnimationEnd", "wait 2");
            return play;
        }

        // The active RoleIconUI showing that hero, as the typed input names it: on the team panel, or on the HUD.
        private static string Icon(string inType)
        {
            List<MonoBehaviour> icons = TypedInput.Active("RoleIconUI");
            int n = icons.FindIndex(x => ((RoleIconUI)x).Role != null && ((RoleIconUI)x).Role.Type == inType && x.GetComponentInParent<GameHUD>() == null);
            return "RoleIconUI#" + n;
        }

        private static string HudIcon(string inType)
        {
            List<MonoBehaviour> icons = TypedInput.Active("RoleIconUI");
            int n = icons.FindIndex(x => ((RoleIconUI)x).Role != null && ((RoleIconUI)x).Role.Type == inType && x.GetComponentInParent<GameHUD>() != null);
            return "RoleIconUI#" + n;
        }

        // From the main menu into stage 1 with these heroes, the first as leader.
        private static string EnterStage(Play play, params string[] inRoles)
        {
            string shown = play.Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "StageInfoPanel.OnEnter StageListItemUI#0", "RoleSelectPanel.OnEditorTeam");
            foreach (string role in inRoles)
            {
                shown += play.Type("EditorialTeamPanel.OnRoleSelect " + Icon(role));
            }
            return shown + play.Type("EditorialTeamPanel.OnConfirmClicked", "RoleSelectPanel.GameStart", "wait 5");
        }

        // Stage 1's monster group (its two monsters, at (3,0) and (5,1)) made of the monster of block inBlockId.
        private static void MonstersOfStage1(Play play, string inBlockId)
        {
            foreach (BlockOfGroupID rule in play.Server.Tables.Get<BlockOfGroupID>("BlockOfGroupID", BlockOfGroupID.GetKey).Datas)
            {
                if (rule.StageID == "1" && rule.GroupID == "3")
                {
                    rule.BlockID = inBlockId;
                }
            }
        }

        // Digs to (2,0), beside the monster at (3,0).
        private static void ToTheMonster(Play play)
        {
            Tap(play, 1, 0);
            for (int i = 0; i < 3 && Stage.NowNode.Coordinate != new Vector2(2, 0); i++)
            {
                Tap(play, 2, 0);
            }
        }

        private static MonsterRoleControl Monster
        {
            get { return (MonsterRoleControl)BlockAt(3, 0).HoldControl; }
        }

        // A crit roll that always comes out the same: 0 crits at any rate above 0, 9999 never.
        private class FixedRandom : System.Random
        {
            private readonly int _roll;

            public FixedRandom(int inRoll)
            {
                _roll = inRoll;
            }

            public override int Next(int inMinValue, int inMaxValue)
            {
                return _roll;
            }
        }

        [Fact]
        public void TappingAMonsterHitsItWithTheLeadersDamageUntilItDiesAndGivesItsExperience()
        {
            using (Play play = Launch())
            {
                EnterStage(play, "1", "2");
                ToTheMonster(play);
                MonsterRoleControl slime = Monster;
                int hp = slime.Hp;
                AttackData.Rand = new FixedRandom(9999);
                int damage = new AttackData(Stage.LeaderRole, slime).FinalDamage;

                play.Type("tap 360 -180");

                Assert.True(damage > 0);
                Assert.True(slime.Hp <= System.Math.Max(0, hp - damage), "hp " + hp + " -> " + slime.Hp + " damage " + damage + " at " + Stage.NowNode.Coordinate);
                for (int i = 0; i < 10 && BlockAt(3, 0).HoldControl != null; i++)
                {
                    play.Type("tap 360 -180");
                }
                Assert.Null(BlockAt(3, 0).HoldControl);
                Assert.Equal(5, GameStageManager.Instance.Exp);
                Assert.Contains("Slime(Clone) ProcessDeath", play.Output);
            }
        }

        [Fact]
        public void TheDamageFormulaTakesArmourResistanceCritsAndTheElementThatBeatsTheDefenders()
        {
            using (Play play = Launch())
            {
                MonstersOfStage1(play, "63"); // Shadow Bat: Dark, which the Crusader's Light beats
                EnterStage(play, "1", "2");
                ToTheMonster(play);
                BaseRoleControl leader = Stage.LeaderRole;
                MonsterRoleControl bat = Monster;
                Attrib.AttribTableData a = leader.CurrentAttrib;
                Attrib.AttribTableData d = bat.CurrentAttrib;
                AttackData.Rand = new FixedRandom(9999);
                float physic = a.Attack * 1.5f + 10f;
                physic = physic * physic / (8f * (d.Armor - a.ArmorIgnore) + physic);
                float magicBase = a.MAttack * 1.5f + 10f;
                float resistance = 0.06f * (d.Resistance - a.ResistanceIgnore);
                float magic = magicBase * (1f - resistance / (1f + resistance));
                const float lightBeatsDark = 1f + 1.5f;

                Assert.Equal(Mathf.FloorToInt(physic * lightBeatsDark), new AttackData(leader, bat, Skill.EAttackType.Physic, 1.5f, 10f).FinalDamage);
                Assert.Equal(Mathf.FloorToInt(magic * lightBeatsDark), new AttackData(leader, bat, Skill.EAttackType.Magic, 1.5f, 10f).FinalDamage);
                Assert.Equal(Mathf.FloorToInt((physic + magic) * lightBeatsDark), new AttackData(leader, bat, Skill.EAttackType.Normal, 1.5f, 10f).FinalDamage);
                Assert.Equal(Mathf.FloorToInt((Mathf.Max(a.Attack, a.MAttack) * 1.5f + 10f) * lightBeatsDark), new AttackData(leader, bat, Skill.EAttackType.Holy, 1.5f, 10f).FinalDamage);
                // Dark beats Light too; against the Thief (Dark) the bat's hit is not amplified, and armour cuts it.
                BaseRoleControl thief = Stage.PartnerRoles[0];
                float batHit = d.Attack;
                float onThief = batHit * batHit / (8f * thief.CurrentAttrib.Armor + batHit);
                Assert.Equal(Mathf.FloorToInt(onThief), new AttackData(bat, thief, Skill.EAttackType.Physic, 1f, 0f).FinalDamage);
                Assert.Equal(Mathf.FloorToInt(batHit * batHit / (8f * a.Armor + batHit) * lightBeatsDark), new AttackData(bat, leader, Skill.EAttackType.Physic, 1f, 0f).FinalDamage);

                // A crit doubles the damage and is shown as one: the bat (level 2) has a crit rate over the level 1 party; Holy never crits,
                // nor does the leader with no Critical against a higher level.
                AttackData.Rand = new FixedRandom(0);
                AttackData crit = new AttackData(bat, thief, Skill.EAttackType.Physic, 1f, 0f);
                Assert.True(crit.IsCritical);
                Assert.Equal(Mathf.FloorToInt(2f * onThief), crit.FinalDamage);
                Assert.False(new AttackData(bat, thief, Skill.EAttackType.Holy, 1f, 0f).IsCritical);
                Assert.False(new AttackData(leader, bat, Skill.EAttackType.Physic, 1f, 0f).IsCritical);
            }
        }

        [Fact]
        public void AnAttackingWaterMonstersFourBallsHitTheLeaderBesideIt()
        {
            using (Play play = Launch())
            {
                MonstersOfStage1(play, "60"); // Water Spitter: Attack, Water; four balls out (FourWayCross), magic
                EnterStage(play, "1", "2");
                ToTheMonster(play);
                int hp = Stage.LeaderRole.Hp;

                int balls = 0;
                for (int i = 0; i < 50 && Stage.LeaderRole.Hp == hp; i++)
                {
                    play.Type("wait 0.2");
                    balls = Mathf.Max(balls, Stage.EnemySpellItmeList.Count);
                }

                Assert.Equal(4, balls);
                Assert.True(Stage.LeaderRole.Hp < hp);
            }
        }

        [Fact]
        public void AnObstacleFireMonsterSetsTheBlocksAroundItOnFireAndTheFireBurnsTheLeaderStandingThere()
        {
            using (Play play = Launch())
            {
                MonstersOfStage1(play, "68"); // Ember Golem: Obstacle, Fire
                EnterStage(play, "1", "2");
                ToTheMonster(play);
                for (int i = 0; i < 40 && !Stage.NowNode.Block.IsFire; i++)
                {
                    play.Type("wait 0.2");
                }
                int hp = Stage.LeaderRole.Hp;

                Assert.True(Stage.NowNode.Block.IsFire);
                Assert.True(Map.Instance.Generator.RealBlocksMap.Count(x => x.IsFire) > 1);
                play.Type("wait 2");
                Assert.True(Stage.LeaderRole.Hp < hp);
            }
        }

        [Fact]
        public void VinesOfAnObstacleWoodMonsterHoldTheLeaderWhoStepsOnThemUntilTheirBuffEnds()
        {
            using (Play play = Launch())
            {
                MonstersOfStage1(play, "33"); // Vine Golem: Obstacle, Wood; its vines give buff D05 (no moving, 2 s)
                EnterStage(play, "1", "2");
                ToTheMonster(play);
                for (int i = 0; i < 40 && !BlockAt(1, 0).IsVined; i++)
                {
                    play.Type("wait 0.2");
                }
                Assert.True(BlockAt(1, 0).IsVined);

                Tap(play, 1, 0);

                Assert.Equal(new Vector2(1, 0), Stage.NowNode.Coordinate);
                Assert.Contains("D05", Stage.LeaderRole.Buffs.BuffControls.Select(x => x.BuffData.Id));
                Assert.False(Stage.LeaderRole.CanMove);
                Assert.Contains("LeaderRole BuffControl.CanMove is false!", play.Type("tap 0 -180"));
                Assert.Equal(new Vector2(1, 0), Stage.NowNode.Coordinate);
                play.Type("wait 2");
                Assert.True(Stage.LeaderRole.CanMove);
            }
        }

        [Fact]
        public void WithFullSpTheCrusadersActiveSkillShowsItsBoardThenHitsTheMonsterAhead()
        {
            using (Play play = Launch())
            {
                MonstersOfStage1(play, "71"); // Shade Golem: Obstacle, Dark, which does nothing but stand
                EnterStage(play, "1", "2");
                string early = play.Type("GameHUD.UseSkill " + HudIcon("1"));
                Assert.DoesNotContain("RunActiveSkill", early);
                play.Type("wait 20");
                ToTheMonster(play);
                Assert.Equal(MiscSetting.Instance.MaxSP, Stage.LeaderRole.Sp);
                AttackData.Rand = new FixedRandom(9999);
                int damage = new AttackData(Stage.LeaderRole, Monster, Stage.LeaderRole.RoleSkill.ActiveSkill).FinalDamage;

                string board = play.Type("GameHUD.UseSkill " + HudIcon("1"), "screen");

                Assert.Contains("SkillNameText: Crusader Active", board);
                Assert.True(Stage.LeaderRole.IsActiveSkillUsing);
                int hp = Monster.Hp;
                play.Type("PlayerActiveSkillBoardUI.OnAnimationEnd", "wait 1");
                Assert.True(Monster.Hp <= hp - damage, "hp " + hp + " -> " + Monster.Hp + " damage " + damage);
                play.Type("wait 2");
                Assert.False(Stage.LeaderRole.IsActiveSkillUsing);
                Assert.True(Stage.LeaderRole.Sp < MiscSetting.Instance.MaxSP / 2);
            }
        }

        [Fact]
        public void PartnerSkillsHitTheMonsterAheadOnTheirCooldownWithoutATap()
        {
            using (Play play = Launch())
            {
                MonstersOfStage1(play, "71"); // Shade Golem: Obstacle, Dark, which does nothing but stand
                EnterStage(play, "1", "2");
                ToTheMonster(play);
                int hp = Monster.Hp;

                play.Type("wait 4");

                Assert.True(Monster.Hp < hp);
            }
        }

        [Fact]
        public void TheDebugMenusSleepDebuffKeepsThePartnersFromAttackingUntilItWearsOff()
        {
            using (Play play = Launch())
            {
                MonstersOfStage1(play, "71");
                EnterStage(play, "2", "1"); // the Thief leads; the Crusader follows
                ToTheMonster(play);
                PartnerRoleControl crusader = Stage.PartnerRoles[0];

                play.Type("gui DailyQuest", "gui Add Debuff sleep");

                Assert.Contains("D02", crusader.Buffs.BuffControls.Select(x => x.BuffData.Id));
                Assert.False(crusader.CanAttack);
                Assert.False(crusader.CanUseSkill);
                play.Type("wait 5");
                Assert.True(crusader.CanAttack);
            }
        }
    }
}
