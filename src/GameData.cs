/// <summary>
/// Immutable records with value equality: an id paired with a name, and a title id with three
/// flags.
/// </summary>
public readonly record struct GameDef(ulong Id, string Name);
/// <summary>
/// The three flags are independent, so nothing here stops several being true at once.
/// </summary>
public readonly record struct NcaEntry(ulong TitleId, bool IsProgram, bool IsPatch, bool IsPublicData);
