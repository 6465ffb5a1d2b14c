namespace MITEVEX.Lang
{
    /// <summary>
    /// An enum value with its translated text, for lists shown to the user.
    /// </summary>
    public class EnumTrans<T>
    {
        public T Enum { get; set; }
        public string Trans { get; set; }

        public override string ToString() => Trans;
    }
}
