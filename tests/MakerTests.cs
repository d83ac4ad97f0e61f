using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DRATEREX.Avg;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AvgHost.Starts;
using static DRATEREX.Avg.StoryNodeType;

namespace Avg.Tests
{
    /// <summary>
    /// The story editor's jobs, through the AvgMaker of the host's maker start.
    /// </summary>
    public class MakerTests : SceneTest
    {
        /// <summary>
        /// Set by Load; every helper below reads through it, so Open or Load must run first in each
        /// test.
        /// </summary>
        private AvgMaker maker;

        /// <summary>
        /// The live node list of the loaded story, which the editor's buttons change in place.
        /// </summary>
        private List<StoryNodeData> Nodes => maker.storyData.storyNodeDataList;

        /// <summary>
        /// The editor's row items, one per node, read from a private list.
        /// </summary>
        private List<EditorNodeItem> Items => Get<List<EditorNodeItem>>(maker, "editorNodeItemList");

        /// <summary>
        /// Reads a private field of the maker by name, such as a window, button or text.
        /// </summary>
        private T M<T>(string field) => Get<T>(maker, field);

        /// <summary>
        /// Every part is filled whatever the type: a dialogue with the given role and text, an
        /// empty option list and a blank jump.
        /// </summary>
        private static StoryNodeData Node(StoryNodeType type, string id = null, string role = null, string text = null)
        {
            return new StoryNodeData { id = id, type = type, dialogueData = new DialogueData { role = role, text = text }, optionDataList = new List<OptionData>(), jumpData = new JumpData() };
        }

        /// <summary>
        /// Writes the nodes as project "Demo" with no starting player data, then loads the maker on
        /// it.
        /// </summary>
        private void Open(params StoryNodeData[] nodes)
        {
            Write("Demo", null, nodes);
            Load();
        }

        /// <summary>
        /// The maker start opens "Demo" from dataDir, and one step lets the loaded scene run before
        /// the test checks it.
        /// </summary>
        private void Load()
        {
            maker = (AvgMaker)AvgHost.Starts.Load("maker", dataDir, "Demo");
            Scene.Step();
        }

        /// <summary>
        /// The scene is stepped once after the click, so the caller's checks come after that step.
        /// </summary>
        private static void Click(Button button)
        {
            button.onClick.Invoke();
            Scene.Step();
        }

        private void Click(string field) => Click(M<Button>(field));

        private static void Click(object target, string field) => Click(Get<Button>(target, field));

        /// <summary>
        /// Setting text alone does not raise onEndEdit on a Unity InputField, so the event is
        /// invoked by hand with the same text.
        /// </summary>
        private static void Type(object target, string field, string text)
        {
            var input = Get<InputField>(target, field);
            input.text = text;
            input.onEndEdit.Invoke(text);
        }

        /// <summary>
        /// Selects a node by clicking its row's content button.
        /// </summary>
        private void Select(int index) => Click(Items[index], "contentBtn");

        /// <summary>
        /// Writes a picture file into the project folder and returns its full path, ready for
        /// FileBrowser.Pick.
        /// </summary>
        private string Pic(string project, string folder, string file)
        {
            WritePicture(project, folder, file);
            return Path.Combine(dataDir, project, folder, file);
        }

        /// <summary>
        /// A window counts as shown when its own GameObject is active, whatever its parents are.
        /// </summary>
        private bool Shown(string field) => M<Component>(field).gameObject.activeSelf;

        /// <summary>
        /// Order is dialogue, option, jump; for example (false, true, false) means only the option
        /// window is open.
        /// </summary>
        private (bool, bool, bool) Windows() => (Shown("dialogueEditWindow"), Shown("optionEditWindow"), Shown("jumpEditWindow"));

        /// <summary>
        /// After loading, the first node is selected, so the dialogue window opens with its role
        /// and text. The third row's index text is "2", so rows count from zero. Selecting another
        /// row colours its background yellow, turns the others black and opens the window that
        /// matches the node's type.
        /// </summary>
        [Fact]
        public void M1OpensTheNodeListAndShowsTheSelectedNodesWindow()
        {
            Open(Node(Dialogue, "a", "Ann", "Hi"), Node(Option), Node(Jump));
            var window = M<DialogueEditWindow>("dialogueEditWindow");
            Transform parent = M<RectTransform>("editorNodeParent");

            Assert.Equal(("Demo", 3, "2"), (M<Text>("projectNameText").text, parent.childCount, Get<Text>(parent.GetChild(2).GetComponent<EditorNodeItem>(), "index_text").text));
            Assert.Equal(("a", "Ann"), (Get<InputField>(Items[0], "story_node_id_text").text, Get<Text>(Items[0], "roleText").text));
            Assert.Equal((true, false, false), Windows());
            Assert.Equal(("Ann", "Hi"), (Get<InputField>(window, "roleNameInput").text, Get<InputField>(window, "contentInput").text));

            Select(1);
            Assert.Equal((false, true, false), Windows());
            Assert.Equal((Color.black, Color.yellow), (Get<Image>(Items[0], "selectBg").color, Get<Image>(Items[1], "selectBg").color));
            Select(2);
            Assert.Equal((false, false, true), Windows());
        }

        [Fact]
        public void M2CreatesAProjectByNameAndAnEmptyNameKeepsThePopupOpen()
        {
            Open(Node(Dialogue));
            var popup = M<CreateProjectPopupView>("createProjectPopupView");
            Click("createNewProjectBtn");
            Click(popup, "confirmBtn");
            Assert.True(popup.gameObject.activeSelf);

            Type(popup, "projectNameInput", "New");
            Click(popup, "confirmBtn");
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal("New", M<Text>("projectNameText").text);
            Assert.True(Directory.Exists(Path.Combine(dataDir, "New", "Role")));
            Assert.Equal((0, 0), (Nodes.Count, Items.Count));
            Assert.Equal((false, false, false), Windows());
        }

        [Fact]
        public void M3OpensAProjectFolderAndIgnoresOtherFoldersAndACancel()
        {
            // Writes a second project, Other, whose only node is a jump with id "j", next to Demo.
            Write("Other", null, Node(Jump, "j"));
            Open(Node(Dialogue, "d"));
            // None of these three is accepted as a project: the system temp folder, a path made by
            // joining strings rather than by Path.Combine, and the data folder itself. Demo stays
            // open after each of them.
            foreach (string outside in new[] { Path.GetTempPath(), dataDir + "Other", dataDir })
            {
                Click("openNewProjectBtn");
                FileBrowser.Pick(outside);
            }
            Click("openNewProjectBtn");
            // Cancelling the dialog must also leave Demo and its node "d" in place.
            FileBrowser.HideDialog(true);
            Assert.Equal(("Demo", "d"), (M<Text>("projectNameText").text, Nodes[0].id));

            Click("openNewProjectBtn");
            // The properly combined path to Other is accepted. After a step its name and jump node
            // are loaded, and the jump window opens because that node is selected.
            FileBrowser.Pick(Path.Combine(dataDir, "Other"));
            Scene.Step();
            Assert.Equal(("Other", "j"), (M<Text>("projectNameText").text, Nodes[0].id));
            Assert.Equal((false, false, true), Windows());
        }

        /// <summary>
        /// Follows the selection step by step. With [a, j] and "a" selected, the new dialogue goes
        /// in at index 1 and takes "a"'s role and pictures but not its text. Each new node becomes
        /// the selection, so the option goes in at 2 and the jump at 3, giving D, D, O, J, J with
        /// the jump window shown. Deleting the option at 2 leaves four nodes with "j" last and
        /// nothing selected. With no selection, setEnd does nothing and a new option goes in at
        /// index 0, in front of "a".
        /// </summary>
        [Fact]
        public void M4AddsNodesAfterTheSelectedOneDeletesTogglesEndAndEditsIds()
        {
            StoryNodeData first = Node(Dialogue, "a", "Ann", "Hi");
            first.dialogueData.backgroundData.path = "sky.png";
            first.dialogueData.foregroundData.path = "fog.png";
            first.dialogueData.rightPortraitData = new PortraitData { path = "ann.png", reverse = true };
            Open(first, Node(Jump, "j"));

            Click("addDialogueBtn");
            DialogueData copy = Nodes[1].dialogueData;
            Assert.Equal(("Ann", null, "sky.png", "fog.png", "ann.png", true), (copy.role, copy.text, copy.backgroundData.path, copy.foregroundData.path,
                copy.rightPortraitData.path, copy.rightPortraitData.reverse));
            Click("addOptionBtn");
            Click("addJumpJudgeBtn");
            Assert.Equal(new[] { Dialogue, Dialogue, Option, Jump, Jump }, Nodes.Select(n => n.type));
            Assert.Equal((5, (false, false, true)), (Items.Count, Windows()));

            Select(2);
            Click("deleteBtn");
            Assert.Equal((4, 4, "j"), (Nodes.Count, Items.Count, Nodes[3].id));
            Assert.Equal((false, false, false), Windows());
            Click("setEndBtn");
            Click("addOptionBtn");
            Assert.Equal((Option, "a", false), (Nodes[0].type, Nodes[1].id, Nodes.Any(n => n.isEnd)));

            Select(1);
            Click("setEndBtn");
            // Set end is a toggle, and the row's end flag follows the node's isEnd.
            Assert.True(Nodes[1].isEnd && Get<GameObject>(Items[1], "endFlag").activeSelf);
            Click("setEndBtn");
            Assert.False(Nodes[1].isEnd || Get<GameObject>(Items[1], "endFlag").activeSelf);
            // Ending an edit on a row's id field writes the new id straight into that row's node.
            Type(Items[2], "story_node_id_text", "b");
            Assert.Equal("b", Nodes[2].id);
        }

        [Fact]
        public void M5EditsADialogueRoleTextPositionPortraitsBackgroundAndForeground()
        {
            Open(Node(Dialogue));
            DialogueData data = Nodes[0].dialogueData;
            var window = M<DialogueEditWindow>("dialogueEditWindow");
            Type(window, "roleNameInput", "Bob");
            Type(window, "contentInput", "Hello");
            Get<Toggle>(window, "roleNamePosRight").isOn = true;
            Assert.Equal(("Bob", "Hello", 1), (data.role, data.text, data.rolePos));

            var left = Get<PortraitEditItem>(window, "leftPortraitEditItem");
            Click(left.selectBtn);
            FileBrowser.Pick(Pic("Demo", "Role", "ann.png"));
            left.reverseToggle.isOn = true;
            Assert.Equal(("ann.png", true, "ann.png", -1f), (data.leftPortraitData.path, data.leftPortraitData.reverse, left.portrait.Target.texture.name, left.portrait.rectTransform.localScale.x));
            Click(left.deleteBtn);
            Assert.Equal(("", null), (data.leftPortraitData.path, left.portrait.Target.texture));

            Click(window, "changeBackgroundBtn");
            // The background comes from another project's folder, and the check below expects a
            // copy of it under Demo/Background, with only the file name stored.
            FileBrowser.Pick(Pic("Elsewhere", "", "sky.png"));
            Assert.Equal(("sky.png", "sky.png"), (data.backgroundData.path, Get<AspectCutImage>(window, "backgroundView").Target.texture.name));
            Assert.True(File.Exists(Path.Combine(dataDir, "Demo", "Background", "sky.png")));
            var foreground = Get<AspectCutImage>(window, "foregroundView");
            Click(window, "changeForegroundBtn");
            FileBrowser.Pick(Pic("Demo", "Background", "fog.png"));
            // A foreground that is set is fully opaque; clearing it empties the path, drops the
            // texture and sets alpha to 0.
            Assert.Equal(("fog.png", "fog.png", 1f), (data.foregroundData.path, foreground.Target.texture.name, foreground.Target.color.a));
            Click(window, "clearForegroundBtn");
            Assert.Equal(("", null, 0f), (data.foregroundData.path, foreground.Target.texture, foreground.Target.color.a));
        }

        [Fact]
        public void PictureDialogsKeepThePictureOnACancelOrAFileThatIsNoPicture()
        {
            // A text file with a picture extension, placed outside the project, so loading it as
            // an image fails.
            File.WriteAllText(Path.Combine(dataDir, "notes.png"), "text");
            Open(Node(Dialogue), Node(Option));
            var window = M<DialogueEditWindow>("dialogueEditWindow");
            Click(window, "changeBackgroundBtn");
            FileBrowser.Pick(Pic("Demo", "Background", "sky.png"));
            Click(window, "changeBackgroundBtn");
            Assert.Contains("ERROR: 不是图片", Log(() => FileBrowser.Pick(Path.Combine(dataDir, "notes.png"))));
            Click(window, "changeBackgroundBtn");
            Select(1);
            Assert.Equal("sky.png", Nodes[0].dialogueData.backgroundData.path);

            var options = M<OptionEditWindow>("optionEditWindow");
            Click(options, "rolePortraitBtn");
            FileBrowser.Pick(Pic("Demo", "Role", "bob.png"));
            Click(options, "rolePortraitBtn");
            FileBrowser.HideDialog(true);
            Click(options, "rolePortraitBtn");
            Select(0);
            Assert.Equal("bob.png", Nodes[1].optionRolePath);
        }

        [Fact]
        public void M6EditsAnOptionNodesRoleAndItsOptions()
        {
            Open(Node(Option));
            StoryNodeData node = Nodes[0];
            var window = M<OptionEditWindow>("optionEditWindow");
            Type(window, "roleNameInput", "Bob");
            Click(window, "rolePortraitBtn");
            FileBrowser.Pick(Pic("Demo", "Role", "bob.png"));
            Assert.Equal(("Bob", "bob.png", "bob.png"), (node.optionRoleName, node.optionRolePath, Get<AspectCutImage>(window, "rolePortraitView").Target.texture.name));

            Click(window, "addOptionBtn");
            Click(window, "addOptionBtn");
            List<OptionEditItem> items = Get<List<OptionEditItem>>(window, "itemList");
            Assert.Equal((2, 2), (node.optionDataList.Count, Get<Transform>(window, "listParent").childCount));
            Type(items[1], "contentInput", "Go");
            Type(items[1], "jumpToInput", "end");
            // The expression box is split on ';'. The bad middle part logs a format error and is
            // dropped, so the box keeps the two valid parts and the option ends up with two
            // results.
            Assert.Contains("format error : bad", Log(() => Type(items[1], "expressionInput", "hp + 2;bad;mood set string calm")));
            Assert.Equal("hp + 2;mood set string calm", Get<InputField>(items[1], "expressionInput").text);
            Click(items[1], "changeBackgroundBtn");
            FileBrowser.Pick(Pic("Demo", "Background", "door.png"));
            Click(items[0], "deleteBtn");

            OptionData option = node.optionDataList.Single();
            Assert.Equal(("Go", "end", "door.png", 2), (option.text, option.assignNextStoryNodeId, option.imagePath, option.resultList.Count));
            // A result reads as key, type and value, so "mood set string calm" becomes key "mood",
            // type "set string" and value "calm".
            Assert.Equal(("mood", "set string", "calm"), (option.resultList[1].key, option.resultList[1].type, option.resultList[1].value));
            Assert.Equal(("Go", "door.png"), (Get<InputField>(items[0], "contentInput").text, Get<AspectCutImage>(items[0], "optionBackground").Target.texture.name));
        }

        [Fact]
        public void M7EditsAJumpsJudges()
        {
            Open(Node(Jump));
            var window = M<JumpEditWindow>("jumpEditWindow");
            Click(window, "addItemBtn");
            Click(window, "addItemBtn");
            List<JumpEditItem> items = Get<List<JumpEditItem>>(window, "itemList");
            Type(items[1], "expressionInput", "hp > 1");
            Type(items[1], "targetInput", "b");
            Click(items[0], "deleteBtn");

            JumpJudgeData judge = Nodes[0].jumpData.judgeList.Single();
            Assert.Equal(("hp > 1", "b"), (judge.expression, judge.targetStoryNodeId));
            Assert.Equal(("hp > 1", 1), (Get<InputField>(items[0], "expressionInput").text, Get<Transform>(window, "listParent").childCount));
        }

        /// <summary>
        /// The panel keeps float rows and string rows in separate lists.
        /// </summary>
        private List<PlayerDataEditItem> DataItems(bool isFloat) => Get<List<PlayerDataEditItem>>(M<Component>("playerDataEditPanel"), isFloat ? "floatDataItemList" : "stringDataItemList");

        /// <summary>
        /// An index equal to the row count first adds a new row of that kind, so callers edit
        /// existing rows or append exactly one.
        /// </summary>
        private void EditData(bool isFloat, int index, string key, string value)
        {
            if (index == DataItems(isFloat).Count)
            {
                Click(M<Component>("playerDataEditPanel"), isFloat ? "addFloatDataBtn" : "addStringDataBtn");
            }
            Type(DataItems(isFloat)[index], "keyInput", key);
            Type(DataItems(isFloat)[index], "valueInput", value);
        }

        private string DataValue(bool isFloat, int index) => Get<InputField>(DataItems(isFloat)[index], "valueInput").text;

        [Fact]
        public void M8EditsInitialPlayerDataAndShowsTheRunningStorysData()
        {
            var origin = new PlayerData();
            origin.floatDataDic["hp"] = 3;
            origin.stringDataDic["mood"] = "calm";
            StoryNodeData option = Node(Option);
            option.optionDataList.Add(new OptionData { resultList = { new OptionResult { key = "hp", type = "+", value = "2" }, new OptionResult { key = "mood", type = "set string", value = "glad" } } });
            Write("Demo", origin, option, Node(Dialogue, null, "Ann", "After"));
            Load();
            var panel = M<PlayerDataEditPanel>("playerDataEditPanel");

            Click("playerDataEditorBtn");
            Assert.Equal(("玩家初始数据", "3", "calm"), (Get<Text>(panel, "titleText").text, DataValue(true, 0), DataValue(false, 0)));
            EditData(true, 1, "mp", "1.5");
            EditData(true, 1, "mp", "-");
            Assert.Equal("1.5", DataValue(true, 1));
            EditData(false, 0, "mood", "dull");
            EditData(false, 1, "name", "Ann");
            EditData(false, 2, "", "x");
            EditData(false, 3, "name", "Bob");
            string log = Log(() => Click(panel, "closeBtn"));
            Assert.Contains("ERROR: [2]stringData key is null", log);
            Assert.Contains("ERROR: stringData key[3]'name' is exist!", log);
            Assert.False(panel.gameObject.activeSelf);
            PlayerData saved = maker.storyData.originPlayerData;
            Assert.Equal((3f, 1.5f, "dull", "Ann", 2), (saved.floatDataDic["hp"], saved.floatDataDic["mp"], saved.stringDataDic["mood"], saved.stringDataDic["name"], saved.stringDataDic.Count));

            Click("saveBtn");
            Click("playBtn");
            Scene.Run(1);
            Click(Get<GameObject>(Get<StoryTeller>(maker.avgPlayer, "storyTeller"), "optionView").transform.GetChild(0).GetComponent<Button>());
            Click("runtimePlayerDataEditorBtn");
            Assert.Equal(("**玩家本轮游戏当前数据**", "5", "glad"), (Get<Text>(panel, "titleText").text, DataValue(true, 0), DataValue(false, 0)));
        }

        [Fact]
        public void M9SavedEditsReloadAsTheSameStory()
        {
            StoryNodeData jump = Node(Jump, "j");
            jump.jumpData.judgeList.Add(new JumpJudgeData { expression = "hp > 1", targetStoryNodeId = "a" });
            Open(Node(Dialogue, "a", "Ann", "Hi"), jump);
            Click("addOptionBtn");
            Click(M<Component>("optionEditWindow"), "addOptionBtn");
            Select(0);
            Click("setEndBtn");
            string edited = maker.storyData.ToJson();

            Click("saveBtn");
            Scene.Clear();
            Load();
            Assert.Equal(edited, maker.storyData.ToJson());
            Assert.Equal((3, "Hi"), (Items.Count, Get<Text>(Items[0], "contentText").text));
        }

        [Fact]
        public void M10PlaysFromTheStartOrTheSelectedNodeAndStops()
        {
            Open(Node(Dialogue, null, "Ann", "One"), Node(Dialogue, null, "Ann", "Two"));
            Text text = Get<Text>(Get<StoryTeller>(maker.avgPlayer, "storyTeller"), "dialogueText");
            Func<(bool, bool, bool)> heads = () => (M<GameObject>("editorHeadPanel").activeSelf, M<GameObject>("playerHeadPanel").activeSelf, maker.avgPlayer.gameObject.activeSelf);
            Select(1);
            Click("playBtn");
            Scene.Run(1);
            Assert.Equal(((false, true, true), "One"), (heads(), text.text));

            Click("stopPlayBtn");
            Assert.Equal((true, false, false), heads());
            Click("playFromCurrentBtn");
            Scene.Run(1);
            Assert.Equal("Two", text.text);
        }

        [Fact]
        public void M11OpenFolderRunsTheScriptOnTheProjectFolder()
        {
            string bin = Path.Combine(dataDir, "bin"), opened = Path.Combine(dataDir, "opened.txt");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" > \"{opened}.tmp\" && mv \"{opened}.tmp\" \"{opened}\"\n");
            File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                Open(Node(Dialogue));
                Click("openProjectDirBtn");
                // Polls every 20 ms, up to 500 times (about 10 seconds), because the script runs
                // as a separate process.
                for (int i = 0; i < 500 && !File.Exists(opened); i++)
                {
                    System.Threading.Thread.Sleep(20);
                }
                Assert.Equal(AssetUtil.ProjectPath, File.ReadAllText(opened).Trim());
            }
            finally
            {
                // PATH is put back even when the test fails, so later tests find the real
                // commands.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        /// <summary>
        /// Calls a non-public instance method of the maker by name through reflection and then
        /// steps the scene.
        /// </summary>
        private void Menu(string method)
        {
            typeof(AvgMaker).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(maker, null);
            Scene.Step();
        }

        [Fact]
        public void M12ReadTestJsonMakesDialoguesAndTestInjectSetsKnownRolesLooks()
        {
            Open(Node(Jump));
            maker.testText = new TextAsset("[{'role':'王刚','text':'Hi','id':'a'},{'role':'Nobody','text':'Yo'}]");
            Menu("ReadTestJson");
            Assert.Equal(("王刚", "a", "Yo", Dialogue, 2), (Nodes[0].dialogueData.role, Nodes[0].id, Nodes[1].dialogueData.text, Nodes[1].type, Items.Count));

            Assert.Contains("ERROR: Nobody", Log(() => Menu("TestInject")));
            AssetUtil.LoadStoryData(out StoryData saved);
            DialogueData wang = saved.storyNodeDataList[0].dialogueData;
            Assert.Equal(("#1EB81E", 0, "男人.png"), (wang.color, wang.rolePos, wang.leftPortraitData.path));
        }
    }
}
