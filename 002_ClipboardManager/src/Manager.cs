/*
 * Creates one instance of each manager, keyed by its interface type, and drives their lifecycle:
 * Initialize loads saved state, then starts the managers; CloseAll saves them when SaveOnExit is
 * set, closes them and empties the registry. The dictionary is static, so a new Manager replaces
 * the shared registry.
 */
using System;
using System.Collections.Generic;
using ClipboardManager.Internal;

namespace ClipboardManager
{
    internal class Manager
    {
        private static Dictionary<Type, object> _instances;

        public Manager()
        {
            LoadInstances();
        }

        internal void Initialize()
        {
            foreach (var instance in _instances.Values)
            {
                if (instance is ISerializable)
                {
                    var serializable = (ISerializable)instance;
                    serializable.DeSerialize();
                }
            }

            // A separate pass, so all saved state, settings included, is loaded before any
            // Initialize reads it (the clipboard manager checks CleanOnStartup).
            foreach (var instance in _instances.Values)
            {
                if (instance is IManaged)
                {
                    ((IManaged)instance).Initialize();
                }
            }
        }

        internal void CloseAll()
        {
            // Read once before the loop, since the settings manager is closed during it.
            bool saveOnExit = GetInstance<ISettingsManager>().SaveOnExit;

            foreach (var instance in _instances.Values)
            {
                if (saveOnExit && instance is ISerializable)
                {
                    ((ISerializable)instance).Serialize();
                }
                if (instance is IManaged)
                {
                    ((IManaged)instance).Close();
                }
            }

            _instances.Clear();
        }

        internal T GetInstance<T>()
        {
            // T must be a registered interface type; after CloseAll empties the dictionary, this
            // lookup throws.
            return (T)_instances[typeof(T)];
        }

        private static void LoadInstances()
        {
            _instances = new Dictionary<Type, object>();

            _instances.Add(typeof(ISettingsManager), new DefaultSettingsManager());
            _instances.Add(typeof(IQueueManager), new DefaultQueueManager());
            _instances.Add(typeof(IKeyManager), new DefaultKeyManager());
            _instances.Add(typeof(IClipboardManager), new DefaultClipboardManager());
            _instances.Add(typeof(IStatisticsManager), new DefaultStatisticsManager());
        }
    }
}
