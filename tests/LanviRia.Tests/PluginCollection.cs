using Xunit;

namespace LanviRia.Tests
{
    // every test shares the settings, the host database and one running mailing service stand-in
    [CollectionDefinition("Plugin")]
    public class PluginCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
