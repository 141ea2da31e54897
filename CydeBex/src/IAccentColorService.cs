/*
 * Contract for applying an accent color identified by a resource key.
 */
namespace CydeBex
{
    public interface IAccentColorService
    {
        void SetAccentColor(string colorResourceKey);
    }
}
