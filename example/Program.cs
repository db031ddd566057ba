// Does the host's part: loads the plug-in as BepInEx would, starts the stand-in world, lists the
// collector pieces on the Hammer, then places one collector of each kind and plays them.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using FloraCollector;
using FloraCollector.Function;
using UnityEngine;
using Object = UnityEngine.Object;

// Set before the plug-in is added, because the BaseUnityPlugin constructor builds the config
// file's path from ConfigPath.
Paths.ConfigPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
GameObject bepInEx = new("BepInEx");
bepInEx.AddComponent<Plugin>();
GameWorld.Start();

PieceTable hammer = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
foreach (Piece piece in hammer.m_pieces.Select(prefab => prefab.GetComponent<Piece>()))
{
    string costs = string.Join(", ", piece.m_resources.Select(requirement => $"{requirement.m_resItem.gameObject.name} x{requirement.m_amount}"));
    Console.WriteLine($"{piece.gameObject.name}: at {piece.m_craftingStation.gameObject.name}, category {piece.m_category}, costs {costs}");
}

// Each clone comes from the scene's prefab of the same name and stands 10 units further along x
// (0, 10, 20 and so on); Instantiate runs Awake on it.
Collector[] collectors = hammer.m_pieces.Select((prefab, i) => Object.Instantiate(ZNetScene.instance.GetPrefab(prefab.name), new Vector3(10f * i, 0f, 0f), Quaternion.identity).GetComponent<Collector>()).ToArray();
// The clock moves 1900 s, then 86400 s more; UpdateTicks is called by hand because InvokeRepeating
// runs the method only once.
foreach (int seconds in new[] { 1900, 86400 })
{
    ZNet.instance.m_time = ZNet.instance.m_time.AddSeconds(seconds);
    Console.WriteLine($"\nAfter {seconds} s:");
    foreach (Collector collector in collectors)
    {
        collector.UpdateTicks();
        Console.WriteLine(collector.GetHoverText() + "\n");
    }
}

Humanoid player = new GameObject("Player").AddComponent<Humanoid>();
Console.WriteLine($"Extract from {collectors[0].gameObject.name}: {collectors[0].Interact(player, false, false)}");
// Prefabs are skipped, so only drops placed in the scene are listed.
foreach (ItemDrop drop in Object.FindObjectsOfType<ItemDrop>())
{
    Console.WriteLine($"Dropped {drop.gameObject.name} at {drop.transform.position}");
}

Console.WriteLine(collectors[0].GetHoverText());
Object.Destroy(bepInEx);
