/*
 * Contracts for reading and writing named registry values of four types, where each Get takes the
 * value to fall back on and each writer Set call reports a bool.
 */
using System;

namespace IXVEVO.SureRun.Ready.Helper
{
    public interface IRegistryReader : IDisposable
    {
        bool Get(string name, bool defaultValue);
        uint Get(string name, uint defaultValue);
        string Get(string name, string defaultValue);
        byte[] Get(string name, byte[] defaultValue);
    }

    /// <summary>
    /// A writer also carries every Get overload through IRegistryReader.
    /// </summary>
    public interface IRegistryWriter : IRegistryReader, IDisposable
    {
        bool Set(string name, bool value);
        bool Set(string name, uint value);
        bool Set(string name, string value);
        bool Set(string name, byte[] value);

        void DeleteSubKeyTree(string keyName);
        void DeleteSubKey(string keyName);
        void DeleteValue(string name);
    }
}
