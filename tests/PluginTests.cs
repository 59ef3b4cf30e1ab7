/*
 * Exercises the plugin through the stubs on one shared run. The static constructor writes a config
 * file setting the Halcyonite HealthMultiplier to 3, loads the shrine content, adds the plugin and
 * fires onLoad once for the class. It writes the file first because the config is read when the
 * plugin is constructed. Each test sets the static config entries it depends on, begins a stage
 * and inspects what spawned; entries a test leaves unset keep an earlier test's value.
 */
using System.IO;
using GuaranteedHalcyonShrine;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        static readonly Run run;

        static PluginTests()
        {
            Directory.CreateDirectory("BepInEx/config");
            File.WriteAllText("BepInEx/config/custom.GuaranteedHalcyonShrine.cfg", "[Halcyonite]\nHealthMultiplier = 3\n");
            RoR2Application.LoadContent();
            new GameObject().AddComponent<GuaranteedHalcyonShrinePlugin>();
            RoR2Application.onLoad();
            NetworkServer.active = true;
            run = Run.instance = new GameObject().AddComponent<Run>();
        }

        static HalcyoniteShrineInteractable BeginStage(int clearCount, SceneType sceneType = SceneType.Stage)
        {
            run.BeginStage(clearCount, sceneType);
            // A null result means no shrine was instantiated this stage, since BeginStage clears
            // the scene list and only Instantiate fills it.
            return Object.FindObjectOfType<HalcyoniteShrineInteractable>();
        }

        /// <summary>
        /// Clear counts 0 and 1 are the first two stages; counts 5 and 11 get a shrine only when
        /// ApplyOnLoops is on.
        /// </summary>
        [Theory]
        [InlineData(0, false, true)]
        [InlineData(1, false, true)]
        [InlineData(2, false, false)]
        [InlineData(5, false, false)]
        [InlineData(5, true, true)]
        [InlineData(11, true, true)]
        public void GuaranteesShrineOnStagesOneAndTwo(int clearCount, bool applyOnLoops, bool expected)
        {
            GuaranteedHalcyonShrinePlugin.ApplyOnLoops.Value = applyOnLoops;
            Assert.Equal(expected, (bool)BeginStage(clearCount));
        }

        [Fact]
        public void NoShrineOffStageOrBesideAnother()
        {
            Assert.False(BeginStage(0, SceneType.Intermission));
            BeginStage(0);
            // Raising the event a second time on a stage that already has a shrine must still
            // leave exactly one.
            SceneDirector.onPostPopulateSceneServer(null);
            Assert.Single(Object.sceneObjects, g => g.GetComponent<HalcyoniteShrineInteractable>());
        }

        [Theory]
        [InlineData(false, "HalcyoniteBody", true, false, true, true, true)]
        [InlineData(true, "HalcyoniteBody", true, false, true, true, true)]
        [InlineData(false, "HalcyoniteBody", false, true, true, true, true)]
        [InlineData(false, "HalcyoniteBody", false, false, true, true, false)]
        [InlineData(false, "HalcyoniteBody", false, false, false, true, true)]
        [InlineData(false, "LemurianBody", true, false, true, true, false)]
        [InlineData(false, "HalcyoniteBody", true, false, true, false, false)]
        public void BuffsShrineHalcyoniteOnceFromConfig(bool activationDirector, string body, bool eliteBuff, bool eliteEquipment, bool gildedOnly, bool enabled, bool buffed)
        {
            GuaranteedHalcyonShrinePlugin.GildedOnly.Value = gildedOnly;
            GuaranteedHalcyonShrinePlugin.BuffEnabled.Value = enabled;
            var shrine = BeginStage(0);
            var director = activationDirector ? shrine.activationDirector : shrine.combatDirector;
            var master = director.Spawn(body, eliteBuff ? DLC2Content.Buffs.EliteAurelionite : null, eliteEquipment ? DLC2Content.Equipment.EliteAurelioniteEquipment : null);
            // Spawn has already raised this event once, so this second call checks that a repeated
            // event does not stack the boosts.
            director.onSpawnedServer.Invoke(master);
            var inventory = master.GetComponent<Inventory>();
            // No boost may be present at 0.4 seconds but it must be there by 0.6, so it is given
            // after a wait that ends between the two.
            Time.Advance(0.4f);
            Assert.Equal(0, inventory.GetItemCount(RoR2Content.Items.BoostHp));
            Time.Advance(0.2f);
            Assert.Equal(buffed ? 20 : 0, inventory.GetItemCount(RoR2Content.Items.BoostHp));
            Assert.Equal(buffed ? 10 : 0, inventory.GetItemCount(RoR2Content.Items.BoostDamage));
        }
    }
}
