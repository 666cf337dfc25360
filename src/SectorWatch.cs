/*
 * Runs after the player learns a biome sector and, for the local player only, shows a banner for
 * each variant not yet announced in the current world. The seen set is kept in the player's custom
 * data under one key per world name. It is parsed, updated by MarkSeen, and written back only when
 * it grew.
 */
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace BiomeVariants {
  /// <summary>The enter banner, for a variant, per character and world.</summary>
  [HarmonyPatch(typeof(Player), "AddKnownBiome")]
  internal static class SectorWatch {
    // Per world: a variant met in one world is a discovery again in the next.
    private const string SeenKeyPrefix = "zenmeria.BiomeVariants.seen.";

    private static void Postfix(Player __instance, BiomeSector biome) {
      if (__instance != Player.m_localPlayer || biome == null) {
        return;
      }

      var names = biome.AltBiomes.Select(a => a.m_name).ToList();
      string biomeName = Localization.instance.Localize(BiomeSector.GetBiomeName(biome.Biome));
      string Display(string name) {
        return Variants.DisplayName(Localization.instance.Localize(name), biomeName);
      }

      if (names.Count == 0 || !Plugin.AnnounceFirstVisit.Value || MessageHud.instance == null) {
        return;
      }

      string world = ZNet.World?.m_name;
      if (string.IsNullOrEmpty(world)) {
        return;
      }

      string key = SeenKeyPrefix + world;
      __instance.m_customData.TryGetValue(key, out string data);
      var seen = Variants.ParseSeen(data);
      int before = seen.Count;
      // Rounding the centre to whole units gives a stable id, e.g. a centre of (1023.6, -511.2)
      // gives "1024,-511".
      string sectorId = Mathf.RoundToInt(biome.Center.x) + "," + Mathf.RoundToInt(biome.Center.y);
      var fresh = Variants.MarkSeen(seen, names, sectorId, Plugin.AnnouncePerSector.Value);
      if (seen.Count != before) {
        __instance.m_customData[key] = Variants.SerializeSeen(seen);
      }

      foreach (string name in fresh) {
        MessageHud.instance.ShowBiomeFoundMsg(Display(name), true);
      }
    }
  }
}
