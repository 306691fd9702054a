/*
 * Checks the Value helpers that read loosely typed dictionary data, which fall back to null,
 * empty, zero or Value.Epoch instead of throwing.
 */
using ValneMex;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.UpdateStatus;

public class ValueTests
{
    [Fact]
    public void MissingOrOddInputReadsAsEmptyOrZero()
    {
        var package = new Dictionary<string, object?> { ["status"] = "x", ["progress"] = 7L, ["release"] = null };
        Assert.Null(Value.Get(null, "status"));
        Assert.Null(Value.Get(package, "absent"));
        Assert.Empty(Value.AsDict(Value.Get(package, "progress")));
        Assert.Empty(Value.AsList(Value.Get(package, "status")));
        Assert.Equal("", Value.AsString(Value.Get(package, "release")));
        Assert.Equal(0, Value.AsLong(Value.Get(package, "status")));
        Assert.Equal(Value.Epoch, Value.AsDateTime(Value.Get(package, "absent")));
        // long.MaxValue seconds is past the DateTime range, so it also falls back to Epoch.
        Assert.Equal(Value.Epoch, Value.AsDateTime(long.MaxValue));
    }

    [Fact]
    public void NumbersAndTextConvert()
    {
        Assert.Equal("7", Value.AsString(7L));
        Assert.Equal(42, Value.AsLong("42"));
        // 3.9 becomes 3, because the fraction is cut off rather than rounded.
        Assert.Equal(3, Value.AsLong(3.9));
        // The number is read as seconds since the Unix epoch and the result is UTC, matching the
        // ISO string parsed below.
        var time = Value.AsDateTime(1_700_000_000);
        Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), time);
        Assert.Equal(DateTimeKind.Utc, time.Kind);
        Assert.Equal(time, Value.AsDateTime("2023-11-14T22:13:20Z"));
    }
}
