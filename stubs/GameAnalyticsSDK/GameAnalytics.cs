// Analytics stand-in for the GameAnalytics SDK: no server; it only records that analytics started.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static bool initialized;

        public static void Initialize() { initialized = true; }
    }
}
