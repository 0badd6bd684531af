// Stand-in for the phone's UI thread: one thread that runs posted work in order and is the
// synchronization context of the app's code, as a phone platform's main looper is.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace App1.Host
{
    class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        readonly Action<Exception> onError;

        public MainThread(Action<Exception> onError)
        {
            this.onError = onError;
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    onError(e);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                queue.Add(() => d(state));
            }
            catch (InvalidOperationException)
            {
                // The phone is off: work posted after that is dropped.
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => { d(state); return true; });
        }

        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            var done = new TaskCompletionSource<T>();
            Post(_ =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        public void Stop()
        {
            queue.CompleteAdding();
        }
    }
}
