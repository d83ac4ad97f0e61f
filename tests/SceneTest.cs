using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DRATEREX.Avg;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Avg.Tests
{
    /// <summary>
    /// Each test gets an empty scene and its own streaming-assets folder, in a culture whose decimal mark is a comma.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        /// <summary>
        /// A fresh folder per test, so files never carry over between tests.
        /// </summary>
        protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "avg-test-" + Guid.NewGuid().ToString("N"));

        protected SceneTest()
        {
            Scene.Clear();
            Directory.CreateDirectory(dataDir);
            Application.streamingAssetsPath = dataDir;
            // With a comma as decimal mark, any number formatted or parsed with the current
            // culture shows up in the tests.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        public void Dispose()
        {
            Scene.Clear();
            Directory.Delete(dataDir, true);
        }

        /// <summary>
        /// The first bytes of a PNG of that size: enough for its header to be read.
        /// </summary>
        protected static byte[] Png(int width, int height)
        {
            // Width and height are written big-endian into the last two bytes of their four-byte
            // fields, so they must stay below 65536; 300 becomes 0, 0, 1, 44.
            byte[] data = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
                0, 0, (byte)(width >> 8), (byte)width, 0, 0, (byte)(height >> 8), (byte)height, 8, 6, 0, 0, 0 };
            return data;
        }

        protected void WritePicture(string project, string folder, string file, int width = 40, int height = 20)
        {
            Directory.CreateDirectory(Path.Combine(dataDir, project, folder));
            File.WriteAllBytes(Path.Combine(dataDir, project, folder, file), Png(width, height));
        }

        /// <summary>
        /// A project's story file, as the maker saves it.
        /// </summary>
        protected static void Write(string project, PlayerData origin, params StoryNodeData[] nodes)
        {
            AssetUtil.Init(project, false);
            AssetUtil.SaveStoryData(new StoryData { storyNodeDataList = nodes.ToList(), originPlayerData = origin ?? new PlayerData() });
        }

        /// <summary>
        /// What the action logs.
        /// </summary>
        protected static string Log(Action action)
        {
            TextWriter console = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so a throwing action leaves the console redirected for no
                // later test.
                Console.SetOut(console);
            }
            return writer.ToString();
        }
    }
}
