// Stand-in for the maker's string decryptor `BaseCryptStrUtils.CryptStrToString` that 004 calls
// (Utility/JwtUtility.cs, the certificates URL). It decrypts nothing: the hidden string reads as string.Empty.
public static class BaseCryptStrUtils
{
    public static string CryptStrToString(string crypted)
    {
        return string.Empty;
    }
}
