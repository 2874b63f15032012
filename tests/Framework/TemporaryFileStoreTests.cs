/*
 * Runs one sequence of file operations through three temporary file store providers, each rooted
 * in a directory unique to the test instance that Dispose deletes. The theory's kind picks the
 * provider and whether a session id is configured. expectedSid then fixes the directory the store
 * must use: the base combined with that id, or, when null, a fresh subdirectory of the base that
 * differs for each adapter created.
 */
using System;
using System.IO;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Framework.Service.Adapters.FileStore;
using TELRARA.Framework.Service.Adapters.Interfaces;
using Xunit;

namespace TELRARA.Tests.Framework
{
    public class TemporaryFileStoreTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps the directories of parallel or repeated runs apart.
        /// </summary>
        private readonly string baseDir = Path.Combine(Path.GetTempPath(), "telrara-ftest-store-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(baseDir))
            {
                Directory.Delete(baseDir, true);
            }
        }

        [Theory]
        [InlineData("temporary", "")]
        [InlineData("session", null)]
        [InlineData("custom", "S42")]
        [InlineData("custom-without-sid", null)]
        public void Store_writes_reads_copies_and_deletes_in_the_directory_of_its_provider(string kind, string expectedSid)
        {
            var config = new DictionaryConfigurationAdapter();
            // Only "custom" sets SID_KEY. "custom-without-sid" uses the same provider with an
            // empty configuration and so takes the null branch below.
            if (kind == "custom")
            {
                config[CustomSessionFileStoreAdapterProvider.SID_KEY] = "S42";
            }
            ITemporaryFileStoreAdapterProvider provider =
                kind == "temporary" ? new TemporaryFileStoreAdapterProvider(baseDir)
                : kind == "session" ? (ITemporaryFileStoreAdapterProvider)new SessionFileStoreAdapterProvider(baseDir)
                : new CustomSessionFileStoreAdapterProvider(baseDir);
            var store = provider.Create(config);

            store.WriteAllText("a.txt", "héllo");
            store.Copy("a.txt", "b.txt", false);
            // The subdirectory must exist before sub/c.bin is written into it.
            store.EnsureDirectory("sub");
            store.WriteAllBytes("sub/c.bin", new byte[] { 1, 2, 3 });

            Assert.Equal("héllo", store.ReadAllText("b.txt"));
            Assert.Equal(new byte[] { 1, 2, 3 }, store.ReadAllBytes("sub/c.bin"));

            store.Delete("a.txt");
            store.Delete("sub/c.bin");
            store.DeleteDirectory("sub");

            Assert.False(store.Exists("a.txt"));
            Assert.True(store.Exists("b.txt"));
            // The store's directory is derived from the full path of a file it holds.
            var dir = Path.GetDirectoryName(store.GetPath("b.txt"));
            Assert.False(Directory.Exists(Path.Combine(dir, "sub")));
            if (expectedSid != null)
            {
                // Path.Combine with "" returns baseDir unchanged, so for "temporary" the store
                // must write straight into the base directory.
                Assert.Equal(Path.Combine(baseDir, expectedSid), dir);
            }
            else
            {
                // A session of its own: a fresh directory under the base for every adapter.
                Assert.Equal(baseDir, Path.GetDirectoryName(dir));
                // A second adapter from the same provider and configuration must get a different
                // directory.
                Assert.NotEqual(dir, Path.GetDirectoryName(provider.Create(config).GetPath("b.txt")));
            }
        }
    }
}
