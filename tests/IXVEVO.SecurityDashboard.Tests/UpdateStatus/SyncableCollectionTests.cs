/*
 * Checks that SyncableCollection.Update reconciles its rows with a new list by identity. It uses a
 * minimal Row whose identity is its id and whose update copies Text.
 */
using SecurityUpdateStatus;
using ValneMex;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.UpdateStatus;

public class SyncableCollectionTests
{
    private sealed class Row(string id, string text) : SyncableItem
    {
        public string Text = text;
        public object GetIdentity() => id;
        public void UpdateFrom(SyncableItem other) => Text = ((Row)other).Text;
    }

    [Fact]
    public void UpdateKeepsRowsByIdentityInIncomingOrder()
    {
        var rows = new SyncableCollection<Row>();
        rows.Update([new Row("a", "a1"), new Row("b", "b1"), new Row("c", "c1")]);
        var a = rows[0];
        var c = rows[2];
        var changes = 0;
        rows.CollectionChanged += (_, _) => changes++;

        // The incoming list drops b, adds d and repeats a. The later a3 wins, so the result is c2,
        // d1, a3, with the old c and a objects reused.
        rows.Update([new Row("c", "c2"), new Row("d", "d1"), new Row("a", "a2"), new Row("a", "a3")]);

        Assert.Equal(["c2", "d1", "a3"], rows.Select(r => r.Text));
        Assert.Same(c, rows[0]);
        Assert.Same(a, rows[2]);
        Assert.True(changes > 0);
    }
}
