// Classifies the NCA entries of one game's packages (base, update, two DLC) and prints where each DLC goes.
NcaEntry[] entries =
[
    new(0x0100F43008C44000, IsProgram: true, IsPatch: false, IsPublicData: false),
    new(0x0100F43008C44800, IsProgram: true, IsPatch: true, IsPublicData: false),
    new(0x0100F43008C45001, IsProgram: false, IsPatch: false, IsPublicData: true),
    new(0x0100F43008C45002, IsProgram: false, IsPatch: false, IsPublicData: true),
];

var result = ZaImportLogic.Classify(entries, aocOnly: false);
Console.WriteLine($"{result.GameName} ({result.BaseTitleId:X16}): base {result.BaseIndex}, update {result.UpdateIndex}, " +
    $"DLC [{string.Join(", ", result.DlcIndices)}], error: {result.Error ?? "none"}");
foreach (int i in result.DlcIndices)
    Console.WriteLine($"DLC {entries[i].TitleId:X16} -> {ZaImportLogic.ResolveAocOutputPath("out", entries[i].TitleId)}");
