/*
 * Compile-time constants for the backend server address and two feature switches, both set to
 * false.
 */
namespace CydeBex
{
    public static class AppConfig
    {
        public const string API_SERVER = "https://api.app-backend.example";
        public const bool PREVIEW = false;
        public const bool ENABLE_AUTOMATION_SCHEDULES = false;
    }
}
