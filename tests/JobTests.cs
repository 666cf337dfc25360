/*
 * One test a job, each driving the example host with the lines a user types and reading what the
 * player would see. The plug-in is loaded once for the process; each test starts a new host and
 * puts the settings back to their defaults when it ends.
 */
using System;
using System.IO;
using BiomeVariants;
using UnityEngine;
using Xunit;

public class JobTests : IDisposable {
  /// <summary>
  /// The plug-in and its config entries outlive each host, so any setting a test changes would
  /// carry into later tests without this reset.
  /// </summary>
  public void Dispose() {
    Plugin.ShowLabel.Value = true;
    Plugin.FontSizeOffset.Value = 0;
    Plugin.VerticalOffset.Value = 0f;
    Plugin.AnnounceFirstVisit.Value = true;
    Plugin.AnnouncePerSector.Value = false;
  }

  private static Host Play(params string[] lines) {
    var host = new Host();
    foreach (string line in lines) {
      host.Run(line);
    }

    return host;
  }

  [Fact]
  public void LoadBindsDefaultsAndAddsHiddenLines() {
    var host = Play();
    Assert.True(Plugin.ShowLabel.Value);
    Assert.Equal(0, Plugin.FontSizeOffset.Value);
    Assert.Equal(0f, Plugin.VerticalOffset.Value);
    Assert.True(Plugin.AnnounceFirstVisit.Value);
    Assert.False(Plugin.AnnouncePerSector.Value);
    foreach (string name in new[] { "BiomeVariantSmall", "BiomeVariantLarge" }) {
      Assert.False(host.Line(name).gameObject.activeSelf);
      Assert.Null(host.Line(name).gameObject.GetComponent<Animator>());
    }
  }

  [Fact]
  public void MinimapLineShowsTheSectorsVariants() {
    // Walking to 0,0 picks the first sector. Its names "Twisted Plains" and "Misty" show as
    // "(Twisted, Misty)" with the trailing biome word dropped, at 14pt against the small biome
    // name's 18pt.
    var host = Play("sector 0 0 Plains Twisted Plains, Misty", "sector 100 0 Plains", "walk 0 0");
    var line = host.Line("BiomeVariantSmall");
    Assert.Equal("(Twisted, Misty)", line.text);
    Assert.True(line.gameObject.activeSelf);
    Assert.Equal(14f, line.fontSize);
    Assert.True(line.rectTransform.anchoredPosition.y < host.Map.m_biomeNameSmall.rectTransform.anchoredPosition.y);
    // The sector at 100,0 has no variants, so the line is hidden.
    host.Run("walk 100 0");
    Assert.False(line.gameObject.activeSelf);
  }

  [Fact]
  public void LargeMapLineFollowsThePointerOverExploredSectors() {
    // With a 1920x1080 screen and the player at 0,0, the stub's large map puts pointer 1460,540 at
    // world 500,0, the walked Dark sector. It puts 460,540 at -500,0, which was never walked, so
    // the line is empty. Release leaves touch on but unpressed, which also gives nothing. Pad
    // turns mouse and touch off, so the line falls back to the player's own sector.
    var host = Play("sector 0 0 Plains Twisted", "sector 500 0 Swamp Dark", "sector -500 0 Swamp Misty", "walk 500 0",
      "walk 0 0", "map large");
    var line = host.Line("BiomeVariantLarge");
    foreach (var (command, text) in new[] {
        ("mouse 1460 540", "(Dark)"), ("mouse 460 540", ""), ("touch 1460 540", "(Dark)"), ("release", ""),
        ("pad", "(Twisted)") }) {
      host.Run(command);
      Assert.Equal(text, line.text);
      Assert.Equal(text != "", line.gameObject.activeSelf);
    }
  }

  [Fact]
  public void LabelSettingsRelayOutAtOnce() {
    var host = Play("sector 0 0 Plains Twisted Plains", "walk 0 0");
    var line = host.Line("BiomeVariantSmall");
    // The starting height is kept so the test can check that VerticalOffset -30 lowers the line by
    // exactly 30.
    float y = line.rectTransform.anchoredPosition.y;
    host.Run("set ShowLabel false");
    Assert.False(line.gameObject.activeSelf);
    host.Run("set ShowLabel true");
    Assert.True(line.gameObject.activeSelf);
    host.Run("set FontSizeOffset 2");
    Assert.Equal(16f, line.fontSize);
    host.Run("set VerticalOffset -30");
    Assert.Equal(y - 30f, line.rectTransform.anchoredPosition.y);
  }

  [Fact]
  public void BannerShowsEachVariantOncePerWorld() {
    // Both sectors carry Twisted, so per-variant announcing shows only one banner, completed to
    // "Twisted Plains". The seen set still records each sector, sorted, under a key holding the
    // world name.
    var host = Play("world Ash", "sector 0 0 Plains Twisted", "sector 300 0 Plains Twisted", "walk 0 0", "walk 0 0",
      "walk 300 0");
    Assert.Equal(new[] { "Twisted Plains" }, MessageHud.instance.m_shown);
    Assert.Equal("Twisted|Twisted@0,0|Twisted@300,0", host.Player.m_customData["zenmeria.BiomeVariants.seen.Ash"]);
    host.Run("set AnnouncePerSector true");
    // Per sector, 300,0 is already recorded and stays quiet. The new 600,0 gives the second
    // banner, and world Elm starts an empty set that gives the third.
    host.Run("sector 600 0 Plains Twisted");
    host.Run("walk 300 0");
    host.Run("walk 600 0");
    host.Run("world Elm");
    host.Run("walk 0 0");
    Assert.Equal(3, MessageHud.instance.m_shown.Count);
    // With first-visit announcing off, even a fresh world shows nothing.
    host.Run("set AnnounceFirstVisit false");
    host.Run("world Fir");
    host.Run("walk 0 0");
    Assert.Equal(3, MessageHud.instance.m_shown.Count);
  }

  [Fact]
  public void ErrorPathsShowNothingOrLogAndGoOn() {
    var log = new StringWriter();
    var stdout = Console.Out;
    Console.SetOut(log);
    // Console output is captured only while this host starts, to catch the warning about the
    // missing large name text.
    var host = new Host(largeName: false);
    Console.SetOut(stdout);
    Assert.Contains("[Warning:BiomeVariants] Minimap has no biome name text", log.ToString());
    Assert.Null(host.Line("BiomeVariantLarge"));

    host.Run("sector 0 0 Plains Twisted");
    // A player other than the local one learns the sector, and no banner follows.
    new GameObject("Other").AddComponent<Player>().AddKnownBiome(WorldGenerator.instance.m_sectors[0]);
    Assert.Empty(MessageHud.instance.m_shown);
    // A world with no name announces nothing, yet the minimap line still shows the variants.
    host.Run("world");
    host.Run("walk 0 0");
    Assert.Empty(MessageHud.instance.m_shown);
    Assert.Equal("(Twisted)", host.Line("BiomeVariantSmall").text);
  }
}
