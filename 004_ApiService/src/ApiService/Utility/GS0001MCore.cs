/*
 * Declares GS0001MCore, a public class with no members.
 */
using MITEVEX.Lang.Core;
using ApiService.Models;

namespace ApiService.Utility
{
    public class GS0001MCore
    {
    }
}
