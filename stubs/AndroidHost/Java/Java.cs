// Stand-in for the Java types CydeBexDroid uses: Java.Lang.Object (the base of Android's
// classes), Java.IO.File, Java.Util.Date and Java.Net.InetAddress, as plain .NET objects.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date(long time)
        {
            Time = time;
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public long Time { get; }
    }
}

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        public InetAddress(string hostName, string hostAddress)
        {
            HostName = hostName;
            HostAddress = hostAddress;
        }

        public string HostName { get; }

        public string HostAddress { get; }
    }
}
