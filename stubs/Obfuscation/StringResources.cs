// STAND-IN for the obfuscator's string table (`StringResources.LookupString`) that the shipped code
// calls in place of its string literals. The table was not shipped and is not rebuilt: every lookup
// answers an empty string, so hidden strings stay hidden.

/// <summary>
/// Obfuscated string table: always empty.
/// </summary>
public static class StringResources
{
    public static string LookupString(string key, int id) => string.Empty;
}

/// <summary>
/// Stand-in for the extension that turns the hidden credential arrays (ulong[]) into text:
/// nothing is decoded, the text is empty.
/// </summary>
public static class HiddenStrings
{
    public static string Log(this ulong[] hidden) => string.Empty;
}
