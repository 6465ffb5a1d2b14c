// Stand-in for the maker's licence library SW.ACL (not available): the machine facts it asks the host for
// (003's Interfaces/SystemInfo.cs implements them).

namespace SW.ACL
{
    public interface ISystemInfo
    {
        string GetSystemId();
        string GetMemoryUsage();
    }
}
