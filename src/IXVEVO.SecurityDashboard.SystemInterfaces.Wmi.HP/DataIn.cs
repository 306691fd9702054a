/*
 * Holds the input that WmiHelper.CreateInput copies, property by property, into a WMI object, plus
 * the method name the executor calls.
 */
namespace IXVEVO.SecurityDashboard.SystemInterfaces.Wmi.HP;

public sealed class DataIn
{
    private readonly string _method;

    public byte[] Sign { get; set; } = {0x53, 0x45, 0x43, 0x55};

    public uint Command { get; set; }

    public uint CommandType { get; set; }

    /// <summary>
    /// Derived from hpqBData, so it always matches the payload: a 4-byte payload gives 4.
    /// </summary>
    public uint Size => (uint) hpqBData.Length;

    public byte[] hpqBData { get; set; } = Array.Empty<byte>();

    public DataIn(string method) => _method = method;

    public string GetMethod() => _method;
}
