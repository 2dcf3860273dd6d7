/*
 * Runs the plug-in end to end against the stubbed game and engine classes. Each test builds a
 * fresh Player, starts the plug-in on a manager object as the example does, and destroys it in
 * Dispose so its Harmony patches come off again. Tests write levels straight into Skill.m_level,
 * call the patched game methods, and compare the results with what the game's own formulas would
 * give. Log lines are read by swapping Console.Out. Patches, Player.m_localPlayer and
 * Launch.Settings are process-wide, so each test depends on the previous one's teardown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using TalsaRix.API;
using TalsaRix.Core;
using UnityEngine;
using Xunit;

// The plug-in, the game's classes and Harmony are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalsaRix.Tests
{
    /// <summary>
    /// Each test starts the plug-in as the example does and shuts it down afterwards.
    /// </summary>
    public sealed class PluginTests : IDisposable
    {
        /// <summary>
        /// Static because Harmony calls Break with no test instance; it decides whether Break
        /// passes instructions through or throws.
        /// </summary>
        private static bool breakPatching;
        private readonly string startLog;
        private Launch plugin;
        /// <summary>
        /// Built before the constructor body runs, so this player is Player.m_localPlayer when the
        /// plug-in starts.
        /// </summary>
        private readonly Player player = new Player();

        public PluginTests()
        {
            // Captured so the first test can check the bootstrap lines without starting the
            // plug-in a second time.
            startLog = Capture(() => plugin = new GameObject("BepInEx_Manager").AddComponent<Launch>());
        }

        /// <summary>
        /// Tests that destroyed the plug-in themselves get OnDestroy a second time here.
        /// </summary>
        public void Dispose() => UnityEngine.Object.Destroy(plugin);

        [Fact]
        public void StartAppliesEveryPatchAndShutdownRemovesThem()
        {
            // The count covers every patch class the plug-in applies, so it changes whenever one
            // is added or removed.
            Assert.Contains("[BNS bootstrap 4/5] Harmony patch classes applied: 26.", startLog);
            Assert.Contains("[BNS bootstrap 5/5]", startLog);
            Assert.DoesNotContain("Warning", startLog);
            Assert.True(Harmony.HasAnyPatches(Launch.PluginGuid));

            UnityEngine.Object.Destroy(plugin);
            Assert.False(Harmony.HasAnyPatches(Launch.PluginGuid));
            Assert.Null(Launch.Settings);
        }

        [Fact]
        public void FailedPatchRollsBackTheWholeSet()
        {
            // Shuts down the constructor's plug-in first, so the blocker is the only patch on
            // GetTotalSkill when the plug-in starts again.
            UnityEngine.Object.Destroy(plugin);
            var blocker = new Harmony("tests.blocker");
            blocker.Patch(AccessTools.Method(typeof(Skills), "GetTotalSkill"), transpiler: new HarmonyMethod(typeof(PluginTests), nameof(Break)));
            // Set only after the blocker's own Patch call went through. From here on, any re-patch
            // of GetTotalSkill runs Break, which throws, so the plug-in's patch of that method
            // fails.
            breakPatching = true;
            try
            {
                string log = Capture(() => plugin = new GameObject("BepInEx_Manager").AddComponent<Launch>());
                Assert.Contains("Harmony patch failed: TalsaRix.Patches.Skills_GetTotalSkill_Patch", log);
                Assert.Contains("Fatal initialization error", log);
                Assert.DoesNotContain("bootstrap 4/5", log);
                // Patches applied before the failing class must come off too, and Settings must
                // stay unset.
                Assert.False(Harmony.HasAnyPatches(Launch.PluginGuid));
                Assert.Null(Launch.Settings);
            }
            finally
            {
                // Cleared before unpatching, so Break passes instructions through if Harmony runs
                // it again while the blocker comes off.
                breakPatching = false;
                blocker.UnpatchAll(blocker.Id);
            }
        }

        [Fact]
        public void SkillFactorGoesBelowZero()
        {
            // A level of -50 gives a factor of -0.5, where the game's Clamp01 would give 0; a
            // multiplier of 2 then gives -0.5 * 2 = -1.
            Level(Skills.SkillType.Run, -50f);
            Assert.Equal(-0.5f, player.GetSkills().GetSkillFactor(Skills.SkillType.Run));
            Launch.Settings.NegativeEffectMultiplier.Value = 2f;
            Assert.Equal(-1f, player.GetSkills().GetSkillFactor(Skills.SkillType.Run));
        }

        [Fact]
        public void RaiseClimbsTheNegativeBandAndStopsAtZero()
        {
            // At -8.2, Raise(7) adds 7 points. The expected 0.5 progress means this level needs
            // 14, so the second Raise reaches 14 and lifts the level by one to -7.2.
            Skills.Skill skill = Level(Skills.SkillType.Bows, -8.2f);
            Assert.False(skill.Raise(7f));
            Assert.Equal(0.5f, skill.GetLevelPercentage());
            Assert.True(skill.Raise(7f));
            Assert.Equal(-7.2f, skill.m_level, 4);

            // From -0.4 a plain level-up would give 0.6, but the climb out of the negative band is
            // expected to end exactly at 0.
            skill.m_level = -0.4f;
            Assert.True(skill.Raise(1f));
            Assert.Equal(0f, skill.m_level);
        }

        [Fact]
        public void HardDeathCrossesZeroAndRefreshesTheOpenDialog()
        {
            var dialog = new GameObject("SkillsDialog").AddComponent<SkillsDialog>();
            // The test never calls Setup, so any level text the dialog shows afterwards must come
            // from lowering the skills.
            InventoryGui.instance = new InventoryGui { m_skillsDialog = dialog };
            Level(Skills.SkillType.Bows, 30f);
            Level(Skills.SkillType.Run, 0.5f);
            Level(Skills.SkillType.Swim, -20f);

            // With factor 0.05, 30 loses 1.5 to reach 28.5. 0.5 falls to -0.5 rather than the
            // game's 0.475. -20 drops to -21, where the game's level * factor would lift it to
            // -19.
            string shown = Capture(() => player.GetSkills().LowerAllSkills(0.05f));
            InventoryGui.instance = null;

            Assert.Equal(new[] { 28.5f, -0.5f, -21f }, player.GetSkills().GetSkillList().Select(skill => skill.m_level));
            Assert.Contains("$msg_skills_lowered", shown);
            // Element 1 is Run at -0.5, shown as -1, so the text is floored, not truncated toward
            // zero.
            Assert.Equal("-1", LevelText(dialog, 1));
        }

        [Fact]
        public void NegativeSkillsTakeNoRoomUnderTheCap()
        {
            // Levels are written directly, so no rebalance runs. A total of 100 means -80 counts
            // as 0, where the game's plain sum would be 20.
            player.GetSkills().m_useSkillCap = true;
            Level(Skills.SkillType.Bows, 60f);
            Level(Skills.SkillType.Run, 40f);
            Level(Skills.SkillType.Swim, -80f);
            Assert.Equal(100f, player.GetSkills().GetTotalSkill());
        }

        [Fact]
        public void RaiseSkillCommandGoesBelowZero()
        {
            // 10 - 30 gives -20; the game's console clamp would have lifted that to 0.
            Level(Skills.SkillType.Bows, 10f);
            player.GetSkills().CheatRaiseSkill("bows", -30f);
            Assert.Equal(-20f, player.GetSkills().GetSkillLevel(Skills.SkillType.Bows));
        }

        [Fact]
        public void SaveAndLoadClampLevelsOutsideTheRange()
        {
            // Saving also clamps the live level: -150 becomes -100.
            Level(Skills.SkillType.Bows, -150f);
            player.GetSkills().Save(new ZPackage());
            Assert.Equal(-100f, player.GetSkills().GetSkillLevel(Skills.SkillType.Bows));

            var package = new ZPackage();
            // While disabled, the game's Save writes 150 unclamped, which gives Load an
            // out-of-range level to handle.
            Launch.Settings.Enabled.Value = false;
            Level(Skills.SkillType.Bows, 150f);
            player.GetSkills().Save(package);
            Launch.Settings.Enabled.Value = true;

            package.SetPos(0);
            // SetPos(0) rewinds the stream, which the writes left at its end. Load then reads 150
            // back and is expected to cap it at 100.
            player.GetSkills().Load(package);
            Assert.Equal(100f, player.GetSkills().GetSkillLevel(Skills.SkillType.Bows));
        }

        [Fact]
        public void DialogRoundsNegativeLevelsDown()
        {
            // -3.2 is expected to show as -4, the next whole number down.
            Level(Skills.SkillType.Bows, -3.2f);
            var dialog = new GameObject("SkillsDialog").AddComponent<SkillsDialog>();
            dialog.Setup(player);
            Assert.Equal("-4", LevelText(dialog, 0));
        }

        [Fact]
        public void BloodMagicSummonAndShieldKeepTheirFloors()
        {
            // At -100 the game's formulas give a summon multiplier of 1 + (-100 * 0.01) = 0 and a
            // shield of 100 + (-100 * 2) = -100. The test expects the factor cut to 0.0075, giving
            // 1 - 0.75 = 0.25, and a shield of 25.
            Level(Skills.SkillType.BloodMagic, -100f);
            var summon = new SpawnAbility { m_copySkill = Skills.SkillType.BloodMagic, m_copySkillToRandomFactor = 0.01f };
            summon.Setup(player, default, 0f, null, null, null);
            Assert.Equal(0.0075f, summon.m_copySkillToRandomFactor, 5);
            Assert.Equal(0.25f, summon.m_summonMultiplier, 4);

            var shield = new SE_Shield { m_levelUpSkillOnBreak = Skills.SkillType.BloodMagic, m_absorbDamage = 100f, m_absorbDamagePerSkillLevel = 2f };
            shield.SetLevel(1, -100f);
            Assert.Equal(25f, shield.m_totalAbsorbDamage, 3);
        }

        [Fact]
        public void ApiReadsSetsAndMovesLevels()
        {
            // -150 is expected to clamp to -100 and come back in level. Adding +30 then gives -70,
            // and a penalty factor of -0.7.
            Assert.True(NegativeSkillsApi.TrySetLevel(player, Skills.SkillType.Bows, -150f, true, out float level));
            Assert.Equal(-100f, level);
            Assert.True(NegativeSkillsApi.TryModifyLevel(player, Skills.SkillType.Bows, 30f, true, out level));
            Assert.Equal(-70f, NegativeSkillsApi.GetRawLevel(player, Skills.SkillType.Bows));
            Assert.Equal(-0.7f, NegativeSkillsApi.GetPenaltyFactor(player, Skills.SkillType.Bows), 4);

            // SkillType.None and a null player both give false instead of throwing.
            Assert.False(NegativeSkillsApi.TrySetLevel(player, Skills.SkillType.None, 1f, true, out level));
            Assert.False(NegativeSkillsApi.TryModifyLevel((Player)null, Skills.SkillType.Bows, 1f, true, out level));
        }

        [Fact]
        public void DisabledLeavesTheGameAsItIs()
        {
            // While disabled, every call below takes the game's own path. The cheat clamps 10 - 30
            // to 0, Swim's factor clamps to 0, and the total just adds 0 and -20.
            Launch.Settings.Enabled.Value = false;
            Skills skills = player.GetSkills();
            skills.m_useSkillCap = true;
            Level(Skills.SkillType.Bows, 10f);
            Level(Skills.SkillType.Swim, -20f);
            skills.CheatRaiseSkill("Bows", -30f);
            Assert.Equal(0f, skills.GetSkillLevel(Skills.SkillType.Bows));
            Assert.Equal(0f, skills.GetSkillFactor(Skills.SkillType.Swim));
            Assert.Equal(-20f, skills.GetTotalSkill());

            // The game's formula lifts a negative level: -20 - (-20 * 0.05) = -19.
            Capture(() => skills.LowerAllSkills(0.05f));
            Assert.Equal(-19f, skills.GetSkillLevel(Skills.SkillType.Swim));
            Level(Skills.SkillType.Swim, -3.2f);
            var dialog = new GameObject("SkillsDialog").AddComponent<SkillsDialog>();
            dialog.Setup(player);
            // The game's (int) cast truncates -3.2 toward zero, giving -3. Swim is element 1
            // because Bows was added first.
            Assert.Equal("-3", LevelText(dialog, 1));
        }

        /// <summary>
        /// Each row gives the skill to set, a probe that reads one effect from a player, and the
        /// expected sign of (effect at -100 minus effect at 0): -1 where the value should fall, 1
        /// where it should rise.
        /// </summary>
        public static TheoryData<Skills.SkillType, Func<Player, float>, int> Effects => new TheoryData<Skills.SkillType, Func<Player, float>, int>
        {
            { Skills.SkillType.Bows, p => { p.GetSkills().GetRandomSkillRange(out float min, out float max, Skills.SkillType.Bows); return max - min; }, -1 },
            { Skills.SkillType.Bows, p => p.GetSkills().GetRandomSkillFactor(Skills.SkillType.Bows), -1 },
            { Skills.SkillType.Run, p => { p.CheckRun(1f); return p.m_stamina; }, -1 },
            { Skills.SkillType.Swim, p => { p.OnSwimming(1f); return p.m_stamina; }, -1 },
            { Skills.SkillType.Jump, p => p.GetDodgeStaminaUse(), 1 },
            { Skills.SkillType.Sneak, p => { p.OnSneaking(1f); return p.m_stamina; }, -1 },
            { Skills.SkillType.Sneak, p => { p.UpdateStealth(); return p.m_stealthFactor; }, 1 },
            { Skills.SkillType.Bows, p => { p.m_attackDrawTime = 1f; return p.GetAttackDrawPercentage(); }, -1 },
            { Skills.SkillType.Crossbows, p => new ItemDrop.ItemData().GetWeaponLoadingTime(), 1 },
            { Skills.SkillType.Ride, p => { var sadle = new Sadle(); sadle.UpdateRiding(1f); return sadle.m_stamina; }, -1 },
            { Skills.SkillType.Fishing, p => { var fishing = new FishingFloat(); fishing.FixedUpdate(); return fishing.m_pullStrength; }, -1 },
            { Skills.SkillType.Fishing, p => { var fishing = new FishingFloat(); fishing.FixedUpdate(); return fishing.m_staminaUse; }, 1 },
            { Skills.SkillType.Farming, p => { var piece = new Piece(); piece.Awake(); return piece.m_growTime; }, 1 },
            { Skills.SkillType.Farming, p => { var piece = new Piece(); piece.OnPlaced(); return piece.m_growTime; }, 1 },
            { Skills.SkillType.Farming, p => { var attack = new Attack { m_character = p }; attack.DoMeleeAttack(); return attack.m_harvestRadius; }, -1 },
            { Skills.SkillType.Bows, p => { var attack = new Attack { m_character = p, m_skillType = Skills.SkillType.Bows }; attack.FireProjectileBurst(); return attack.m_projectileSpread; }, 1 },
        };

        [Theory]
        [MemberData(nameof(Effects))]
        public void NegativeSkillCarriesEachEffectPastLevelZero(Skills.SkillType skillType, Func<Player, float> effect, int direction)
        {
            // A fresh Player for each level keeps the first call's stamina out of the second. Its
            // constructor also makes it Player.m_localPlayer, which the item, saddle, fishing and
            // piece probes read.
            float At(float level)
            {
                var actor = new Player();
                actor.GetSkills().GetSkill(skillType).m_level = level;
                return effect(actor);
            }

            // The game's Lerp clamps t to 0..1, so unpatched both calls give the same value and
            // the sign is 0. For example, CheckRun costs 10 stamina at either level.
            Assert.Equal(direction, Math.Sign(At(-100f) - At(0f)));
        }

        [Fact]
        public void SignedFormsMatchTheGameFromZeroUpAndKeepTheirFloorsBelow()
        {
            Assert.Equal(Mathf.Lerp(4f, 8f, 0.5f), NegativeSkillMath.SignedLerp(4f, 8f, 0.5f));
            Assert.Equal(Mathf.Lerp(4f, 8f, 0.5f), NegativeSkillMath.SafeHarvestLerp(4f, 8f, 0.5f));
            Assert.Equal(Mathf.Lerp(10f, 5f, 0.5f), NegativeSkillMath.SafeFishingLerp(10f, 5f, 0.5f));
            Assert.Equal(Mathf.Pow(0.5f, 2f), NegativeSkillMath.SignedPow(0.5f, 2f));

            // Unclamped, these would give 4 + 4 * -1 = 0 and 10 + 10 * -1 = 0. The expected 1 and
            // 2.5 are floors, the falling fishing form runs on to 15, and the signed square keeps
            // its minus sign.
            Assert.Equal(1f, NegativeSkillMath.SafeHarvestLerp(4f, 8f, -1f));
            Assert.Equal(2.5f, NegativeSkillMath.SafeFishingLerp(10f, 20f, -1f));
            Assert.Equal(15f, NegativeSkillMath.SafeFishingLerp(10f, 5f, -1f));
            Assert.Equal(-0.25f, NegativeSkillMath.SignedPow(-0.5f, 2f));
        }

        [Fact]
        public void TranspilerLeavesAMethodOfAnotherShapeUnchanged()
        {
            List<CodeInstruction> original = PatchProcessor.GetOriginalInstructions(AccessTools.Method(typeof(Player), "UpdateStealth"));
            string log = Capture(() =>
            {
                // UpdateStealth holds one Mathf.Lerp, so asking for 2 is expected only to log a
                // warning.
                TranspilerHelpers.ReplaceLerp(original, "Probe", 2);
                TranspilerHelpers.ReplaceSneakMath(original, "Probe", 1, 2);
            });
            Assert.Contains("Transpiler 'Probe' expected 2 Mathf.Lerp call(s), but found 1.", log);
            // The instruction list that was passed in must come back unrewritten, with no call
            // into NegativeSkillMath.
            Assert.DoesNotContain(original, instruction => instruction.operand is MethodInfo method && method.DeclaringType == typeof(NegativeSkillMath));
        }

        private static IEnumerable<CodeInstruction> Break(IEnumerable<CodeInstruction> instructions) =>
            breakPatching ? throw new InvalidOperationException("patching refused") : instructions;

        /// <summary>
        /// The plug-in's log writes to System.Console, so swapping Console.Out catches it. The
        /// finally restores the old writer even when the action throws.
        /// </summary>
        private static string Capture(Action action)
        {
            TextWriter console = System.Console.Out;
            var output = new StringWriter();
            System.Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(console);
            }

            return output.ToString();
        }

        /// <summary>
        /// Writes m_level directly, skipping every clamp, cap and rebalance.
        /// </summary>
        private Skills.Skill Level(Skills.SkillType skillType, float level)
        {
            Skills.Skill skill = player.GetSkills().GetSkill(skillType);
            skill.m_level = level;
            return skill;
        }

        /// <summary>
        /// The index follows the order GetSkillList returned when Setup ran.
        /// </summary>
        private static string LevelText(SkillsDialog dialog, int index) =>
            Utils.FindChild(dialog.m_elements[index].transform, "leveltext").GetComponent<TMPro.TMP_Text>().text;
    }
}
