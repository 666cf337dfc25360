/*
 * Builds the map label text from a sector's variant names, shortens or completes names against the
 * localized biome name, and keeps the set of variants already announced. MarkSeen stores both a
 * bare name and a name tagged with the sector id in one set, so a single stored string serves both
 * announce modes. ParseSeen and SerializeSeen round-trip that set as one separator-joined string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BiomeVariants {
  /// <summary>Pure data logic of the alt biome names, no game types.</summary>
  internal static class Variants {
    private const char ListSeparator = '|';

    /// <summary>The variant names of a sector, in parentheses, or "" if it has none.</summary>
    internal static string Label(IEnumerable<string> names) {
      // Empty names are dropped and repeats kept once, so "Twisted", "", "Twisted" gives
      // "(Twisted)".
      string inner = string.Join(", ", names.Where(n => !string.IsNullOrEmpty(n)).Distinct());
      return inner.Length == 0 ? "" : "(" + inner + ")";
    }

    /// <summary>"Twisted Plains" -> "Twisted", for the minimap, whose biome name is the sector's own.</summary>
    internal static string ShortName(string name, string biomeName) {
      // Only a whole trailing word matches: "Twisted Plains" with biome "Plains" keeps 14 - 6 - 1
      // = 7 characters, "Twisted"; any other name comes back unchanged.
      return !string.IsNullOrEmpty(biomeName) && name.EndsWith(" " + biomeName)
        ? name.Substring(0, name.Length - biomeName.Length - 1)
        : name;
    }

    /// <summary>"Twisted" -> "Twisted Plains", for the notice, which has to name the whole biome once.</summary>
    internal static string DisplayName(string name, string biomeName) {
      // A name holding any space is taken as already whole and returned as is.
      return !string.IsNullOrEmpty(biomeName) && !name.Contains(" ") ? name + " " + biomeName : name;
    }

    internal static HashSet<string> ParseSeen(string value) {
      return new HashSet<string>(string.IsNullOrEmpty(value)
        ? Array.Empty<string>()
        : value.Split(new[] { ListSeparator }, StringSplitOptions.RemoveEmptyEntries));
    }

    internal static string SerializeSeen(IEnumerable<string> seen) {
      // Ordinal sorting makes the same set always produce the same string.
      return string.Join(ListSeparator.ToString(), seen.OrderBy(s => s, StringComparer.Ordinal));
    }

    /// <summary>Records the variants of one sector. Returns the ones that should be announced.</summary>
    internal static List<string> MarkSeen(HashSet<string> seen, IEnumerable<string> names, string sectorId,
        bool perSector) {
      var fresh = new List<string>();
      foreach (string name in names.Where(n => !string.IsNullOrEmpty(n)).Distinct()) {
        bool biomeFirstTime = seen.Add(name);
        // Both Add calls always run, so either mode finds its entries already recorded if the
        // setting is switched later.
        bool sectorFirstTime = seen.Add(name + "@" + sectorId);

        if (perSector ? sectorFirstTime : biomeFirstTime) {
          fresh.Add(name);
        }
      }

      return fresh;
    }
  }
}
