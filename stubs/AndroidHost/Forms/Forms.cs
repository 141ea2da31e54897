// Stand-in for Xamarin.Forms' Android entry points: Forms.Init installs the stand-in device's
// headless platform (see AndroidHost/Host/HeadlessForms.cs) and Forms.SetFlags passes flags to
// Device; the export attributes are what Registrar.RegisterAll looks for in the app's assemblies.
using System;
using AndroidHost;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            HeadlessForms.Init(activity);
        }

        public static void SetFlags(params string[] flags)
        {
            Device.SetFlags(flags);
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportImageSourceHandlerAttribute : HandlerAttribute
    {
        public ExportImageSourceHandlerAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }
}
