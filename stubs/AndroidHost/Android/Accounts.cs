// Stand-in for Android.Accounts.OperationCanceledException, which 003's file import catches
// when the user backs out of the chooser.
using System;

namespace Android.Accounts
{
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException()
        {
        }
    }
}
