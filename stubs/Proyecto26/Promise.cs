// Stand-in for the RSG promises that RestClient returns: Then and Catch, where a rejection, or a
// throw inside Then, skips on to the next Catch.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
    }

    public class Promise<T> : IPromise<T>, IPromise
    {
        private readonly List<Action> waiting = new List<Action>();
        private T value;
        private Exception error;
        private bool settled;

        public void Resolve(T result) => Settle(result, null);
        public void Reject(Exception ex) => Settle(default, ex);

        public Promise<TResult> Transform<TResult>(Func<T, TResult> transform)
        {
            Promise<TResult> next = new Promise<TResult>();
            OnSettled(() =>
            {
                if (error != null)
                {
                    next.Reject(error);
                    return;
                }
                TResult result;
                try
                {
                    result = transform(value);
                }
                catch (Exception e)
                {
                    next.Reject(e);
                    return;
                }
                next.Resolve(result);
            });
            return next;
        }

        public IPromise Then(Action<T> onResolved) => Transform<object>(v =>
        {
            onResolved(v);
            return null;
        });

        /// <summary>
        /// A rejection with no Catch after it is dropped silently, unlike RSG, which raises
        /// Promise.UnhandledException.
        /// </summary>
        public IPromise Catch(Action<Exception> onRejected)
        {
            Promise<object> next = new Promise<object>();
            OnSettled(() =>
            {
                try
                {
                    if (error != null)
                    {
                        onRejected(error);
                    }
                    next.Resolve(null);
                }
                catch (Exception e)
                {
                    next.Reject(e);
                }
            });
            return next;
        }

        /// <summary>
        /// Settling a second time is ignored here, unlike RSG, which throws when a promise that is
        /// no longer pending is resolved or rejected.
        /// </summary>
        private void Settle(T result, Exception ex)
        {
            if (settled)
            {
                return;
            }
            value = result;
            error = ex;
            settled = true;
            waiting.ForEach(a => a());
            waiting.Clear();
        }

        private void OnSettled(Action action)
        {
            if (settled)
            {
                action();
            }
            else
            {
                waiting.Add(action);
            }
        }
    }
}
