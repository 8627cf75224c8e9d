using System;
using System.Windows;
using System.Windows.Threading;
using Renrerio.AppLib.SLReporter.Interfaces;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Implementation of the <see cref="IDispatcher"/> interface that uses the <see cref="Application.Current"/>.Dispatcher.
    /// </summary>
    public class ApplicationDispatcher : IDispatcher
    {
        /// <summary>
        /// The Dispatcher from the Application.
        /// </summary>
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationDispatcher"/> class.
        /// </summary>
        public ApplicationDispatcher()
        {
            // Save a reference to the Application.Current.Dispatcher.
            dispatcher = Application.Current.Dispatcher;
        }

        /// <inheritdoc />
        public void Invoke(Action callback)
        {
            // Blocks until the callback has run on the UI thread, and the callback's exceptions
            // reach this caller.
            dispatcher.Invoke(callback);
        }

        /// <inheritdoc />
        public TResult Invoke<TResult>(Func<TResult> callback)
        {
            return dispatcher.Invoke(callback);
        }

        /// <inheritdoc />
        public void BeginInvoke(Action callback)
        {
            // Queues the callback and returns at once; its exceptions do not reach this caller.
            dispatcher.BeginInvoke(callback);
        }
    }
}
