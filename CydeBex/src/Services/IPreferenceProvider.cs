/*
 * Preference store contract with Get and Set overloads for string, double and int values; each Get
 * takes a fallback default.
 */
namespace CydeBex.Services
{
    public interface IPreferenceProvider
    {
        string Get(string key, string defaultValue);
        void Set(string key, string value);
        double Get(string key, double defaultValue);
        void Set(string key, double value);
        int Get(string key, int defaultValue);
        void Set(string key, int value);
    }
}
