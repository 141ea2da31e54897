// Stand-in for Android.Runtime as CydeBexDroid uses it: the attributes it puts on its code,
// which only mark it (for the linker and the binding generator), and ResourceIdManager, which
// its Resource designer files call to renumber resource ids; nothing to do for either here.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class PreserveAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
