// Stand-in for the game: its content, catalogs, run and stages, the shrine and its directors, as the plugin and its host call them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;

namespace RoR2
{
    public enum BodyIndex { None = -1 }
    public enum EquipmentIndex { None = -1 }
    public enum SceneType { Stage, Intermission }

    public class ItemDef : ScriptableObject { }
    public class BuffDef : ScriptableObject { }
    public class EquipmentDef : ScriptableObject { public EquipmentIndex equipmentIndex; }
    public class SceneDef : ScriptableObject { public SceneType sceneType; }
    public class InteractableSpawnCard : ScriptableObject { public GameObject prefab; }

    public static class RoR2Content
    {
        public static class Items { public static readonly ItemDef BoostHp = new(), BoostDamage = new(); }
    }

    public static class DLC2Content
    {
        public static class Buffs { public static readonly BuffDef EliteAurelionite = new(); }
        public static class Equipment { public static readonly EquipmentDef EliteAurelioniteEquipment = new() { equipmentIndex = 0 }; }
    }

    public static class BodyCatalog
    {
        static readonly string[] bodyNames = { "HalcyoniteBody", "LemurianBody" };
        public static BodyIndex FindBodyIndex(string name) => (BodyIndex)Array.IndexOf(bodyNames, name);
    }

    public static class SceneCatalog
    {
        public static SceneDef mostRecentSceneDef;
    }

    public static class RoR2Application
    {
        public static Action onLoad;

        public static void LoadContent()
        {
            var shrine = new GameObject();
            shrine.AddComponent<HalcyoniteShrineInteractable>();
            Addressables.assets["RoR2/DLC2/iscShrineHalcyonite.asset"] = new InteractableSpawnCard { prefab = shrine };
        }
    }

    public class Run : MonoBehaviour
    {
        public static Run instance;
        public int stageClearCount;
        /// <summary>
        /// Here this is a System.Random, unlike the game, where stageRng is an Xoroshiro128Plus.
        /// </summary>
        public Random stageRng = new();

        public void BeginStage(int clearCount, SceneType sceneType)
        {
            stageClearCount = clearCount;
            sceneObjects.Clear();
            SceneCatalog.mostRecentSceneDef = new SceneDef { sceneType = sceneType };
            DirectorCore.instance = new GameObject().AddComponent<DirectorCore>();
            SceneDirector.onPostPopulateSceneServer?.Invoke(new GameObject().AddComponent<SceneDirector>());
        }
    }

    public class SceneDirector : MonoBehaviour
    {
        public static Action<SceneDirector> onPostPopulateSceneServer;
    }

    public class DirectorPlacementRule
    {
        public enum PlacementMode { Random }
        public PlacementMode placementMode;
    }

    public class DirectorSpawnRequest
    {
        public readonly InteractableSpawnCard spawnCard;
        /// <summary>
        /// The placement rule and rng are dropped, unlike the game, which keeps them on the request
        /// to place the spawn.
        /// </summary>
        public DirectorSpawnRequest(InteractableSpawnCard spawnCard, DirectorPlacementRule placementRule, Random rng) => this.spawnCard = spawnCard;
    }

    public class DirectorCore : MonoBehaviour
    {
        public static DirectorCore instance;
        /// <summary>
        /// This always instantiates the card's prefab with no placement, unlike the game, which
        /// places it by the request's rule and returns null when no spot is found.
        /// </summary>
        public GameObject TrySpawnObject(DirectorSpawnRequest request) => Instantiate(request.spawnCard.prefab);
    }

    public class HalcyoniteShrineInteractable : MonoBehaviour
    {
        public CombatDirector combatDirector, activationDirector;

        void Start()
        {
            combatDirector = gameObject.AddComponent<CombatDirector>();
            activationDirector = gameObject.AddComponent<CombatDirector>();
        }
    }

    public class CombatDirector : MonoBehaviour
    {
        public UnityEvent<GameObject> onSpawnedServer = new();

        public GameObject Spawn(string bodyName, BuffDef buff = null, EquipmentDef equipment = null)
        {
            var masterObject = new GameObject();
            var master = masterObject.AddComponent<CharacterMaster>();
            master.inventory = masterObject.AddComponent<Inventory>();
            master.inventory.currentEquipmentIndex = equipment ? equipment.equipmentIndex : EquipmentIndex.None;
            master.body = new GameObject().AddComponent<CharacterBody>();
            master.body.bodyIndex = BodyCatalog.FindBodyIndex(bodyName);
            if (buff) master.body.buffs.Add(buff);
            onSpawnedServer.Invoke(masterObject);
            return masterObject;
        }
    }

    public class CharacterMaster : MonoBehaviour
    {
        public Inventory inventory;
        internal CharacterBody body;
        public CharacterBody GetBody() => body;
    }

    public class CharacterBody : MonoBehaviour
    {
        public BodyIndex bodyIndex;
        internal readonly List<BuffDef> buffs = new();
        public bool HasBuff(BuffDef buffDef) => buffs.Contains(buffDef);
    }

    public class Inventory : MonoBehaviour
    {
        public EquipmentIndex currentEquipmentIndex;
        readonly Dictionary<ItemDef, int> items = new();
        public void GiveItemPermanent(ItemDef itemDef, int count) => items[itemDef] = GetItemCount(itemDef) + count;
        public int GetItemCount(ItemDef itemDef) => items.GetValueOrDefault(itemDef);
    }
}
