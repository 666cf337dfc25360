/*
 * Adds a second text line under the minimap's small and large biome name texts, listing the
 * variants of the sector shown. The Start postfix clones each name text into a Line. The
 * UpdateBiome postfix then feeds the Line of the current mode its sector: on the small map, the
 * sector the minimap stored; on the large map, the explored sector under the pointer or screen
 * centre. A Line rebuilds its text only when the sector changes. Layout recomputes size, position
 * and visibility from the settings and can run at any time after creation.
 */
using System.Linq;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace BiomeVariants {
  /// <summary>The "(variants)" line, under the biome name of the minimap and the large map.</summary>
  internal static class VariantLabel {
    // Same line weight of either label whatever is shown in it.
    private const float SizeRatio = 14f / 18f;
    // The share of a line's height left between two lines.
    private const float GapLines = 0.25f;

    /// <summary>
    /// Null until the minimap has started, and still null when that minimap lacks the matching name
    /// text.
    /// </summary>
    private static Line _small;
    private static Line _large;

    internal static void Layout() {
      _small?.Layout();
      _large?.Layout();
    }

    private static string Text(BiomeSector sector) {
      if (sector == null || sector.AltBiomes.Count == 0) {
        return "";
      }

      string biomeName = Localization.instance.Localize(BiomeSector.GetBiomeName(sector.Biome));
      return Variants.Label(sector.AltBiomes.Select(a =>
        Variants.ShortName(Localization.instance.Localize(a.m_name), biomeName)));
    }

    // Open delegates of the two minimap methods, and the field of its current sector.
    private delegate bool Explored(Minimap map, Vector3 worldPos);
    private delegate Vector3 ScreenToWorld(Minimap map, Vector3 screenPos);

    /// <summary>
    /// Resolved once when the class is first used; the open delegates take the minimap instance as
    /// their first argument.
    /// </summary>
    private static readonly AccessTools.FieldRef<Minimap, BiomeSector> MinimapBiome =
      AccessTools.FieldRefAccess<Minimap, BiomeSector>("m_biome");
    private static readonly ScreenToWorld ScreenToWorldPoint = AccessTools.MethodDelegate<ScreenToWorld>(
      AccessTools.Method(typeof(Minimap), "ScreenToWorldPoint"));
    private static readonly Explored IsExplored = AccessTools.MethodDelegate<Explored>(
      AccessTools.Method(typeof(Minimap), "IsExplored"));

    /// <summary>
    /// One drawn copy of a biome name text, shifted down by the height of one more.
    /// A piece animates the name it shows, so the copy has its Animator removed
    /// and is only then switched off and on as the caption changes.
    /// </summary>
    private sealed class Line {
      private readonly TMP_Text _source;
      private readonly TMP_Text _text;
      private BiomeSector _sector;
      private string _current = "";

      internal Line(TMP_Text source, string name) {
        _source = source;
        var copy = Object.Instantiate(source.gameObject, source.transform.parent);
        copy.name = name;

        var animator = copy.GetComponent<Animator>();
        if (animator != null) {
          Object.DestroyImmediate(animator);
        }

        _text = copy.GetComponent<TMP_Text>();
        _text.richText = false;
        _text.raycastTarget = false;
        _text.alpha = 1f;

        // Top-aligned, the line starts at the top of its shifted box whatever it measures.
        _text.verticalAlignment = VerticalAlignmentOptions.Top;

        Layout();
      }

      internal void Show(BiomeSector sector) {
        // The comparison is by reference, so the same sector object, or null twice, skips
        // relocalizing and relaying out.
        if (sector == _sector) {
          return;
        }

        _sector = sector;
        _current = Text(sector);
        Layout();
      }

      internal void Layout() {
        // With an 18-point source and an offset of 0 the line is 14 points; an offset of +2 makes
        // it 16.
        float size = _source.fontSize * SizeRatio + Plugin.FontSizeOffset.Value;
        _text.fontSize = size;

        // One more of its own height, by the largest glyphs a name can show.
        float line = _source.GetPreferredValues("Mg").y * (1f + GapLines);

        var rect = _text.rectTransform;
        var src = _source.rectTransform;
        rect.anchorMin = src.anchorMin;
        rect.anchorMax = src.anchorMax;
        rect.pivot = src.pivot;
        rect.sizeDelta = src.sizeDelta;
        // Copying the source's anchors, pivot and size places the copy exactly on the name, and
        // the step then moves it down, shifted by the VerticalOffset setting.
        rect.anchoredPosition = src.anchoredPosition + new Vector2(0f, Plugin.VerticalOffset.Value - line);

        _text.text = _current;
        // Hidden when the setting is off or the sector has no variants.
        _text.gameObject.SetActive(Plugin.ShowLabel.Value && _current.Length > 0);
      }
    }

    /// <summary>
    /// Creates the copies of the minimap's own name texts once the minimap has started.
    /// </summary>
    [HarmonyPatch(typeof(Minimap), "Start")]
    private static class MinimapStart {
      private static void Postfix(Minimap __instance) {
        _small = __instance.m_biomeNameSmall != null
          ? new Line(__instance.m_biomeNameSmall, "BiomeVariantSmall") : null;
        _large = __instance.m_biomeNameLarge != null
          ? new Line(__instance.m_biomeNameLarge, "BiomeVariantLarge") : null;
        // Logs if either text is missing; the other line still works.
        if (_small == null || _large == null) {
          Plugin.Log.LogWarning("Minimap has no biome name text; a variant line is not shown.");
        }
      }
    }

    /// <summary>What the minimap has its name text showing, as every update sets it.</summary>
    [HarmonyPatch(typeof(Minimap), "UpdateBiome")]
    private static class MinimapUpdateBiome {
      private static void Postfix(Minimap __instance) {
        if (__instance.m_mode == Minimap.MapMode.Large) {
          if (_large == null) {
            return;
          }

          // The same sector the base code reads for its name, just off the cursor.
          Vector3 screen = ZInput.IsMouseActive() || ZInput.IsTouchPressedDown()
            ? ZInput.pointerPosition
            : new Vector3(Screen.width / 2, Screen.height / 2);
          var world = ScreenToWorldPoint.Invoke(__instance, screen);
          // On touch, a point counts only while a touch is pressed; an unexplored point gives
          // null, which hides the line.
          bool known = (!ZInput.IsTouchActive() || ZInput.IsTouchPressedDown()) && IsExplored.Invoke(__instance, world);

          _large.Show(known ? WorldGenerator.instance.GetBiomeSector(world) : null);
          return;
        }

        _small?.Show(MinimapBiome.Invoke(__instance));
      }
    }
  }
}
