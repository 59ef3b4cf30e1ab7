// The host's part: loads the plugin as the mod loader would, then plays a run of seven stages around it.
using System;
using AlloyEncounters;
using GuaranteedHalcyonShrine;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

// AddComponent runs the plugin's constructor, which reads its config file, and then its Awake, so
// the plugin is set up before onLoad below fires.
RoR2Application.LoadContent();
new GameObject().AddComponent<GuaranteedHalcyonShrinePlugin>();
RoR2Application.onLoad?.Invoke();
NetworkServer.active = true;
var run = Run.instance = new GameObject().AddComponent<Run>();
for (int stage = 1; stage <= 7; stage++)
{
    Console.WriteLine($"Stage {stage}:");
    // Stage numbers count from 1 but the clear count from 0; each BeginStage clears the scene
    // list, makes a fresh DirectorCore and raises onPostPopulateSceneServer.
    run.BeginStage(stage - 1, SceneType.Stage);
    var shrine = UnityEngine.Object.FindObjectOfType<HalcyoniteShrineInteractable>();
    // Only objects made by Instantiate are found, so a stage where nothing spawned a shrine is
    // skipped.
    if (!shrine) continue;
    var gilded = shrine.combatDirector.Spawn("HalcyoniteBody", DLC2Content.Buffs.EliteAurelionite);
    var plain = shrine.activationDirector.Spawn("HalcyoniteBody");
    // Moves the stub clock one second, so coroutine steps that fall due within it run before the
    // counts are read.
    Time.Advance(1f);
    foreach (var (name, master) in new[] { ("gilded", gilded), ("plain", plain) })
    {
        var inventory = master.GetComponent<Inventory>();
        Console.WriteLine($"  {name} Halcyonite: BoostHp {inventory.GetItemCount(RoR2Content.Items.BoostHp)}, BoostDamage {inventory.GetItemCount(RoR2Content.Items.BoostDamage)}");
    }
}

var unit = new GameObject();
var marker = unit.AddComponent<AlloyMarker>();
marker.kind = AlloyMarker.Kind.SirenHunter;
marker.invulnerable = true;
var found = unit.GetComponent<AlloyMarker>();
Console.WriteLine($"AlloyMarker: {found.kind}, invulnerable {found.invulnerable}, statsApplied {found.statsApplied}, dropsGiven {found.dropsGiven}");
