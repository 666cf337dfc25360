/*
 * Registers the add-on with BepInEx, binds its five settings and applies every Harmony patch in
 * the assembly. The settings are static fields, so the patch classes read their current values
 * each time they run. A change to any of the three label settings re-lays out the existing variant
 * lines at once, while the two notice settings are only read on the next biome entry.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace BiomeVariants {
  [BepInPlugin(Guid, Name, Version)]
  public class Plugin : BaseUnityPlugin {
    public const string Guid = "zenmeria.BiomeVariants";
    public const string Name = "BiomeVariants";
    public const string Version = "1.0.0";

    internal static ManualLogSource Log;

    internal static ConfigEntry<bool> ShowLabel;
    internal static ConfigEntry<int> FontSizeOffset;
    internal static ConfigEntry<float> VerticalOffset;
    internal static ConfigEntry<bool> AnnounceFirstVisit;
    internal static ConfigEntry<bool> AnnouncePerSector;

    private void Awake() {
      Log = Logger;
      ShowLabel = Config.Bind("Label", "ShowLabel", true,
        "Show the biome variant under the biome name, in the minimap and in the large map.");
      FontSizeOffset = Config.Bind("Label", "FontSizeOffset", 0,
        new ConfigDescription("Added to the variant line's font size (14/18 of the biome name's), in points.",
          new AcceptableValueRange<int>(-8, 8)));
      VerticalOffset = Config.Bind("Label", "VerticalOffset", 0f,
        new ConfigDescription("Moves the variant line up (positive) or down (negative), in UI pixels.",
          new AcceptableValueRange<float>(-200f, 50f)));
      AnnounceFirstVisit = Config.Bind("Notice", "AnnounceFirstVisit", true,
        "Show the biome found banner the first time this character enters a biome variant in this world.");
      AnnouncePerSector = Config.Bind("Notice", "AnnouncePerSector", false,
        "Announce every sector of a variant the first time you enter it, not only the first sector of each variant.");

      // Layout skips lines that do not exist yet, so a change made before the minimap has started
      // does nothing; the lines take the current values when they are created.
      ShowLabel.SettingChanged += (_, _) => VariantLabel.Layout();
      FontSizeOffset.SettingChanged += (_, _) => VariantLabel.Layout();
      VerticalOffset.SettingChanged += (_, _) => VariantLabel.Layout();

      // Patching comes last, so no patch can run before Log and the settings it reads are
      // assigned.
      new Harmony(Guid).PatchAll(typeof(Plugin).Assembly);
    }
  }
}
