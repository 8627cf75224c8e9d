/*
 * Watches network address changes and, after a quiet period, checks whether every registered
 * directory path can still be reached, reporting through NetworkAvailabilityChanged. Start
 * subscribes to the system address-change event and clears the lost flag, and Stop unsubscribes.
 * Each notification goes through a two-second debounce, so a burst of changes leads to one check.
 * Once IsConnectionLost is set, further notifications are ignored until Start is called again.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using Renrerio.AppLib.SLReporter.Wrappers;
using NLog;

namespace Renrerio.AppLib.SLReporter.Watchers
{
    public class NetworkLostWatcher
    {
        #region Fields

        protected static readonly Logger DefaultLogger = LogHelper.GetLogger("DefaultLogger");
        /// <summary>
        /// Used as a concurrent set of paths: only the keys matter, and TryAdd ignores duplicates.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte> trackingPaths = new ConcurrentDictionary<string, byte>();

        private readonly Action checkConnectionWrapper;

        #endregion

        #region Events

        public event EventHandler NetworkAvailabilityChanged;

        #endregion

        #region Properties

        public Guid Id { get; }

        public bool IsConnectionLost { get; set; }

        #endregion

        #region Constructors

        public NetworkLostWatcher()
        {
            this.Id = Guid.NewGuid();
            // The debounced action runs on a thread-pool thread once two seconds pass with no
            // newer address change.
            this.checkConnectionWrapper = DebounceWrapper.GetDebounceWrapper(new Action(async () =>
            {
                DefaultLogger.Info($"{nameof(NetworkLostWatcher)} ({this.Id:D}) Address Changed.");
                var isConnectionExists = await this.CheckConnection().ConfigureAwait(false);
                // The flag is checked again after the await, since another run or a caller may
                // have set it meanwhile.
                if (this.IsConnectionLost)
                {
                    return;
                }

                // With no tracked paths the check yields true, so the flag stays false.
                this.IsConnectionLost = !isConnectionExists;
                DefaultLogger.Info($"{nameof(NetworkLostWatcher)} ({this.Id:D}) Connection lost detected.");
                this.NetworkAvailabilityChanged?.Invoke(this, EventArgs.Empty);
            }), TimeSpan.FromSeconds(2));
        }

        #endregion

        #region Event Handling Methods

        private void AddressChangedCallback(object sender, EventArgs e)
        {
            if (this.IsConnectionLost)
            {
                return;
            }

            this.checkConnectionWrapper.Invoke();
        }

        #endregion

        #region Public Methods

        public void Start()
        {
            this.IsConnectionLost = false;
            NetworkChange.NetworkAddressChanged += this.AddressChangedCallback;
            DefaultLogger.Info($"{nameof(NetworkLostWatcher)} ({this.Id:D}) start listening for network changes.");
        }

        public void RegisterPathForTracking(string path)
        {
            // An unset folder ("") is not tracked: it never exists.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            this.trackingPaths.TryAdd(path, 0);
            DefaultLogger.Info($"{nameof(NetworkLostWatcher)} ({this.Id:D}) path registered for tracking \"{path}\".");
        }

        public void RemovePathForTracking(string path)
        {
            // Null is ignored; an empty string passes through here but was never added.
            if (path == null)
            {
                return;
            }

            this.trackingPaths.TryRemove(path, out _);
            DefaultLogger.Info($"{nameof(NetworkLostWatcher)} ({this.Id:D}) path \"{path}\" removed from the tracking list.");
        }

        public void Stop()
        {
            NetworkChange.NetworkAddressChanged -= this.AddressChangedCallback;
            DefaultLogger.Info($"{nameof(NetworkLostWatcher)} ({this.Id:D}) stop listening for network changes.");
        }

        #endregion

        private async Task<bool> CheckConnection()
        {
            // All paths are probed in parallel, each with a one-second timeout argument, and the
            // result is true only if every probe reports that the directory exists.
            var taskCollection = this.trackingPaths.Keys
                .Select(async (p) => await FileHelper.CheckDirectoryExistsAsync(p, TimeSpan.FromSeconds(1)).ConfigureAwait(false))
                .ToArray();
            var results = await Task.WhenAll(taskCollection).ConfigureAwait(false);
            return results.All(r => r);
        }
    }

}
