using System;
using Microsoft.Win32;

namespace IXVEVO.SureRun.Ready.Helper
{
    /// <summary>
    /// Opens keys under HKEY_LOCAL_MACHINE. A key that does not exist gives a writer that reads
    /// only defaults, reports every Set as failed and deletes nothing, so clearing a setting that
    /// was never written succeeds.
    /// </summary>
    public static class RegistryHelper
    {
        public static IRegistryWriter LocalMachineWrite(string path)
        {
            using var hive = LocalMachine();
            return new RegistryKeyWriter(hive.OpenSubKey(path, true));
        }

        /// <summary>
        /// With create, missing keys along the path are created. A volatile key lives only until
        /// the next restart; the pause flag is written that way.
        /// </summary>
        public static IRegistryWriter LocalMachineCreate(string path, bool writable, bool create, bool isVolatile)
        {
            using var hive = LocalMachine();
            var key = create
                ? hive.CreateSubKey(path, writable,
                    isVolatile ? RegistryOptions.Volatile : RegistryOptions.None)
                : hive.OpenSubKey(path, writable);
            return new RegistryKeyWriter(key);
        }

        private static RegistryKey LocalMachine() =>
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);

        private sealed class RegistryKeyWriter : IRegistryWriter
        {
            private readonly RegistryKey? _key;

            public RegistryKeyWriter(RegistryKey? key)
            {
                _key = key;
            }

            public bool Get(string name, bool defaultValue) => Get(name, defaultValue ? 1u : 0u) != 0;

            public uint Get(string name, uint defaultValue) =>
                _key?.GetValue(name) is int value ? unchecked((uint)value) : defaultValue;

            public string Get(string name, string defaultValue) =>
                _key?.GetValue(name) as string ?? defaultValue;

            public byte[] Get(string name, byte[] defaultValue) =>
                _key?.GetValue(name) as byte[] ?? defaultValue;

            public bool Set(string name, bool value) => Set(name, value ? 1u : 0u);

            public bool Set(string name, uint value) =>
                SetValue(name, unchecked((int)value), RegistryValueKind.DWord);

            public bool Set(string name, string value) => SetValue(name, value, RegistryValueKind.String);

            public bool Set(string name, byte[] value) => SetValue(name, value, RegistryValueKind.Binary);

            public void DeleteSubKeyTree(string keyName) => _key?.DeleteSubKeyTree(keyName, false);

            public void DeleteSubKey(string keyName) => _key?.DeleteSubKey(keyName, false);

            public void DeleteValue(string name) => _key?.DeleteValue(name, false);

            public void Dispose() => _key?.Dispose();

            private bool SetValue(string name, object value, RegistryValueKind kind)
            {
                if (_key == null) return false;
                try
                {
                    _key.SetValue(name, value, kind);
                    return true;
                }
                catch (Exception ex)
                {
                    Logging.HpLogger.Log.Exception(ex, $"Could not set registry value '{name}' in {_key.Name}");
                    return false;
                }
            }
        }
    }
}
