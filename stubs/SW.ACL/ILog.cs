// Stand-in for the maker's licence library SW.ACL (not available): its log sink (003's Interfaces/CrossLogger.cs implements it).
using System;

namespace SW.ACL
{
    public interface ILog
    {
        void Write(Object message);
    }
}
