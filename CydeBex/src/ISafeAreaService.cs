/*
 * Contract that returns the current SafeArea value from a platform implementation.
 */
namespace CydeBex
{
    public interface ISafeAreaService
    {
        SafeArea Get();
    }
}
