/*
 * Stand-in for the game's own types that the add-on and the example use, in the global namespace
 * as in the game. The world is a list of sectors, each holding the points nearest its centre; the
 * large map is centred on the player at one world unit a pixel. Each method a patch targets is kept
 * from inlining, so its postfix runs whoever calls it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

public class Heightmap {
  public enum Biome { None, Meadows, BlackForest, Swamp, Mountain, Plains, Mistlands, AshLands, DeepNorth, Ocean }
}

public class BiomeSector {
  public class AltBiome {
    public string m_name;
  }

  public Heightmap.Biome Biome;
  public Vector2 Center;
  public List<AltBiome> AltBiomes = new List<AltBiome>();

  public static string GetBiomeName(Heightmap.Biome biome) {
    return "$biome_" + biome.ToString().ToLowerInvariant();
  }
}

public class Localization {
  public static Localization instance { get; } = new Localization();

  /// <summary>A biome token becomes the biome's name, "$biome_blackforest" "Black Forest".</summary>
  public string Localize(string text) {
    foreach (Heightmap.Biome biome in Enum.GetValues(typeof(Heightmap.Biome))) {
      if (text == BiomeSector.GetBiomeName(biome)) {
        return Regex.Replace(biome.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
      }
    }

    return text;
  }
}

public class MessageHud {
  public static MessageHud instance;
  public readonly List<string> m_shown = new List<string>();

  public void ShowBiomeFoundMsg(string text, bool playStinger) {
    m_shown.Add(text);
    Console.WriteLine("banner: " + text);
  }
}

public class World {
  public string m_name;
}

public static class ZNet {
  public static World World;
}

/// <summary>Set by whoever plays the host.</summary>
public static class ZInput {
  public static bool m_mouseActive;
  public static bool m_touchActive;
  public static bool m_touchPressed;
  public static Vector3 pointerPosition;

  public static bool IsMouseActive() {
    return m_mouseActive;
  }

  public static bool IsTouchActive() {
    return m_touchActive;
  }

  public static bool IsTouchPressedDown() {
    return m_touchPressed;
  }
}

public class WorldGenerator {
  public static WorldGenerator instance;
  public readonly List<BiomeSector> m_sectors = new List<BiomeSector>();

  /// <summary>The sector whose centre is nearest, null when there is none.</summary>
  public BiomeSector GetBiomeSector(Vector3 point) {
    return m_sectors.OrderBy(s => {
      float dx = s.Center.x - point.x, dz = s.Center.y - point.z;
      return dx * dx + dz * dz;
    }).FirstOrDefault();
  }
}

public class Player : MonoBehaviour {
  public static Player m_localPlayer;
  public Dictionary<string, string> m_customData = new Dictionary<string, string>();
  public readonly HashSet<BiomeSector> m_knownBiome = new HashSet<BiomeSector>();

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void AddKnownBiome(BiomeSector biome) {
    m_knownBiome.Add(biome);
  }
}

public class Minimap : MonoBehaviour {
  public enum MapMode { None, Small, Large }

  public MapMode m_mode = MapMode.Small;
  public TMP_Text m_biomeNameSmall;
  public TMP_Text m_biomeNameLarge;
  private BiomeSector m_biome;

  /// <summary>The game builds its map here; the stand-in has none to build.</summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private void Start() { }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void UpdateBiome(Player player) {
    if (m_mode != MapMode.Small) {
      return;
    }

    m_biome = WorldGenerator.instance.GetBiomeSector(player.transform.position);
    m_biomeNameSmall.text = m_biome == null ? "" : Localization.instance.Localize(BiomeSector.GetBiomeName(m_biome.Biome));
  }

  private Vector3 ScreenToWorldPoint(Vector3 screenPos) {
    var at = Player.m_localPlayer.transform.position;
    return new Vector3(at.x + screenPos.x - Screen.width / 2f, 0f, at.z + screenPos.y - Screen.height / 2f);
  }

  /// <summary>True in a sector the local player has stood in.</summary>
  private bool IsExplored(Vector3 worldPos) {
    return Player.m_localPlayer.m_knownBiome.Contains(WorldGenerator.instance.GetBiomeSector(worldPos));
  }
}
