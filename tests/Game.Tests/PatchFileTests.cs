using System;
using System.IO;
using System.Text;
using AssetUpdaterUtility = Lanroto.AssetUpdaterUtility;
using Rs2;
using Xunit;

namespace Game.Tests
{
    // The patch step reads its version file and bundles as LZMA, then XXTEA with the config's
    // password; the game writes them with the same utility.
    public class PatchFileTests
    {
        static byte[] sample()
        {
            var text = new StringBuilder();
            for (int i = 0; i < 500; i++)
                text.Append("bundle_").Append(i).Append(";size=").Append(i * 37).Append('\n');
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        [Theory]
        [InlineData("secret")]
        [InlineData("")]
        public void CompressedAndEncryptedFileReadsBackAsWritten(string password)
        {
            string path = Path.GetTempFileName();
            try
            {
                byte[] input = sample();
                AssetUpdaterUtility.compressAndEncryptLZMA(input, path, password);
                byte[] written = File.ReadAllBytes(path);

                Assert.True(written.Length < input.Length);
                Assert.Equal(input, AssetUpdaterUtility.decompressAndDecryptLZMA(written, password));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void WrongPasswordDoesNotGiveTheFileBack()
        {
            string path = Path.GetTempFileName();
            try
            {
                byte[] input = sample();
                AssetUpdaterUtility.compressAndEncryptLZMA(input, path, "secret");
                byte[] written = File.ReadAllBytes(path);

                byte[] read = null;
                try
                {
                    read = AssetUpdaterUtility.decompressAndDecryptLZMA(written, "other");
                }
                catch (Exception)
                {
                }
                Assert.NotEqual(input, read);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EncryptedFileDecryptsWithItsPassword()
        {
            string input = Path.GetTempFileName();
            string output = Path.GetTempFileName();
            try
            {
                byte[] bytes = sample();
                File.WriteAllBytes(input, bytes);
                AssetUpdaterUtility.encrypt(input, output, "secret");
                byte[] encrypted = File.ReadAllBytes(output);

                Assert.NotEqual(bytes, encrypted);
                Assert.Equal(bytes, AssetUpdaterUtility.decrypt(encrypted, "secret"));
            }
            finally
            {
                File.Delete(input);
                File.Delete(output);
            }
        }

        // Bundles of the version file, as the updater loads them for the game: a bundle holds its
        // dependencies (the version file's deps) loaded for as long as it is loaded itself.
        [Fact]
        public void BundleKeepsItsDependenciesWhileLoaded()
        {
            using (var game = new GameHost())
            {
                game.RunUntil(() => Lanroto.AssetUpdater.canUseAssetBundle);
                Lanroto.AssetUpdater updater = Lanroto.AssetUpdater.instance;
                var bundles = (System.Collections.Generic.Dictionary<string, Lanroto.BundleInfo>)Player.GetMember(updater, "_bundleMap");
                bundles.Add("test_parent", new Lanroto.BundleInfo { name = "test_parent", deps = new[] { "test_dep" } });
                bundles.Add("test_dep", new Lanroto.BundleInfo { name = "test_dep", deps = new string[0] });
                string root = ((Lanroto.VersionConfig)Player.GetMember(updater, "_localVersionConfig")).getBundleRootPath();
                var loaded = (System.Collections.IDictionary)Player.GetMember(updater, "_cachedAssetBundles");
                try
                {
                    File.WriteAllBytes(root + "/test_parent.bytes", sample());
                    File.WriteAllBytes(root + "/test_dep.bytes", sample());

                    // Loaded twice and unloaded once, the bundle and its dependency stay; the second
                    // unload releases both.
                    Assert.NotNull(updater.loadAssetBundle("test_parent"));
                    Assert.NotNull(updater.loadAssetBundle("test_parent"));
                    updater.unloadAssetBundle("test_parent");
                    Assert.True(loaded.Contains("test_parent"));
                    Assert.True(loaded.Contains("test_dep"));
                    updater.unloadAssetBundle("test_parent");
                    Assert.False(loaded.Contains("test_parent"));
                    Assert.False(loaded.Contains("test_dep"));
                }
                finally
                {
                    File.Delete(root + "/test_parent.bytes");
                    File.Delete(root + "/test_dep.bytes");
                }
            }
        }

        [Fact]
        public void CompressedStringReadsBack()
        {
            string text = Encoding.UTF8.GetString(sample());
            byte[] compressed = StringUtil.compress(text);

            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, StringUtil.decompress(compressed));
        }
    }
}
