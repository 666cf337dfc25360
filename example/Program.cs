/*
 * Plays the host's part for the add-on: sets up what the game has, loads the plug-in as BepInEx
 * does and starts the minimap as Unity does. Then it plays the game's calls from commands, one a
 * line, and after each runs the minimap's frame and prints what the player sees.
 */
using System;
using System.Globalization;
using System.Linq;
using BiomeVariants;
using TMPro;
using UnityEngine;

public class Host {
  // Harmony patches are process-wide, so the plug-in is loaded once however many hosts start.
  private static Plugin s_plugin;

  public readonly Player Player;
  public readonly Minimap Map;
  public readonly Transform Hud;

  public static void Main() {
    var host = new Host();
    string line;
    while ((line = Console.ReadLine()) != null) {
      host.Run(line);
    }
  }

  /// <summary>largeName: false starts a minimap that lacks its large biome name text.</summary>
  public Host(bool largeName = true) {
    ZNet.World = new World { m_name = "Midgard" };
    WorldGenerator.instance = new WorldGenerator();
    MessageHud.instance = new MessageHud();
    Screen.width = 1920;
    Screen.height = 1080;
    Player.m_localPlayer = Player = new GameObject("Player").AddComponent<Player>();
    Hud = new GameObject("Hud").transform;
    Map = new GameObject("Minimap").AddComponent<Minimap>();
    Map.m_biomeNameSmall = NameText("BiomeNameSmall");
    Map.m_biomeNameLarge = largeName ? NameText("BiomeNameLarge") : null;
    s_plugin ??= new GameObject("BepInEx").AddComponent<Plugin>();
    Map.gameObject.SendMessage("Start");
  }

  private TMP_Text NameText(string name) {
    var text = new GameObject(name).AddComponent<TMP_Text>();
    text.gameObject.AddComponent<Animator>();
    text.transform.parent = Hud;
    text.fontSize = 18f;
    return text;
  }

  /// <summary>The add-on's variant line of that name, null when there is none.</summary>
  public TMP_Text Line(string name) {
    return Hud.Find(name)?.gameObject.GetComponent<TMP_Text>();
  }

  public void Run(string line) {
    try {
      Do(line, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    } catch (Exception e) when (e is FormatException || e is OverflowException) {
      Console.WriteLine(e.Message);
      return;
    }

    Map.UpdateBiome(Player);
    Print("small", Line("BiomeVariantSmall"));
    Print("large", Line("BiomeVariantLarge"));
  }

  private void Do(string line, string[] w) {
    switch (w.FirstOrDefault()) {
      case "world":
        ZNet.World = new World { m_name = string.Join(" ", w.Skip(1)) };
        break;
      case "sector":
        var sector = new BiomeSector { Center = new Vector2(Number(w, 1), Number(w, 2)) };
        sector.Biome = Enum.TryParse(w.ElementAtOrDefault(3), true, out Heightmap.Biome biome) && Enum.IsDefined(biome)
          ? biome : throw new FormatException("unknown biome: " + w.ElementAtOrDefault(3));
        // The variant names follow the biome, comma-separated, and may hold spaces.
        sector.AltBiomes.AddRange(string.Join(" ", w.Skip(4))
          .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
          .Select(n => new BiomeSector.AltBiome { m_name = n }));
        WorldGenerator.instance.m_sectors.Add(sector);
        break;
      case "walk":
        Player.transform.position = new Vector3(Number(w, 1), 0f, Number(w, 2));
        Player.AddKnownBiome(WorldGenerator.instance.GetBiomeSector(Player.transform.position));
        break;
      case "map":
        Map.m_mode = w.ElementAtOrDefault(1) switch {
          "small" => Minimap.MapMode.Small,
          "large" => Minimap.MapMode.Large,
          _ => throw new FormatException("map: small or large"),
        };
        break;
      case "mouse":
      case "touch":
        ZInput.pointerPosition = new Vector3(Number(w, 1), Number(w, 2));
        Input(w[0] == "mouse", w[0] == "touch", w[0] == "touch");
        break;
      case "release":
        Input(false, true, false);
        break;
      case "pad":
        Input(false, false, false);
        break;
      case "set":
        if (!s_plugin.Config.Entries.TryGetValue(w.ElementAtOrDefault(1) ?? "", out var entry)) {
          throw new FormatException("unknown setting: " + w.ElementAtOrDefault(1));
        }

        entry.SetSerializedValue(w.ElementAtOrDefault(2) ?? "");
        break;
      default:
        throw new FormatException("unknown command: " + line);
    }
  }

  private static void Input(bool mouse, bool touch, bool pressed) {
    ZInput.m_mouseActive = mouse;
    ZInput.m_touchActive = touch;
    ZInput.m_touchPressed = pressed;
  }

  private static float Number(string[] w, int i) {
    return float.TryParse(w.ElementAtOrDefault(i), NumberStyles.Float, CultureInfo.InvariantCulture, out float value)
      ? value : throw new FormatException(w[0] + ": not a number: " + (w.ElementAtOrDefault(i) ?? "(none)"));
  }

  private static void Print(string label, TMP_Text text) {
    if (text == null) {
      Console.WriteLine(label + ": none");
      return;
    }

    var at = text.rectTransform.anchoredPosition;
    Console.WriteLine(FormattableString.Invariant(
      $"{label}: \"{text.text}\" {(text.gameObject.activeSelf ? "shown" : "hidden")}, {text.fontSize}pt at {at.x},{at.y}"));
  }
}
