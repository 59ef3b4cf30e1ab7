/*
 * Guarantees a Shrine of Halcyon on the first two stages of a run, and optionally on the matching
 * stages of later loops, then gives extra health and damage to the Halcyonites that shrine spawns.
 * Awake binds the settings, starts loading the shrine spawn card, looks up the Halcyonite body
 * index once the game has loaded, and registers two server-side paths. The spawn path runs after
 * each stage is populated and places a shrine if none exists. The buff path patches the shrine's
 * Start to listen to its combat directors, then buffs each spawned master after a short delay,
 * using a marker component so no master is buffed twice.
 */
using System;
using System.Collections;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace GuaranteedHalcyonShrine
{
    [BepInPlugin("custom.GuaranteedHalcyonShrine", "GuaranteedHalcyonShrine", "1.0.0")]
    [BepInDependency("Onyx.HalcyonKnight", BepInDependency.DependencyFlags.SoftDependency)]
    public class GuaranteedHalcyonShrinePlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set in Awake so the static callbacks have a MonoBehaviour on which to start the buff
        /// coroutine.
        /// </summary>
        internal static GuaranteedHalcyonShrinePlugin Instance;
        internal static ManualLogSource Log;

        internal static ConfigEntry<bool> GuaranteeStage1;
        internal static ConfigEntry<bool> GuaranteeStage2;
        internal static ConfigEntry<bool> ApplyOnLoops;
        internal static ConfigEntry<string> SpawnCardPath;

        internal static ConfigEntry<bool> BuffEnabled;
        internal static ConfigEntry<bool> GildedOnly;
        internal static ConfigEntry<float> HealthMultiplier;
        internal static ConfigEntry<float> DamageMultiplier;

        /// <summary>
        /// Stays null until the asynchronous load completes, and OnPostPopulateScene does nothing
        /// while it is null.
        /// </summary>
        private static InteractableSpawnCard shrineCard;
        /// <summary>
        /// Holds None until RoR2Application.onLoad runs, so no body matches the check in
        /// BuffWhenReady before then.
        /// </summary>
        private static BodyIndex halcyoniteBodyIndex = BodyIndex.None;

        private void Awake()
        {
            Instance = this;
            Log = Logger;

            GuaranteeStage1 = Config.Bind("Spawn", "GuaranteeStage1", true,
                "Guarantee a Shrine of Halcyon on stage 1.");
            GuaranteeStage2 = Config.Bind("Spawn", "GuaranteeStage2", true,
                "Guarantee a Shrine of Halcyon on stage 2.");
            ApplyOnLoops = Config.Bind("Spawn", "ApplyOnLoops", false,
                "If true, also guarantee on stages 6/7, 11/12, ...");
            SpawnCardPath = Config.Bind("Spawn", "SpawnCardPath", "RoR2/DLC2/iscShrineHalcyonite.asset",
                "Addressable path of the shrine spawn card. Alternative: RoR2/DLC2/iscShrineHalcyoniteTier1.asset");

            BuffEnabled = Config.Bind("Halcyonite", "Enabled", true,
                "Buff the Gilded Halcyonite spawned by the Shrine of Halcyon.");
            GildedOnly = Config.Bind("Halcyonite", "GildedOnly", true,
                "If true, only shrine-spawned Halcyonites with the Gilded (Aurelionite) elite affix are buffed. If false, every Halcyonite spawned by the shrine is buffed.");
            HealthMultiplier = Config.Bind("Halcyonite", "HealthMultiplier", 2f, "Max health multiplier (2 = double).");
            DamageMultiplier = Config.Bind("Halcyonite", "DamageMultiplier", 2f, "Damage multiplier (2 = double).");

            // Load the shrine spawn card.
            var handle = Addressables.LoadAssetAsync<InteractableSpawnCard>(SpawnCardPath.Value);
            // If the path does not resolve, the error is logged and the guarantee never runs for
            // this session.
            handle.Completed += h =>
            {
                shrineCard = h.Result;
                if (!shrineCard) Log.LogError("Shrine spawn card not found: " + SpawnCardPath.Value);
            };

            RoR2Application.onLoad += () =>
            {
                halcyoniteBodyIndex = BodyCatalog.FindBodyIndex("HalcyoniteBody");
            };

            // Guarantee logic: after the stage is populated.
            SceneDirector.onPostPopulateSceneServer += OnPostPopulateScene;

            // Hook spawned shrine monsters to buff them.
            var harmony = new Harmony("custom.GuaranteedHalcyonShrine");
            harmony.Patch(
                AccessTools.Method(typeof(HalcyoniteShrineInteractable), "Start"),
                postfix: new HarmonyMethod(typeof(GuaranteedHalcyonShrinePlugin), nameof(ShrineStartPostfix)));
        }

        private static void OnPostPopulateScene(SceneDirector director)
        {
            try
            {
                // The spawn is done only on the server, and only once a run exists and the card
                // has loaded.
                if (!NetworkServer.active || !Run.instance || !shrineCard) return;

                var scene = SceneCatalog.mostRecentSceneDef;
                if (!scene || scene.sceneType != SceneType.Stage) return;

                int clearCount = Run.instance.stageClearCount;
                if (clearCount >= 5 && !ApplyOnLoops.Value) return; // loops disabled

                // Stages repeat every five, so clear count 0 is stage 1 with index 0, count 1 is
                // stage 2 with index 1, and count 5 is stage 6, which maps to index 0 again when
                // loops are enabled.
                int index = clearCount % 5;
                bool wantShrine = index == 0 ? GuaranteeStage1.Value :
                                  index == 1 ? GuaranteeStage2.Value : false;
                if (!wantShrine) return;

                // Skip if a shrine already exists on this stage.
                if (UnityEngine.Object.FindObjectOfType<HalcyoniteShrineInteractable>()) return;

                var spawn = new DirectorSpawnRequest(shrineCard, new DirectorPlacementRule
                {
                    placementMode = DirectorPlacementRule.PlacementMode.Random
                }, Run.instance.stageRng);
                // A random placement driven by the stage RNG can fail, and in that case the shrine
                // is skipped for this stage with only a log line.
                var spawned = DirectorCore.instance.TrySpawnObject(spawn);
                Log.LogInfo(spawned ? "Spawned guaranteed Shrine of Halcyon." : "Failed to place Shrine of Halcyon.");
            }
            catch (Exception e)
            {
                // The exception is logged here so it does not escape into the scene director's
                // event.
                Log.LogError(e);
            }
        }

        private static void ShrineStartPostfix(HalcyoniteShrineInteractable __instance)
        {
            if (!NetworkServer.active || !__instance) return;
            // The shrine's CombatDirector fires onSpawnedServer with the spawned master.
            Hook(AccessTools.Field(typeof(HalcyoniteShrineInteractable), "combatDirector")?.GetValue(__instance) as CombatDirector);
            // Both fields are read by name through reflection, and if a field or its value is
            // missing, null is passed and Hook ignores it.
            Hook(AccessTools.Field(typeof(HalcyoniteShrineInteractable), "activationDirector")?.GetValue(__instance) as CombatDirector);
        }

        private static void Hook(CombatDirector director)
        {
            // Skipping a null director or event means a shrine without one of its directors still
            // gets the other hooked.
            if (director && director.onSpawnedServer != null)
                director.onSpawnedServer.AddListener(OnShrineSpawnedMonster);
        }

        private static void OnShrineSpawnedMonster(GameObject masterObject)
        {
            if (!BuffEnabled.Value || !masterObject) return;
            // The coroutine runs on Instance because this method is static.
            Instance.StartCoroutine(BuffWhenReady(masterObject));
        }

        private static IEnumerator BuffWhenReady(GameObject masterObject)
        {
            // Wait so the body is spawned and configured before buffing.
            yield return new WaitForSeconds(0.5f);
            // The master can be destroyed during the half-second wait, so it is checked again.
            if (!masterObject) yield break;

            var master = masterObject.GetComponent<CharacterMaster>();
            if (!master || !master.inventory) yield break;

            var body = master.GetBody();
            if (!body || body.bodyIndex != halcyoniteBodyIndex) yield break;

            // Shrine Halcyonites are gilded (Aurelionite elite). Skip if gilded-only and this isn't.
            if (GildedOnly.Value)
            {
                var aurelionite = DLC2Content.Buffs.EliteAurelionite;
                var aurelioniteEquip = DLC2Content.Equipment.EliteAurelioniteEquipment;
                // A body counts as gilded if it has either the Aurelionite elite buff or the
                // Aurelionite elite equipment.
                bool gilded = (aurelionite && body.HasBuff(aurelionite)) ||
                              (aurelioniteEquip && master.inventory.currentEquipmentIndex == aurelioniteEquip.equipmentIndex);
                if (!gilded) yield break;
            }

            // The marker stops a second buff if the same master is reported again, for example by
            // both directors.
            if (master.GetComponent<HalcyonBuffed>()) yield break;
            master.gameObject.AddComponent<HalcyonBuffed>();

            // Each BoostHp stack = +10% max health, each BoostDamage stack = +10% damage.
            int hpStacks = Mathf.Max(0, Mathf.RoundToInt((HealthMultiplier.Value - 1f) * 10f));
            int dmgStacks = Mathf.Max(0, Mathf.RoundToInt((DamageMultiplier.Value - 1f) * 10f));

            if (hpStacks > 0)
                master.inventory.GiveItemPermanent(RoR2Content.Items.BoostHp, hpStacks);
            if (dmgStacks > 0)
                master.inventory.GiveItemPermanent(RoR2Content.Items.BoostDamage, dmgStacks);

            // The logged percentages come from the rounded stack counts, not from the configured
            // multipliers.
            Log.LogInfo($"Buffed shrine Halcyonite: +{hpStacks * 10}% HP, +{dmgStacks * 10}% damage.");
        }
    }

    /// <summary>Marks a Halcyonite so it is only ever buffed once.</summary>
    public class HalcyonBuffed : MonoBehaviour { }
}
