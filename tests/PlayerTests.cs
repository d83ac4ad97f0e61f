/*
 * Plays stories through AvgPlayer and its story teller in scenes built by the host's starts,
 * checking what the dialogue, option and jump views show after the scene runs for set times.
 * Helpers build dialogue, option and jump nodes, write them as project "Demo" and load the player.
 * onPlayToEnd sets a flag that tests check to see when a story ends. Later tests load the game and
 * switch starts to follow a chapter from the start page into its story and back, and to play one
 * story per switch button.
 */
using System.Collections.Generic;
using System.Linq;
using AvgHost;
using DRATEREX.Avg;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Avg.Tests
{
    /// <summary>
    /// Stories played through AvgPlayer and AvgStoryTeller, in the scenes the host's starts build.
    /// </summary>
    public class PlayerTests : SceneTest
    {
        private AvgPlayer player;
        /// <summary>
        /// Set by the player's onPlayToEnd callback; tests reset it before they expect a second
        /// end.
        /// </summary>
        private bool ended;

        private static StoryNodeData Dialogue(string text, string id = null, bool isEnd = false)
        {
            return new StoryNodeData { id = id, isEnd = isEnd, type = StoryNodeType.Dialogue, dialogueData = new DialogueData { role = "Ann", text = text } };
        }

        private static StoryNodeData Option(params OptionData[] options)
        {
            return new StoryNodeData { type = StoryNodeType.Option, optionRoleName = "Bob", optionRolePath = "bob.png", optionDataList = options.ToList() };
        }

        /// <summary>
        /// Each result string is parsed by OptionResult.ReadFromFormat, the same parser the editor
        /// uses.
        /// </summary>
        private static OptionData Choice(string text, string next = null, params string[] results)
        {
            var option = new OptionData { text = text, assignNextStoryNodeId = next };
            foreach (string result in results)
            {
                var optionResult = new OptionResult();
                optionResult.ReadFromFormat(result);
                option.resultList.Add(optionResult);
            }
            return option;
        }

        /// <summary>
        /// Judges come in pairs of expression then target, for example ("hp &gt; 1", "b") becomes
        /// one judge that jumps to "b".
        /// </summary>
        private static StoryNodeData Jump(string defaultTarget, params string[] judges)
        {
            var jumpData = new JumpData { defaultTargetStoryNodeId = defaultTarget };
            for (int i = 0; i < judges.Length; i += 2)
            {
                jumpData.judgeList.Add(new JumpJudgeData { expression = judges[i], targetStoryNodeId = judges[i + 1] });
            }
            return new StoryNodeData { type = StoryNodeType.Jump, jumpData = jumpData };
        }

        /// <summary>
        /// Writes the nodes as project "Demo", loads the player start and hooks the end callback
        /// before the first step.
        /// </summary>
        private void Play(PlayerData origin, params StoryNodeData[] nodes)
        {
            Write("Demo", origin, nodes);
            player = (AvgPlayer)Starts.Load("player", dataDir, "Demo");
            player.onPlayToEnd = () => ended = true;
            Scene.Step();
        }

        private T View<T>(string field)
        {
            return Starts.Get<T>(Starts.Get<StoryTeller>(player, "storyTeller"), field);
        }

        /// <summary>
        /// The text currently shown by the story teller's dialogue label.
        /// </summary>
        private string Text => View<Text>("dialogueText").text;

        /// <summary>
        /// Runs a second first so the current line has finished appearing. P1 shows that a click
        /// during the fade finishes the fade instead of moving on.
        /// </summary>
        private void Next()
        {
            Scene.Run(1);
            View<Button>("nextBtn").onClick.Invoke();
            Scene.Step();
        }

        /// <summary>
        /// Runs a second first so the option buttons exist, then clicks the button at the given
        /// child index.
        /// </summary>
        private void Choose(int index)
        {
            Scene.Run(1);
            View<GameObject>("optionView").transform.GetChild(index).GetComponent<Button>().onClick.Invoke();
            Scene.Step();
        }

        [Fact]
        public void P1DialogueShowsRoleTextPortraitsAndBackgroundAndAClickSkipsTheFade()
        {
            WritePicture("Demo", "Role", "ann.png");
            WritePicture("Demo", "Background", "sky.png");
            StoryNodeData first = Dialogue("Hello");
            first.dialogueData.color = "#FF0000";
            first.dialogueData.leftPortraitData.path = "ann.png";
            first.dialogueData.backgroundData.path = "sky.png";
            Play(null, first, Dialogue("Bye"));
            var portraits = View<PortraitDisplayer>("portraitDisplayer");
            var leftGroup = Starts.Get<CanvasGroup>(portraits, "leftRoleCanvasGroup");
            RawImage background = View<AspectCutImage>("backgroundView").Target;
            Scene.Run(0.2f);

            Assert.Equal("Hello", Text);
            Assert.Equal(("Ann", 1f, 0f), (View<Text>("roleNameText").text, View<Text>("roleNameText").color.r, View<Text>("roleNameText").color.g));
            Assert.Equal("ann.png", Starts.Get<AspectCutImage>(portraits, "leftRole").Target.texture.name);
            Assert.Equal("sky.png", background.texture.name);
            Assert.InRange(leftGroup.alpha, 0.1f, 0.9f);
            Assert.InRange(background.color.a, 0.1f, 0.9f);

            View<Button>("nextBtn").onClick.Invoke();
            Scene.Step();
            Assert.Equal((1f, 1f), (leftGroup.alpha, background.color.a));
            Scene.Run(1);
            Assert.Equal("Hello", Text);
            Texture sky = background.texture;
            Next();
            Assert.Equal("Bye", Text);
            Assert.True(sky == null);
        }

        [Fact]
        public void P2OptionsShowTheChoicesAndTheChosenOneSetsItsResults()
        {
            WritePicture("Demo", "Role", "bob.png");
            Play(null, Option(Choice("Stay", null, "hp + 2", "mood set string calm", "hp add float 1"), Choice("Leave", "end")),
                Dialogue("Stayed"), Dialogue("Left", "end"));
            Scene.Run(1);
            GameObject optionView = View<GameObject>("optionView");

            Assert.False(View<Text>("dialogueText").gameObject.activeInHierarchy);
            Assert.Equal("Bob", View<Text>("optionRoleNameText").text);
            Assert.Equal("bob.png", View<AspectCutImage>("optionRolePortrait").Target.texture.name);
            Assert.Equal(new[] { "Stay", "Leave" }, Enumerable.Range(0, 2).Select(i => Starts.Get<Text>(optionView.transform.GetChild(i).GetComponent<OptionRenderer>(), "optionText").text));

            Choose(0);
            Assert.False(optionView.activeSelf);
            Assert.Equal("Stayed", Text);
            Assert.Equal(3, player.playerData.floatDataDic["hp"]);
            Assert.Equal("calm", player.playerData.stringDataDic["mood"]);
        }

        /// <summary>
        /// Clears the scene so each call plays a new jump story: the jump is followed by dialogues
        /// "a", "b" and "d", and the text shown names the target taken.
        /// </summary>
        private string PlayJump(PlayerData origin, params string[] judges)
        {
            Scene.Clear();
            Play(origin, Jump("d", judges), Dialogue("A", "a"), Dialogue("B", "b"), Dialogue("D", "d"));
            return Text;
        }

        [Fact]
        public void P3JumpsTakeTheFirstTrueExpressionElseTheDefault()
        {
            var origin = new PlayerData();
            origin.floatDataDic["hp"] = 3;

            Assert.Equal("B", PlayJump(origin, "hp > 5", "a", "hp > 1", "b", "", "a"));
            Assert.Equal("A", PlayJump(origin, "hp > 5", "b", "", "a"));
            Assert.Equal("D", PlayJump(origin, "hp > 5", "a"));
            string log = Log(() => Assert.Equal("B", PlayJump(origin, "mp > 1", "a", "hp >", "a", "hp = 3", "b")));
            Assert.Contains("ERROR: 表达式解析错误,跳转失败 expression=mp > 1", log);
            Assert.Contains("ERROR: 表达式解析错误,跳转失败 expression=hp >", log);
        }

        [Fact]
        public void P3ResultsAndJumpsReadNumbersAndNamesWhateverTheCultureOrTheNamesOrder()
        {
            var origin = new PlayerData();
            origin.floatDataDic["hp"] = 1;
            origin.floatDataDic["hpMax"] = 10;
            Play(origin, Option(Choice("Up", null, "hp + 1.5")), Jump("d", "hpMax > 5 and hp = 2.5", "b"), Dialogue("B", "b"), Dialogue("D", "d"));
            Choose(0);
            Assert.Equal(("B", 2.5f), (Text, player.playerData.floatDataDic["hp"]));
        }

        [Fact]
        public void P4RestartStartsOverWithFreshPlayerData()
        {
            var origin = new PlayerData();
            origin.floatDataDic["hp"] = 1;
            Play(origin, Dialogue("Start"), Option(Choice("Up", null, "hp + 5")), Dialogue("After"));
            Next();
            Choose(0);
            Assert.Equal(("After", 6f), (Text, player.playerData.floatDataDic["hp"]));

            Starts.Get<Button>(player, "restartBtn").onClick.Invoke();
            Scene.Run(1);
            Assert.Equal(("Start", 1f), (Text, player.playerData.floatDataDic["hp"]));
            Assert.Equal(1f, origin.floatDataDic["hp"]);
        }

        [Fact]
        public void P5TheStoryEndsAtAnEndNodeAndAtTheLastNode()
        {
            Play(null, Dialogue("One", null, true), Dialogue("Two"));
            Next();
            Assert.True(ended);
            Assert.Equal("One", Text);

            ended = false;
            player.PlayStory(1);
            Scene.Step();
            Assert.Equal("Two", Text);
            Next();
            Assert.True(ended);
        }

        [Fact]
        public void StoryWalkLogsDuplicateIdsMissingTargetsAndAStartPastTheEnd()
        {
            string log = Log(() =>
            {
                Play(null, Dialogue("One", "x"), Option(Choice("Go", "nowhere")), Dialogue("Two", "x"));
                Next();
                Choose(0);
            });
            Assert.Contains("ERROR: duplicated id=x index=2", log);
            Assert.Contains("ERROR: 未找到id=nowhere的结点", log);
            Assert.True(ended);

            ended = false;
            Assert.Contains("ERROR: storyData.storyNodeDataList.Count <= 0", Log(() => player.PlayStory(3)));
            Assert.True(ended);
        }

        [Fact]
        public void G1ToG3TheGameGoesFromTheStartPageThroughAChapterToItsStoryAndBack()
        {
            Write("A", null, Dialogue("Story A"));
            Write("B", null, Dialogue("Story B"));
            var game = (GameManager)Starts.Load("game", dataDir, "");
            var startPage = Starts.Get<StartPage>(game, "startPage");
            var chapterPage = Starts.Get<ChapterPage>(game, "chapterPage");
            player = Starts.Get<AvgPlayer>(game, "avgPlayer");
            var enterBtn = Starts.Get<Button>(chapterPage, "enterBtn");
            List<ChapterBtn> chapters = Starts.Get<List<ChapterBtn>>(chapterPage, "chapterBtnList");
            var check = Starts.Get<MaskButton>(startPage, "checkLabBtn");
            Starts.Set(check, "tweenTime", 0.5f);
            Scene.Step();

            RectTransform mask = Starts.Get<RectTransform>(check, "mask");
            Assert.Equal(100, mask.anchoredPosition.x);
            check.OnPointerEnter(null);
            Scene.Run(0.25f);
            Assert.InRange(mask.anchoredPosition.x, 10, 90);
            check.OnPointerDown(null);
            Scene.Run(2.5f);
            Assert.Equal((false, true), (startPage.gameObject.activeSelf, chapterPage.gameObject.activeSelf));

            chapters[1].OnPointerDown(null);
            chapters[0].OnPointerDown(null);
            Assert.Equal((true, false), (Starts.Get<GameObject>(chapters[0], "selectFlag").activeSelf, Starts.Get<GameObject>(chapters[1], "selectFlag").activeSelf));
            chapterPage.OnPointerDown(null);
            Assert.False(Starts.Get<GameObject>(chapters[0], "selectFlag").activeSelf);
            enterBtn.onClick.Invoke();
            Scene.Run(2);
            Assert.True(chapterPage.gameObject.activeSelf);

            chapters[1].OnPointerDown(null);
            enterBtn.onClick.Invoke();
            Scene.Run(2.5f);
            Assert.Equal((false, true, "Story B"), (chapterPage.gameObject.activeSelf, player.gameObject.activeSelf, Text));
            Next();
            Scene.Run(2.5f);
            Assert.Equal((true, false), (startPage.gameObject.activeSelf, player.gameObject.activeSelf));
        }

        [Fact]
        public void G1TheStartPageTellsItsThreeButtonsApart()
        {
            var game = (GameManager)Starts.Load("game", dataDir, "");
            var startPage = Starts.Get<StartPage>(game, "startPage");
            Scene.Step();
            foreach (string choice in new[] { "enterStreet", "checkLab", "unlockCharacter" })
            {
                var flowCtrl = new FlowCtrl();
                startPage.StartCoroutine(startPage.CorFlowCtrl(flowCtrl));
                Starts.Get<MaskButton>(startPage, choice + "Btn").OnPointerDown(null);
                Assert.Equal(choice, flowCtrl.startPageData);
            }
        }

        [Fact]
        public void G4EachSwitchButtonPlaysItsOwnStory()
        {
            Write("A", null, Dialogue("Story A"));
            Write("B", null, Dialogue("Story B"));
            var gameSwitch = (GameSwitch)Starts.Load("switch", dataDir, "");
            player = Starts.Get<AvgPlayer>(gameSwitch, "avgPlayer");
            List<Button> buttons = Starts.Get<List<Button>>(gameSwitch, "btnList");
            Scene.Step();

            buttons[1].onClick.Invoke();
            Scene.Step();
            Assert.Equal(("B", "Story B"), (buttons[1].name, Text));
            buttons[0].onClick.Invoke();
            Scene.Step();
            Assert.Equal("Story A", Text);
        }
    }
}
