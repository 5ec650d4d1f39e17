/*
 * Tests that drive a Play session past the tutorial onto stage 1, let the leader dig up beside the
 * monster at (3,0), then type taps, waits and GUI commands and assert on HP, buffs, position and
 * printed output. Before entering the stage, a test may swap which monster the stage's group uses
 * by rewriting table rows. Expected damage is rebuilt from the attackers' and defenders'
 * attributes and compared with AttackData. AttackData.Rand is replaced by a FixedRandom so crits
 * are fixed either way. Because Rand is static, Dispose puts a fresh generator back after every
 * test.
 */
using System.Linq;
using GameStage;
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
            // xUnit makes a new instance for each test and disposes it afterwards, so this runs
            // after every test and keeps a FixedRandom set in one test from deciding crits in the
            // next.
            AttackData.Rand = new System.Random();
        }

        // Stage 1's monster group (its two monsters, at (3,0) and (5,1)) made of the monster of block inBlockId.
        private static void MonstersOfStage1(Play play, string inBlockId)
        {
            // Every row for stage "1", group "3" gets the new BlockID, and rows of other stages or
            // groups are left alone. If no row matches, the stage keeps its own monsters. The
            // tests call this before EnterStage.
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
            play.Tap(1, 0);
            // (1,0) is tapped once. Then (2,0) is tapped up to three times, stopping as soon as
            // the leader's node is at (2,0). After three misses it returns without error, and the
            // test's own asserts fail instead.
            for (int i = 0; i < 3 && play.Stage.NowNode.Coordinate != new Vector2(2, 0); i++)
            {
                play.Tap(2, 0);
            }
        }

        private static MonsterRoleControl Monster
        {
            // Looked up again on every read, so after a death or a swap it reflects whatever the
            // block at (3,0) holds at that moment. The cast throws if that block holds a control
            // of another kind.
            get { return (MonsterRoleControl)Map.Instance.GetBlock(new Vector2(3, 0)).HoldControl; }
        }

        // A crit roll that always comes out the same: 0 crits at any rate above 0, 9999 never.
        private class FixedRandom : System.Random
        {
            private readonly int _roll;

            public FixedRandom(int inRoll)
            {
                _roll = inRoll;
            }

            /// <summary>
            /// Only the two-argument Next is replaced. Next(), Next(int) and NextDouble keep the
            /// base class's random behaviour.
            /// </summary>
            public override int Next(int inMinValue, int inMaxValue)
            {
                return _roll;
            }
        }

        [Fact]
        public void TappingAMonsterHitsItWithTheLeadersDamageUntilItDiesAndGivesItsExperience()
        {
            using (Play play = Play.PastTheTutorial())
            {
                play.EnterStage("1", "2");
                ToTheMonster(play);
                MonsterRoleControl slime = Monster;
                int hp = slime.Hp;
                // A roll of 9999 never crits, so the damage worked out on the next line is the
                // plain, uncritical hit.
                AttackData.Rand = new FixedRandom(9999);
                int damage = new AttackData(play.Stage.LeaderRole, slime).FinalDamage;

                // This screen tap is repeated below until the monster's block is empty; the test
                // expects it to land on the monster at (3,0).
                play.Type("tap 360 -180");

                Assert.True(damage > 0);
                // "<=" allows more damage than one hit during the tap. Max(0, …) covers a hit
                // larger than the HP left: with hp 8 and damage 12 the slime must end at 0 or
                // below.
                Assert.True(slime.Hp <= System.Math.Max(0, hp - damage), "hp " + hp + " -> " + slime.Hp + " damage " + damage + " at " + play.Stage.NowNode.Coordinate);
                // At most ten more taps; if the slime still stands after them, the Assert.Null
                // below fails.
                for (int i = 0; i < 10 && play.BlockAt(3, 0).HoldControl != null; i++)
                {
                    play.Type("tap 360 -180");
                }
                Assert.Null(play.BlockAt(3, 0).HoldControl);
                // Exactly 5 experience after this one kill, starting from the state
                // Play.PastTheTutorial gives.
                Assert.Equal(5, GameStageManager.Instance.Exp);
                Assert.Contains("Slime(Clone) ProcessDeath", play.Output);
            }
        }

        [Fact]
        public void TheDamageFormulaTakesArmourResistanceCritsAndTheElementThatBeatsTheDefenders()
        {
            using (Play play = Play.PastTheTutorial())
            {
                MonstersOfStage1(play, "63"); // Shadow Bat: Dark, which the Crusader's Light beats
                play.EnterStage("1", "2");
                ToTheMonster(play);
                BaseRoleControl leader = play.Stage.LeaderRole;
                MonsterRoleControl bat = Monster;
                Attrib.AttribTableData a = leader.CurrentAttrib;
                Attrib.AttribTableData d = bat.CurrentAttrib;
                AttackData.Rand = new FixedRandom(9999);
                // Physical part with rate 1.5 and offset 10. Attack 20 gives 40, and against Armor
                // 5 with no ArmorIgnore it gives 40·40 / (8·5 + 40) = 20.
                float physic = a.Attack * 1.5f + 10f;
                physic = physic * physic / (8f * (d.Armor - a.ArmorIgnore) + physic);
                float magicBase = a.MAttack * 1.5f + 10f;
                // Resistance r = 0.06 · (Resistance − ResistanceIgnore), and magic keeps 1 −
                // r/(1+r) of its base. Resistance 10 gives r = 0.6, so 62.5% is kept.
                float resistance = 0.06f * (d.Resistance - a.ResistanceIgnore);
                float magic = magicBase * (1f - resistance / (1f + resistance));
                // Light beating Dark adds 1.5 to a factor of 1, so damage is multiplied by 2.5
                // before flooring.
                const float lightBeatsDark = 1f + 1.5f;

                Assert.Equal(Mathf.FloorToInt(physic * lightBeatsDark), new AttackData(leader, bat, Skill.EAttackType.Physic, 1.5f, 10f).FinalDamage);
                Assert.Equal(Mathf.FloorToInt(magic * lightBeatsDark), new AttackData(leader, bat, Skill.EAttackType.Magic, 1.5f, 10f).FinalDamage);
                // Normal adds the physical and magical parts before the element factor and the
                // single floor, so a sum of 20.4 times 2.5 = 51.0 gives 51.
                Assert.Equal(Mathf.FloorToInt((physic + magic) * lightBeatsDark), new AttackData(leader, bat, Skill.EAttackType.Normal, 1.5f, 10f).FinalDamage);
                // Holy skips armour and resistance entirely and starts from the larger of Attack
                // and MAttack.
                Assert.Equal(Mathf.FloorToInt((Mathf.Max(a.Attack, a.MAttack) * 1.5f + 10f) * lightBeatsDark), new AttackData(leader, bat, Skill.EAttackType.Holy, 1.5f, 10f).FinalDamage);
                // Dark beats Light too; against the Thief (Dark) the bat's hit is not amplified, and armour cuts it.
                BaseRoleControl thief = play.Stage.PartnerRoles[0];
                // With rate 1 and offset 0, the bat's base hit is just its Attack. No ArmorIgnore
                // term is subtracted on its side.
                float batHit = d.Attack;
                float onThief = batHit * batHit / (8f * thief.CurrentAttrib.Armor + batHit);
                Assert.Equal(Mathf.FloorToInt(onThief), new AttackData(bat, thief, Skill.EAttackType.Physic, 1f, 0f).FinalDamage);
                // Against the Light leader, the bat's hit takes the same 2.5 factor, as Dark beats
                // Light.
                Assert.Equal(Mathf.FloorToInt(batHit * batHit / (8f * a.Armor + batHit) * lightBeatsDark), new AttackData(bat, leader, Skill.EAttackType.Physic, 1f, 0f).FinalDamage);

                // A crit doubles the damage and is shown as one: the bat (level 2) has a crit rate over the level 1 party; Holy never crits,
                // nor does the leader with no Critical against a higher level.
                AttackData.Rand = new FixedRandom(0);
                AttackData crit = new AttackData(bat, thief, Skill.EAttackType.Physic, 1f, 0f);
                Assert.True(crit.IsCritical);
                // The crit doubles the damage before flooring: an onThief of 7.6 gives 15, not 14.
                Assert.Equal(Mathf.FloorToInt(2f * onThief), crit.FinalDamage);
                Assert.False(new AttackData(bat, thief, Skill.EAttackType.Holy, 1f, 0f).IsCritical);
                Assert.False(new AttackData(leader, bat, Skill.EAttackType.Physic, 1f, 0f).IsCritical);
            }
        }

        [Fact]
        public void AnAttackingWaterMonstersFourBallsHitTheLeaderBesideIt()
        {
            using (Play play = Play.PastTheTutorial())
            {
                MonstersOfStage1(play, "60"); // Water Spitter: Attack, Water; four balls out (FourWayCross), magic
                play.EnterStage("1", "2");
                ToTheMonster(play);
                int hp = play.Stage.LeaderRole.Hp;

                int balls = 0;
                // The test polls in 0.2 s steps for up to 10 s, until the leader first loses HP.
                // balls keeps the most enemy spell items seen at one time.
                for (int i = 0; i < 50 && play.Stage.LeaderRole.Hp == hp; i++)
                {
                    play.Type("wait 0.2");
                    balls = Mathf.Max(balls, play.Stage.EnemySpellItmeList.Count);
                }

                Assert.Equal(4, balls);
                Assert.True(play.Stage.LeaderRole.Hp < hp);
            }
        }

        [Fact]
        public void AnAttackingDarkMonstersBallHitsThePartyAlsoWhenItsSkillHasNoTargetEffect()
        {
            using (Play play = Play.PastTheTutorial())
            {
                MonstersOfStage1(play, "63"); // Shadow Bat: Attack, Dark; its ball falls on the leader's block of the casting
                // The Dark/Attack skill row loses its target effect before the stage starts. The
                // hit must still land without it.
                global::Monster.MonsterSkillMainTableData.GetTableData(Role.EElementType.Dark, Game.Monster.EFightType.Attack).TargetFx = "";
                play.EnterStage("1", "2");
                ToTheMonster(play);
                play.Type("wait 4");

                // Any party member below full HP passes.
                Assert.Contains(play.Stage.PartyRoles, x => x.Hp < x.MaxHp); // the one on the block marked at the casting
            }
        }

        [Fact]
        public void AnObstacleFireMonsterSetsTheBlocksAroundItOnFireAndTheFireBurnsTheLeaderStandingThere()
        {
            using (Play play = Play.PastTheTutorial())
            {
                MonstersOfStage1(play, "68"); // Ember Golem: Obstacle, Fire
                play.EnterStage("1", "2");
                ToTheMonster(play);
                // The test polls for up to 8 s until the leader's own block is on fire.
                for (int i = 0; i < 40 && !play.Stage.NowNode.Block.IsFire; i++)
                {
                    play.Type("wait 0.2");
                }
                // HP is read only once the fire is under the leader, so the loss checked after
                // "wait 2" comes while the leader stands there.
                int hp = play.Stage.LeaderRole.Hp;

                Assert.True(play.Stage.NowNode.Block.IsFire);
                // More than one block on fire: the flames spread beyond the leader's block.
                Assert.True(Map.Instance.Generator.RealBlocksMap.Count(x => x.IsFire) > 1);
                play.Type("wait 2");
                Assert.True(play.Stage.LeaderRole.Hp < hp);
            }
        }

        [Fact]
        public void VinesOfAnObstacleWoodMonsterHoldTheLeaderWhoStepsOnThemUntilTheirBuffEnds()
        {
            using (Play play = Play.PastTheTutorial())
            {
                MonstersOfStage1(play, "33"); // Vine Golem: Obstacle, Wood; its vines give buff D05 (no moving, 2 s)
                play.EnterStage("1", "2");
                ToTheMonster(play);
                // The test waits until the block the leader came from, (1,0), is vined.
                for (int i = 0; i < 40 && !play.BlockAt(1, 0).IsVined; i++)
                {
                    play.Type("wait 0.2");
                }
                Assert.True(play.BlockAt(1, 0).IsVined);

                // Stepping back onto the vines gives the leader buff D05.
                play.Tap(1, 0);

                Assert.Equal(new Vector2(1, 0), play.Stage.NowNode.Coordinate);
                Assert.Contains("D05", play.Stage.LeaderRole.Buffs.BuffControls.Select(x => x.BuffData.Id));
                Assert.False(play.Stage.LeaderRole.CanMove);
                // The refusal text is printed, and the position check below confirms the leader
                // did not move.
                Assert.Contains("LeaderRole BuffControl.CanMove is false!", play.Type("tap 0 -180"));
                Assert.Equal(new Vector2(1, 0), play.Stage.NowNode.Coordinate);
                // Two seconds matches the buff length, after which moving is allowed again.
                play.Type("wait 2");
                Assert.True(play.Stage.LeaderRole.CanMove);
            }
        }

        [Fact]
        public void WithFullSpTheCrusadersActiveSkillShowsItsBoardThenHitsTheMonsterAhead()
        {
            using (Play play = Play.PastTheTutorial())
            {
                MonstersOfStage1(play, "71"); // Shade Golem: Obstacle, Dark, which does nothing but stand
                play.EnterStage("1", "2");
                // With SP not yet full, using the skill prints no RunActiveSkill.
                string early = play.Type("GameHUD.UseSkill " + play.RoleIcon("1", onTheHud: true));
                Assert.DoesNotContain("RunActiveSkill", early);
                // Twenty seconds fills SP, and the next assert expects exactly MaxSP, not more.
                play.Type("wait 20");
                ToTheMonster(play);
                Assert.Equal(MiscSetting.Instance.MaxSP, play.Stage.LeaderRole.Sp);
                AttackData.Rand = new FixedRandom(9999);
                // This overload works out the active skill's own damage, with crits off.
                int damage = new AttackData(play.Stage.LeaderRole, Monster, play.Stage.LeaderRole.RoleSkill.ActiveSkill).FinalDamage;

                // The "screen" command returns the UI text, where the skill board's name label is
                // looked for.
                string board = play.Type("GameHUD.UseSkill " + play.RoleIcon("1", onTheHud: true), "screen");

                Assert.Contains("SkillNameText: Crusader Active", board);
                Assert.True(play.Stage.LeaderRole.IsActiveSkillUsing);
                int hp = Monster.Hp;
                // The hit comes after the board's animation ends, hence the HP read just before
                // it.
                play.Type("PlayerActiveSkillBoardUI.OnAnimationEnd", "wait 1");
                Assert.True(Monster.Hp <= hp - damage, "hp " + hp + " -> " + Monster.Hp + " damage " + damage);
                play.Type("wait 2");
                Assert.False(play.Stage.LeaderRole.IsActiveSkillUsing);
                // Using the skill spends more than half of MaxSP.
                Assert.True(play.Stage.LeaderRole.Sp < MiscSetting.Instance.MaxSP / 2);
            }
        }

        [Fact]
        public void PartnerSkillsHitTheMonsterAheadOnTheirCooldownWithoutATap()
        {
            using (Play play = Play.PastTheTutorial())
            {
                MonstersOfStage1(play, "71"); // Shade Golem: Obstacle, Dark, which does nothing but stand
                play.EnterStage("1", "2");
                ToTheMonster(play);
                int hp = Monster.Hp;

                // No tap is made; only time passes, and the partners' skills alone must hurt the
                // monster.
                play.Type("wait 4");

                Assert.True(Monster.Hp < hp);
            }
        }

        [Fact]
        public void TheDebugMenusSleepDebuffKeepsThePartnersFromAttackingUntilItWearsOff()
        {
            using (Play play = Play.PastTheTutorial())
            {
                MonstersOfStage1(play, "71");
                play.EnterStage("2", "1"); // the Thief leads; the Crusader follows
                ToTheMonster(play);
                // With the Thief leading, the first partner is the Crusader.
                PartnerRoleControl crusader = play.Stage.PartnerRoles[0];

                // The DailyQuest GUI is opened, then its debug entry adds the sleep debuff,
                // expected as D02 on the partner.
                play.Type("gui DailyQuest", "gui Add Debuff sleep");

                Assert.Contains("D02", crusader.Buffs.BuffControls.Select(x => x.BuffData.Id));
                Assert.False(crusader.CanAttack);
                Assert.False(crusader.CanUseSkill);
                // After five seconds the debuff has worn off, and attacking is allowed again.
                play.Type("wait 5");
                Assert.True(crusader.CanAttack);
            }
        }
    }
}
