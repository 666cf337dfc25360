/*
 * Tests of the pure name and seen-set rules in src/Variants.cs.
 */
using System.Collections.Generic;
using BiomeVariants;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class VariantsTests {
  [Theory]
  [InlineData("(Twisted, Misty)", "Twisted", "", "Misty", "Twisted")]
  [InlineData("", "", "")]
  public void LabelDropsEmptyAndRepeatedNames(string expected, params string[] names) {
    Assert.Equal(expected, Variants.Label(names));
  }

  [Theory]
  [InlineData("Twisted Plains", "Plains", "Twisted")]
  [InlineData("TwistedPlains", "Plains", "TwistedPlains")]
  public void ShortNameDropsOnlyAWholeTrailingBiomeName(string name, string biome, string expected) {
    Assert.Equal(expected, Variants.ShortName(name, biome));
  }

  [Theory]
  [InlineData("Twisted", "Plains", "Twisted Plains")]
  [InlineData("Misty Peaks", "Plains", "Misty Peaks")]
  [InlineData("Twisted", "", "Twisted")]
  public void DisplayNameCompletesASingleWord(string name, string biome, string expected) {
    Assert.Equal(expected, Variants.DisplayName(name, biome));
  }

  [Fact]
  public void SeenSetRoundTripsSortedAndEmpty() {
    // "c||a|b@1,2" loses its empty piece and comes back sorted; null and "" both give an empty
    // set.
    Assert.Equal("a|b@1,2|c", Variants.SerializeSeen(Variants.ParseSeen("c||a|b@1,2")));
    Assert.Empty(Variants.ParseSeen(null));
    Assert.Empty(Variants.ParseSeen(""));
  }

  [Fact]
  public void MarkSeenPerVariantAnnouncesEachNameOnce() {
    var seen = new HashSet<string>();
    // The repeat and the empty name are skipped. The second call announces nothing but still
    // records Twisted@5,5.
    Assert.Equal(new[] { "Twisted" }, Variants.MarkSeen(seen, new[] { "Twisted", "", "Twisted" }, "0,0", false));
    Assert.Empty(Variants.MarkSeen(seen, new[] { "Twisted" }, "5,5", false));
    Assert.Equal(new[] { "Twisted", "Twisted@0,0", "Twisted@5,5" }, Variants.SerializeSeen(seen).Split('|'));
  }

  [Fact]
  public void MarkSeenPerSectorAnnouncesEachNewSector() {
    var seen = Variants.ParseSeen("Twisted|Twisted@0,0");
    // Per sector, 0,0 is already recorded and stays quiet, while 5,5 is new and announced even
    // though the name was seen.
    Assert.Empty(Variants.MarkSeen(seen, new[] { "Twisted" }, "0,0", true));
    Assert.Equal(new[] { "Twisted" }, Variants.MarkSeen(seen, new[] { "Twisted" }, "5,5", true));
  }
}
