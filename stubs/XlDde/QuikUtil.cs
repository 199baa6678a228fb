// Stand-in for QUIK's own "start/stop DDE export" commands (QuikIntegration.dde.QuikUtil):
// they command a running QUIK terminal, and there is none here, so they do nothing.
namespace QuikIntegration.dde
{
    public static class QuikUtil
    {
        public static void StartDDE()
        {
        }

        public static void StopDDE()
        {
        }
    }
}
