/*
 * Turns an action into a debounced one: each call starts a timer, and the action runs only for the
 * last call in a burst, after the timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Renrerio.AppLib.SLReporter.Wrappers
{
    public static class DebounceWrapper
    {
        public static Action GetDebounceWrapper(this Action func, TimeSpan timeout)
        {
            // Counter shared by every call of the returned delegate; each wrapper gets its own
            // counter.
            var last = 0;
            return () =>
            {
                var current = Interlocked.Increment(ref last);
                Task.Delay(timeout).ContinueWith(task =>
                {
                    // Only the latest call still matches. With a 2-second timeout, calls at 0 s
                    // and 1 s get 1 and 2, so at 2 s the first is skipped and at 3 s the second
                    // runs.
                    if (current == last)
                    {
                        // Reset to zero so numbering restarts for the next burst.
                        _ = Interlocked.Exchange(ref last, 0);
                        func();
                    }

                    task.Dispose();
                });
            };
        }

        public static Action<T> GetDebounceWrapper<T>(this Action<T> func, TimeSpan timeout)
        {
            var last = 0;
            return arg =>
            {
                var current = Interlocked.Increment(ref last);
                Task.Delay(timeout).ContinueWith(task =>
                {
                    if (current == last)
                    {
                        _ = Interlocked.Exchange(ref last, 0);
                        func(arg);
                    }

                    task.Dispose();
                });
            };
        }

        public static Action<T1, T2> GetDebounceWrapper<T1, T2>(this Action<T1, T2> func, TimeSpan timeout)
        {
            var last = 0;
            return (arg1, arg2) =>
            {
                var current = Interlocked.Increment(ref last);
                Task.Delay(timeout).ContinueWith(task =>
                {
                    if (current == last)
                    {
                        _ = Interlocked.Exchange(ref last, 0);
                        func(arg1, arg2);
                    }

                    task.Dispose();
                });
            };
        }
    }
}
