/*
 * Tests whether a session stage value is the Pinging stage.
 */
using EVVARIO.Services;

namespace EVVARIO.Extensions
{
    public static class StageExtensions
    {
        public static bool Pinging(this e_SessionStage stage) => stage == e_SessionStage.Pinging;
    }
}
