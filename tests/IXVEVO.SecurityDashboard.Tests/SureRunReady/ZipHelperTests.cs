/*
 * Checks the ZipHelper byte compression round trip and ExtractZip, which writes archive entries
 * into one folder. Each test instance owns a fresh temp directory that Dispose deletes
 * recursively, and MakeZip builds the test archive inside it.
 */
using System.IO.Compression;
using System.Text;
using IXVEVO.SureRun.Ready.Helper;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.SureRunReady;

public class ZipHelperTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("srr").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void Compress_ThenDecompress_GivesTheOriginalBytes()
    {
        // 1000 repeated characters in UTF-16 make highly redundant input, so a working compressor
        // must shrink it.
        var data = Encoding.Unicode.GetBytes(new string('A', 1000) + "manifest");

        var compressed = data.Compress();

        Assert.True(compressed.Length < data.Length);
        Assert.Equal(data, compressed.Decompress());
    }

    [Fact]
    public void ExtractZip_FlattensFoldersAndOverwrites()
    {
        var zip = MakeZip(("a.txt", "old"), ("sub/b.txt", "b"));
        var dest = Directory.CreateDirectory(Path.Combine(_dir, "out")).FullName;
        // A stale a.txt already exists, so the test can see ExtractZip overwrite it.
        File.WriteAllText(Path.Combine(dest, "a.txt"), "stale");

        Assert.True(ZipHelper.ExtractZip(dest, zip));

        Assert.Equal("old", File.ReadAllText(Path.Combine(dest, "a.txt")));
        // sub/b.txt lands directly in dest as b.txt, which shows that folder paths are dropped.
        Assert.Equal("b", File.ReadAllText(Path.Combine(dest, "b.txt")));
    }

    [Fact]
    public void ExtractZip_FolderEntry_IsSkipped()
    {
        // A null text makes MakeZip add an empty entry named sub/, which is a folder entry.
        var zip = MakeZip(("a.txt", "a"), ("sub/", null), ("sub/b.txt", "b"));
        var dest = Directory.CreateDirectory(Path.Combine(_dir, "out")).FullName;

        Assert.True(ZipHelper.ExtractZip(dest, zip));
        // Only the two files appear, sorted by name, and no file was created for the folder entry.
        Assert.Equal(new[] { "a.txt", "b.txt" }, Directory.GetFiles(dest).Select(Path.GetFileName).Order());
    }

    private string MakeZip(params (string Name, string? Text)[] entries)
    {
        var path = Path.Combine(_dir, "test.zip");
        using var archive = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var (name, text) in entries)
        {
            var entry = archive.CreateEntry(name);
            // Entries with null text get no content, which is how folder entries are made.
            if (text == null) continue;
            using var writer = new StreamWriter(entry.Open());
            writer.Write(text);
        }
        return path;
    }
}
