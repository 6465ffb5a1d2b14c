// Stand-in for the obfuscator's string runtime `global::d.a(string, int)` that 004 calls
// (Models/ApiGateway.cs, Models/AnalyzersDataStructs.cs, Manager.6.cs). It decodes nothing:
// every hidden string reads as string.Empty.
public static class d
{
    public static string a(string s, int n)
    {
        return string.Empty;
    }
}
