namespace IXVEVO.Honeycomb.Sdk.Win10.Common;

/// <summary>
/// The lifecycle state of a disposable object. The default value is the initial state; states
/// compare as integers, and Disposing and Disposed are the two highest.
/// </summary>
public struct State
{
    public static class Value
    {
        public const int Instantiated = 1;
        public const int Ready = 2;
        public const int Disposing = int.MaxValue - 1;
        public const int Disposed = int.MaxValue;
    }

    public static readonly State Ready = new(Value.Ready);
    public static readonly State Disposing = new(Value.Disposing);

    private int _value;

    private State(int value) => _value = value;

    public void Transition(int value) => Interlocked.Exchange(ref _value, value);

    /// <summary>
    /// Moves to Disposing unless disposal has already begun, and returns the state held before the
    /// call, so only the first caller sees a value below Disposing.
    /// </summary>
    public State BeginDispose()
    {
        int current;
        do
        {
            current = Volatile.Read(ref _value);
            if (current >= Value.Disposing)
            {
                break;
            }
        }
        while (Interlocked.CompareExchange(ref _value, Value.Disposing, current) != current);

        return new State(current);
    }

    public void EndDispose() => Interlocked.Exchange(ref _value, Value.Disposed);

    public static implicit operator int(State state) => state._value;

    public override string ToString() => _value.ToString();
}
