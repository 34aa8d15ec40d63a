/*
 * Works out which supported game a list of package entries belongs to and reports where its base
 * program, update and DLC sit in that list. It also builds DLC output file paths. Classify first
 * settles on one base title ID, then walks the entries once, matching each entry's ID with its low
 * 13 bits cleared. Indices are -1 when absent, and failures come back as an Error string rather
 * than exceptions.
 */
using System.Linq;

/// <summary>
/// Error is null only on success, and BaseTitleId is 0 when no game was identified.
/// </summary>
public sealed record ClassifyResult(
    ulong BaseTitleId,
    string? GameName,
    int BaseIndex,
    int UpdateIndex,
    IReadOnlyList<int> DlcIndices,
    string? Error);

public static class ZaImportLogic
{
    /// <summary>
    /// Order matters: Classify picks the first game in this array that has a match, not the first
    /// matching entry.
    /// </summary>
    public static readonly GameDef[] SupportedGames =
    [
        new GameDef(0x0100_8F60_08C5_E000, "Pokémon Violet"),
        new GameDef(0x0100_A3D0_08C5_C000, "Pokémon Scarlet"),
        new GameDef(0x0100_F430_08C4_4000, "Pokémon Legends Z-A"),
        new GameDef(0x0100_1F50_10DF_A000, "Pokémon Legends Arceus"),
    ];

    public static ClassifyResult Classify(IReadOnlyList<NcaEntry> entries, bool aocOnly)
    {
        if (entries.Count == 0)
            return new ClassifyResult(0, null, -1, -1, [], "no game packages found");

        // FirstOrDefault yields 0 when nothing matches, so 0 serves as the not-found value.
        ulong baseTitleId = SupportedGames.Select(g => g.Id).FirstOrDefault(id => entries.Any(e => e.TitleId == id));
        // With aocOnly, DLC alone can identify the game, e.g. 0x0100F43008C44001 masks to
        // 0x0100F43008C44000.
        if (baseTitleId == 0 && aocOnly)
            baseTitleId = SupportedGames.Select(g => g.Id)
                .FirstOrDefault(id => entries.Any(e => e.IsPublicData && (e.TitleId & 0xFFFFFFFFFFFFE000UL) == id));
        if (baseTitleId == 0)
        {
            string names = string.Join(" or ", SupportedGames.Select(g => g.Name));
            string error = aocOnly
                ? $"no DLC packages for {names} found in these files"
                : $"the base game of {names} isn't among these files";
            return new ClassifyResult(0, null, -1, -1, [], error);
        }

        string gameName = SupportedGames.First(g => g.Id == baseTitleId).Name;
        int baseIndex = -1, updateIndex = -1;
        var dlcByTitle = new Dictionary<ulong, int>();
        var dlcOrder = new List<ulong>();

        for (int i = 0; i < entries.Count; i++)
        {
            var e = entries[i];
            if ((e.TitleId & 0xFFFFFFFFFFFFE000UL) != baseTitleId) continue;
            if (e.IsProgram)
            {
                // Any program patch in the family counts as the update, while the base must match
                // exactly; with duplicates the last index wins.
                if (e.IsPatch) updateIndex = i;
                else if (e.TitleId == baseTitleId) baseIndex = i;
            }
            else if (e.IsPublicData)
            {
                // dlcOrder keeps first-appearance order while the dictionary keeps each title's
                // last index.
                if (!dlcByTitle.ContainsKey(e.TitleId)) dlcOrder.Add(e.TitleId);
                dlcByTitle[e.TitleId] = i;
            }
        }

        // The update index found so far is still returned alongside this error.
        if (!aocOnly && baseIndex < 0)
        {
            string names = string.Join(" or ", SupportedGames.Select(g => g.Name));
            return new ClassifyResult(baseTitleId, gameName, -1, updateIndex, [],
                $"the base game of {names} isn't among these files");
        }

        var dlcIndices = dlcOrder.Select(tid => dlcByTitle[tid]).ToList();
        if (aocOnly && dlcIndices.Count == 0)
            return new ClassifyResult(baseTitleId, gameName, baseIndex, updateIndex, [], $"no {gameName} DLC packages found in these files");

        return new ClassifyResult(baseTitleId, gameName, baseIndex, updateIndex, dlcIndices, null);
    }

    /// <returns>
    /// Full path for the AOC import file. Throws <see cref="System.InvalidOperationException"/> if the
    /// resolved path escapes <paramref name="outDir"/>/aoc/ (defense-in-depth against malformed titleIds).
    /// </returns>
    public static string ResolveAocOutputPath(string outDir, ulong titleId)
    {
        string dir = Path.GetFullPath(Path.Combine(outDir, "aoc"));
        // x16 pads to 16 lowercase hex digits, e.g. 0x1A becomes 000000000000001a.bin.
        string path = Path.GetFullPath(Path.Combine(dir, $"{titleId:x16}.bin"));
        // The trailing separator stops a sibling such as aoc2 from passing the prefix check.
        string dirWithSep = dir.EndsWith(Path.DirectorySeparatorChar)
            ? dir
            : dir + Path.DirectorySeparatorChar;
        if (!path.StartsWith(dirWithSep, StringComparison.Ordinal))
            throw new InvalidOperationException($"Refusing to write AOC outside {dir}");
        return path;
    }
}
