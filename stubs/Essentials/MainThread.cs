// The stand-in device's Essentials: MainThread, the stand-in device's main loop (the one
// Xamarin.Forms' Device.BeginInvokeOnMainThread posts to). Work asked for on the main thread
// runs at once; from another thread it is posted to the loop.
using System;
using System.Threading.Tasks;
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => StandInDevice.IsMainThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                StandInDevice.Post(action);
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync(new Func<object>(() =>
            {
                action();
                return null;
            }));
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                // In this stub, when func throws on the main thread, the caller gets a faulted
                // task, and the Action overload above inherits this. Essentials calls func
                // directly on the main thread, so the exception is thrown to the caller at once.
                try
                {
                    return Task.FromResult(func());
                }
                catch (Exception ex)
                {
                    return Task.FromException<T>(ex);
                }
            }
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            StandInDevice.Post(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            return InvokeOnMainThreadAsync<object>(async () =>
            {
                await funcTask().ConfigureAwait(false);
                return null;
            });
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            if (IsMainThread)
            {
                return funcTask();
            }
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            StandInDevice.Post(async () =>
            {
                try
                {
                    tcs.SetResult(await funcTask().ConfigureAwait(false));
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }
    }
}
