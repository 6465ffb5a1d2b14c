namespace MITEVEX.Lang.J1
{
    public partial class Enums
    {
    }
}
