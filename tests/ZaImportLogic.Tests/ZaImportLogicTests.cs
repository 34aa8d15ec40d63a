/*
 * Tests for the import classifier and the DLC output path. Each case builds an NcaEntry list from
 * the factory helpers, runs Classify in full or DLC-only mode, and checks the error text, the
 * chosen game and title id, and the base, update and DLC indices.
 */
using Xunit;

public class ZaImportLogicTests
{
    const ulong Za = 0x0100F43008C44000, Violet = 0x01008F6008C5E000, Arceus = 0x01001F5010DFA000;
    const string AllNames = "Pokémon Violet or Pokémon Scarlet or Pokémon Legends Z-A or Pokémon Legends Arceus";

    /// <summary>
    /// Positional flags follow the NcaEntry order IsProgram, IsPatch, IsPublicData, so Control sets
    /// none of them.
    /// </summary>
    static NcaEntry Program(ulong id) => new(id, true, false, false);
    static NcaEntry Patch(ulong id) => new(id, true, true, false);
    static NcaEntry Dlc(ulong id) => new(id, false, false, true);
    static NcaEntry Control(ulong id) => new(id, false, false, false);

    [Fact]
    public void FullImportFindsBaseUpdateAndDlcWithLastDuplicateWinning()
    {
        var r = ZaImportLogic.Classify(
            [Program(Za), Patch(Za + 0x800), Dlc(Za + 0x1002), Dlc(Za + 0x1001), Dlc(Za + 0x1002)], aocOnly: false);
        Assert.Null(r.Error);
        Assert.Equal("Pokémon Legends Z-A", r.GameName);
        Assert.Equal(Za, r.BaseTitleId);
        Assert.Equal(0, r.BaseIndex);
        Assert.Equal(1, r.UpdateIndex);
        // Za+0x1002 appears at indices 2 and 4. Index 4 wins but keeps the first slot, giving [4,
        // 3].
        Assert.Equal([4, 3], r.DlcIndices);
    }

    [Fact]
    public void DlcOnlyImportFindsGameThroughMaskedDlcIds()
    {
        var r = ZaImportLogic.Classify([Dlc(Za + 0x1001), Dlc(Za + 0x1002)], aocOnly: true);
        Assert.Null(r.Error);
        Assert.Equal(Za, r.BaseTitleId);
        // DLC-only mode needs no base entry, so the game comes only from the DLC ids and BaseIndex
        // stays -1.
        Assert.Equal(-1, r.BaseIndex);
        Assert.Equal([0, 1], r.DlcIndices);
    }

    [Fact]
    public void AocOutputPathIsLowercaseHexUnderAoc() =>
        Assert.Equal(Path.GetFullPath(Path.Combine("out", "aoc", "0100f43008c45001.bin")),
            ZaImportLogic.ResolveAocOutputPath("out", Za + 0x1001));

    [Fact]
    public void EmptyListIsAnError() =>
        Assert.Equal("no game packages found", ZaImportLogic.Classify([], aocOnly: false).Error);

    [Fact]
    public void NoSupportedGameNamesEveryGameInEachMode()
    {
        // Neither id belongs to a listed game, so both modes' errors name every game.
        NcaEntry[] other = [Program(0x0100000000010000), Dlc(0x0100000000011001)];
        Assert.Equal($"the base game of {AllNames} isn't among these files", ZaImportLogic.Classify(other, false).Error);
        Assert.Equal($"no DLC packages for {AllNames} found in these files", ZaImportLogic.Classify(other, true).Error);
    }

    [Fact]
    public void FullImportWithoutBaseProgramKeepsGameAndUpdate()
    {
        // Control(Za) carries Za's id without the program flag: the game is known, the base is
        // missing, and the update index is still reported.
        var r = ZaImportLogic.Classify([Control(Za), Patch(Za + 0x800)], aocOnly: false);
        Assert.Equal($"the base game of {AllNames} isn't among these files", r.Error);
        Assert.Equal("Pokémon Legends Z-A", r.GameName);
        Assert.Equal(Za, r.BaseTitleId);
        Assert.Equal(1, r.UpdateIndex);
    }

    [Fact]
    public void DlcOnlyImportWithoutDlcIsAnError() =>
        Assert.Equal("no Pokémon Legends Z-A DLC packages found in these files",
            ZaImportLogic.Classify([Program(Za)], aocOnly: true).Error);

    [Fact]
    public void GameFirstInSupportedGamesWins()
    {
        // Arceus comes first in the input, but Violet is expected.
        var r = ZaImportLogic.Classify([Program(Arceus), Program(Violet)], aocOnly: false);
        Assert.Equal(Violet, r.BaseTitleId);
        Assert.Equal(1, r.BaseIndex);
    }
}
