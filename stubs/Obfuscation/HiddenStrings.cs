// Stand-in for the obfuscators' string runtimes (their tables and decoders were not shipped).
// Hidden strings stay hidden: every lookup returns string.Empty. Nothing is decoded here and there is no decoder.
// Callers: 002 AnalysisViewModel.CommandsSnapUpdate.cs (aytn.f.a), 002 SessionService.Bootstrap.cs / AnalysisViewModel.CommandsSnapUpdate.cs (f.a),
// 016 (StringResources.LookupString), 004 JwtUtility.cs (BaseCryptStrUtils), 004 models (d.a), 001 J1CommandsExtensions.cs (PublicStrings),
// 005 MainViewModel.cs (the hidden credential arrays, ulong[].Log()), 002 MemoriesRepository.cs / SessionService.SessionManagerInit.cs (the
// database key and texts, the same Log on their seeds), 002 AppStart.cs (ResourceStrings, whose decoder 002 WC1.cs is
// left out of the build), 001 K6LibSessionManager.cs (g.param8).

namespace aytn
{
    public static class f
    {
        public static string a(string s, int i, int j) => string.Empty;
    }
}

public static class f
{
    public static string a(string s, int i) => string.Empty;
}

public static class StringResources
{
    public static string LookupString(string s, int i) => string.Empty;
}

public static class BaseCryptStrUtils
{
    public static string CryptStrToString(string cryptStr) => string.Empty;
}

public static class PublicStrings
{
    public static string ReadString(int i) => string.Empty;
}

public static class d
{
    public static string a(string s, int i) => string.Empty;
}

public static partial class ResourceStrings
{
    public static string LS_APP_SETUP_ERROR => string.Empty;
}

public static class HiddenStringExtensions
{
    public static string Log(this ulong[] hidden) => string.Empty;

    public static string Log(this ulong hidden) => string.Empty;
}

// 001 K6LibSessionManager.cs (`using static g;` then param8(n) / param8(n, m)).
public static class g
{
    public static string param8(int i) => string.Empty;
    public static string param8(int i, int j) => string.Empty;
}

// 002 SessionService.DownloadsAndUpdates.cs: the hidden number of the "H2 autozero failed" text.
public static partial class ResourceStrings
{
    public static int SessionErr_H2AutozeroFailed => 0;
}
