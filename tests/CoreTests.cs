using System.Collections;
using System.Collections.Generic;
using System.IO;
using DRATEREX.Avg;
using DRATEREX.OverSea;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Avg.Tests
{
    public class CoreTests : SceneTest
    {
        [Fact]
        public void AssetUtilSavesAndLoadsTheProjectsStory()
        {
            // A new project gets its Background and Role folders under dataDir when it is
            // initialised.
            AssetUtil.Init("Demo", false);
            Assert.True(Directory.Exists(Path.Combine(dataDir, "Demo", "Background")));
            Assert.True(Directory.Exists(Path.Combine(dataDir, "Demo", "Role")));
            // A project with no saved story loads an empty node list rather than null.
            AssetUtil.LoadStoryData(out StoryData storyData);
            Assert.Empty(storyData.storyNodeDataList);

            storyData.storyNodeDataList.Add(new StoryNodeData { id = "a", type = StoryNodeType.Jump, jumpData = new JumpData() });
            storyData.originPlayerData.floatDataDic["hp"] = 3;
            AssetUtil.SaveStoryData(storyData);
            // The values are read back through a second load, so they must survive the file and
            // not only the object in memory.
            AssetUtil.LoadStoryData(out StoryData loaded);

            Assert.Equal("a", loaded.storyNodeDataList[0].id);
            Assert.Equal(StoryNodeType.Jump, loaded.storyNodeDataList[0].type);
            Assert.Equal(3, loaded.originPlayerData.floatDataDic["hp"]);
        }

        [Fact]
        public void AssetUtilLoadsPicturesByNameAndNothingElse()
        {
            AssetUtil.Init("Demo", true);
            WritePicture("Demo", "Role", "hero.png", 30, 60);
            WritePicture("Demo", "Background", "sky.png", 80, 40);
            // A file with a picture's extension but text inside must load as null, not as a
            // texture.
            File.WriteAllText(Path.Combine(dataDir, "Demo", "Role", "notes.png"), "not a picture");

            Texture2D hero = AssetUtil.LoadPortrait("hero.png");
            Texture2D sky = AssetUtil.LoadBackground("sky.png");

            // A loaded texture is named after its file and keeps the size it was written with.
            Assert.Equal(("hero.png", 30, 60), (hero.name, hero.width, hero.height));
            Assert.Equal(("sky.png", 80, 40), (sky.name, sky.width, sky.height));
            // Portraits are looked up only in Role, so a background's file name finds nothing
            // here.
            Assert.Null(AssetUtil.LoadPortrait("sky.png"));
            Assert.Null(AssetUtil.LoadPortrait("notes.png"));
            // Empty and null names give null rather than an exception.
            Assert.Null(AssetUtil.LoadBackground(""));
            Assert.Null(AssetUtil.LoadBackground(null));
        }

        [Fact]
        public void OptionResultReadsBackItsEditFormat()
        {
            var result = new OptionResult { key = "hp", type = "+", value = "5" };
            var read = new OptionResult();

            Assert.True(read.ReadFromFormat(result.ToEditFormat()));
            Assert.Equal(("hp", "+", "5"), (read.key, read.type, read.value));
            // Parts run together with no spaces are rejected, logged and reported as false.
            Assert.Contains("format error", Log(() => Assert.False(read.ReadFromFormat("hp+5"))));
        }

        [Fact]
        public void StoryDataReadsGoodJsonAndLogsBadJson()
        {
            // Type 1 reads as Option. The JSON has no originPlayerData, yet one is still created.
            var storyData = new StoryData("{\"storyNodeDataList\":[{\"id\":\"n1\",\"type\":1,\"isEnd\":true}]}");

            Assert.Equal(StoryNodeType.Option, storyData.storyNodeDataList[0].type);
            Assert.True(storyData.storyNodeDataList[0].isEnd);
            Assert.NotNull(storyData.originPlayerData);
            StoryData damaged = null;
            // Broken JSON is logged, and the object still ends with an empty list and player data
            // rather than throwing.
            Assert.Contains("ERROR: StoryData json parse error", Log(() => damaged = new StoryData("{\"storyNodeDataList\": [")));
            Assert.Empty(damaged.storyNodeDataList);
            Assert.NotNull(damaged.originPlayerData);
        }

        [Fact]
        public void RefreshRendererListCopiesThePrefabAndDestroysTheRest()
        {
            var prefab = new GameObject("item").AddComponent<Text>();
            prefab.text = "copy me";
            List<Text> list = null;

            MiniGameUtil.RefreshRendererList(3, prefab, ref list);
            Assert.Equal(3, list.Count);
            Assert.All(list, t => Assert.Equal("copy me", t.text));
            // Each entry is its own copy of the prefab, not the prefab shared three times.
            Assert.NotSame(list[0], list[1]);

            Text removed = list[2];
            MiniGameUtil.RefreshRendererList(1, prefab, ref list);
            // Unity destroys objects at the end of the frame, so a step is needed before the
            // removed item compares equal to null.
            Scene.Step();
            Assert.Single(list);
            Assert.True(removed == null);
        }

        [Fact]
        public void WaitForBtnClickWaitsForThatButton()
        {
            // The coroutine needs a MonoBehaviour to run on; this button is only a host and is
            // never clicked.
            var runner = new GameObject("runner").AddComponent<Button>();
            var button = new GameObject("button").AddComponent<Button>();
            bool clicked = false;
            runner.StartCoroutine(Wait(button, () => clicked = true));

            // A second passing without a click must not end the wait.
            Scene.Run(1);
            Assert.False(clicked);
            button.onClick.Invoke();
            // The coroutine resumes only on the next step after the click.
            Scene.Step();
            Assert.True(clicked);
        }

        private static IEnumerator Wait(Button button, System.Action done)
        {
            yield return MiniGameUtil.WaitForBtnClick(button);
            done();
        }

        [Fact]
        public void EvalBoolComputesComparisons()
        {
            // "and" joins comparisons, and a single "=" tests equality.
            Assert.True(MiniGameUtil.EvalBool("3 > 2 and 1 = 1"));
            Assert.False(MiniGameUtil.EvalBool("2.5 >= 3"));
            // An unfinished expression throws rather than evaluating to false.
            Assert.ThrowsAny<System.Exception>(() => MiniGameUtil.EvalBool("3 >"));
        }
    }
}
