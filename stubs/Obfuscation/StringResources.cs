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
