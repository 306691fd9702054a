/*
 * Checks SdkIdentifier's description rules: a slash is refused, and each listed system accepts a
 * description and yields its path form.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.Foundation;

public class IdentifierTests
{
    [Fact]
    public void InvalidDescriptionIsRefused() =>
        Assert.Throws<ArgumentException>(() => new SdkIdentifier(Guid.NewGuid(), SdkSystem.Presentation, "a/b"));

    // Each added system needs an entry in each table keyed by SdkSystem (identifier rules, log header).
    [Theory]
    [InlineData(SdkSystem.Presentation)]
    [InlineData(SdkSystem.ClientSecurityManager)]
    public void EverySystemHasIdentifierRulesAndALogHeader(SdkSystem system)
    {
        var sdkIdentifier = new SdkIdentifier(Guid.NewGuid(), system, "Security Dashboard");
        using ILogger logger = new LoggerBuilder().Build(new Honeycomb.Sdk.Win10.Directories.SdkDirectoryResolver(), sdkIdentifier, false);
        // Lowercasing and replacing the space with a hyphen turns "Security Dashboard" into
        // "security-dashboard".
        Assert.Equal("security-dashboard", sdkIdentifier.DescriptionAsPathComponent());
    }
}
