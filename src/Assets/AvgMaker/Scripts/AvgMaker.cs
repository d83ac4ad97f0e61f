/*
 * Runs a story editor scene: AvgMaker loads a project's StoryData through AssetUtil and mirrors
 * its node list into EditorNodeRenderData rows, which EditorNodeItem prefabs display. Selecting a
 * row passes that node to the dialogue, option and jump edit windows. Buttons insert, delete and
 * mark nodes, save, and switch to the AvgPlayer to play from the start or from the selected row.
 * The row list is rebuilt after every change to the node list, because each row stores its
 * position as an index, so the selection must then be reassigned from the fresh list. The edit
 * windows change the selected StoryNodeData in place, so saving writes whatever they changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DRATEREX.MiniGame;
using DRATEREX.OverSea;
using Newtonsoft.Json.Linq;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


namespace DRATEREX.Avg
{
    public class AvgMaker : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently awoken AvgMaker.
        /// </summary>
        public static AvgMaker instance;
        public AvgPlayer avgPlayer;

        /// <summary>
        /// Row components, one per render data entry after RefreshStoryNodeList; their order
        /// matches editorNodeRenderDataList.
        /// </summary>
        private List<EditorNodeItem> editorNodeItemList = new List<EditorNodeItem>();

        /// <summary>
        /// One entry per StoryNodeData, in list order. The list is rebuilt from scratch on every
        /// refresh, so references held across a refresh point at discarded entries.
        /// </summary>
        List<EditorNodeRenderData> editorNodeRenderDataList = new List<EditorNodeRenderData>();

        [SerializeField] private GameObject editorHeadPanel;
        [SerializeField] private GameObject playerHeadPanel;

        [SerializeField] private Text projectNameText;
        [SerializeField] private Button createNewProjectBtn;
        [SerializeField] private Button openNewProjectBtn;
        [SerializeField] private Button saveBtn;
        [SerializeField] private Button playBtn;
        [SerializeField] private Button playFromCurrentBtn;
        [SerializeField] private Button stopPlayBtn;
        [SerializeField] private Button playerDataEditorBtn;
        [SerializeField] private Button runtimePlayerDataEditorBtn;
        [SerializeField] private Button openProjectDirBtn;

        /// <summary>
        /// Folder name under AssetUtil.ProjectFolderPath. It is set from the inspector, the create
        /// popup or the folder picker, and Init applies it.
        /// </summary>
        [SerializeField] private string currentProjectName;

        [SerializeField] private CreateProjectPopupView createProjectPopupView;

        private EditorNodeRenderData _curSelectedNode;

        private bool isPlayMode = false;

        /// <summary>
        /// The setter clears the old row's flag, flags the new one, pushes its StoryNodeData (or
        /// null) to all three edit windows and repaints every row's highlight. Assigning the same
        /// node again still does all of this.
        /// </summary>
        EditorNodeRenderData CurSelectedNode
        {
            get => _curSelectedNode;
            set
            {
                if (_curSelectedNode != null)
                {
                    _curSelectedNode.isSelected = false;
                }

                _curSelectedNode = value;

                if (_curSelectedNode != null)
                {
                    _curSelectedNode.isSelected = true;

                    Debug.Log("CurSelectedNode=>[" + CurSelectedNode.index + "]" + CurSelectedNode.storyNodeData.id);
                    ShowStoryNode(_curSelectedNode.storyNodeData);
                }
                else
                {
                    Debug.Log("CurSelectedNode=>Null");
                    ShowStoryNode(null);
                }

                for (int i = 0; i < editorNodeItemList.Count; i++)
                {
                    editorNodeItemList[i].RefreshSelectView();
                }
            }
        }

        /// <summary>
        /// Switching mode shows exactly one of the two head panels and shows the player only in
        /// play mode.
        /// </summary>
        bool IsPlayMode
        {
            get => isPlayMode;
            set
            {
                isPlayMode = value;
                editorHeadPanel.SetActive(!isPlayMode);
                playerHeadPanel.SetActive(isPlayMode);
                avgPlayer.gameObject.SetActive(isPlayMode);
            }
        }


        /// <summary>
        /// Init runs here and again whenever a project is created or opened.
        /// </summary>
        private void Awake()
        {
            instance = this;
            Init();
        }

        /// <summary>
        /// Inspector tool: replaces the whole node list with Dialogue nodes built from the JSON
        /// array in testText. Each element needs role and text keys and takes id if present, or an
        /// empty id otherwise. It then saves and rebuilds the rows, clearing the selection first so
        /// it no longer points at discarded render data.
        /// </summary>
        [ContextMenu("ReadTestJson")]
        void ReadTestJson()
        {
            var root = JArray.Parse(testText.text);
            Debug.Log(root.ToString());

            storyData.storyNodeDataList.Clear();
            for (int i = 0; i < root.Count; i++)
            {
                var roleNode = root[i];
                var storyNodeData = new StoryNodeData();
                storyNodeData.type = StoryNodeType.Dialogue;
                storyNodeData.dialogueData = new DialogueData();
                storyNodeData.dialogueData.role = roleNode["role"].ToString();
                storyNodeData.dialogueData.text = roleNode["text"].ToString();
                storyNodeData.id = MiniGameUtil.TryGetString(roleNode, "id", "");
                storyData.storyNodeDataList.Add(storyNodeData);
            }

            SaveData();
            CurSelectedNode = null;
            RefreshStoryNodeList();
        }

        [ContextMenu("Test")]
        void Test()
        {
        }

        /// <summary>
        /// Inspector tool: for each Dialogue node, matches the role text against a fixed set of
        /// names and sets rolePos and, for some names, the colour and the left/right portrait
        /// paths. Any other role is logged as an error, non-dialogue nodes are left alone, and the
        /// result is saved.
        /// </summary>
        [ContextMenu("TestInject")]
        void TestInject()
        {
            for (int i = 0; i < storyData.storyNodeDataList.Count; i++)
            {
                var storyNodeData = storyData.storyNodeDataList[i];
                if (storyNodeData.type == StoryNodeType.Dialogue)
                {
                    if (storyNodeData.dialogueData.role == "女人")
                    {
                        storyNodeData.dialogueData.rolePos = 0;
                    }
                    else if (storyNodeData.dialogueData.role == "男人")
                    {
                        storyNodeData.dialogueData.rolePos = 1;
                    }
                    else if (storyNodeData.dialogueData.role == "陌生男子")
                    {
                        storyNodeData.dialogueData.rolePos = 1;
                    }
                    else if (storyNodeData.dialogueData.role == "警察")
                    {
                        storyNodeData.dialogueData.rolePos = 1;
                    }
                    else if (storyNodeData.dialogueData.role == "旁白")
                    {
                        storyNodeData.dialogueData.rolePos = 0;
                    }
                    else if (storyNodeData.dialogueData.role == "王刚")
                    {
                        storyNodeData.dialogueData.color = "#1EB81E";
                        storyNodeData.dialogueData.rolePos = 0;
                        storyNodeData.dialogueData.leftPortraitData.path = "男人.png";
                    }
                    else if (storyNodeData.dialogueData.role == "神秘声音")
                    {
                        storyNodeData.dialogueData.color = "#335291";
                        storyNodeData.dialogueData.rolePos = 1;
                        storyNodeData.dialogueData.leftPortraitData.path = "";
                        storyNodeData.dialogueData.rightPortraitData.path = "女子.png";
                    }
                    else if (storyNodeData.dialogueData.role == "神秘女子")
                    {
                        storyNodeData.dialogueData.color = "#335291";
                        storyNodeData.dialogueData.rolePos = 1;
                        storyNodeData.dialogueData.leftPortraitData.path = "";
                        storyNodeData.dialogueData.rightPortraitData.path = "女子.png";
                    }
                    else if (storyNodeData.dialogueData.role == "梅花")
                    {
                        storyNodeData.dialogueData.color = "#335291";
                        storyNodeData.dialogueData.rolePos = 0;
                        storyNodeData.dialogueData.leftPortraitData.path = "女子.png";
                        storyNodeData.dialogueData.rightPortraitData.path = "";
                    }

                    else if (storyNodeData.dialogueData.role == "小兰" || storyNodeData.dialogueData.role == "宫女甲" ||
                             storyNodeData.dialogueData.role == "宫女乙")
                    {
                        storyNodeData.dialogueData.color = "#335200";
                        storyNodeData.dialogueData.rolePos = 1;
                        storyNodeData.dialogueData.leftPortraitData.path = "";
                        storyNodeData.dialogueData.rightPortraitData.path = "女子.png";
                    }
                    else if (storyNodeData.dialogueData.role == "李玉")
                    {
                        storyNodeData.dialogueData.color = "#1EB81E";
                        storyNodeData.dialogueData.rolePos = 1;
                        storyNodeData.dialogueData.leftPortraitData.path = "";
                        storyNodeData.dialogueData.rightPortraitData.path = "男人.png";
                    }
                    else if (storyNodeData.dialogueData.role == "三皇子")
                    {
                        storyNodeData.dialogueData.color = "#1EB81E";
                        storyNodeData.dialogueData.rolePos = 1;
                        storyNodeData.dialogueData.leftPortraitData.path = "";
                        storyNodeData.dialogueData.rightPortraitData.path = "陌生男子.png";
                    }
                    else
                    {
                        Debug.LogError(storyNodeData.dialogueData.role);
                    }
                }
            }

            SaveData();
        }

        /// <summary>
        /// Applies currentProjectName: re-initialises AssetUtil for it, rebinds every button,
        /// returns to edit mode with nothing selected, then loads the project. Each button's
        /// listeners are removed before adding, so repeated Init calls leave one handler per
        /// button.
        /// </summary>
        void Init()
        {
            Debug.Log("初始化项目:" + currentProjectName);
            // AssetUtil is set to the new project before OpenProject, at the end of this method,
            // loads story data through it.
            AssetUtil.Init(currentProjectName, false);
            projectNameText.text = currentProjectName;
            openNewProjectBtn.onClick.RemoveAllListeners();
            openNewProjectBtn.onClick.AddListener(OpenNewProject);
            createNewProjectBtn.onClick.RemoveAllListeners();
            createNewProjectBtn.onClick.AddListener(CreateNewProject);

            saveBtn.onClick.RemoveAllListeners();
            saveBtn.onClick.AddListener(SaveData);

            playBtn.onClick.RemoveAllListeners();
            playBtn.onClick.AddListener(PlayStory);

            playFromCurrentBtn.onClick.RemoveAllListeners();
            playFromCurrentBtn.onClick.AddListener(PlayStoryFromCurrent);

            stopPlayBtn.onClick.RemoveAllListeners();
            stopPlayBtn.onClick.AddListener(StopPlayStory);

            playerDataEditorBtn.onClick.RemoveAllListeners();
            playerDataEditorBtn.onClick.AddListener(OpenOriginPlayerDataEditor);
            runtimePlayerDataEditorBtn.onClick.RemoveAllListeners();
            runtimePlayerDataEditorBtn.onClick.AddListener(OpenRuntimePlayerDataEditor);
            openProjectDirBtn.onClick.RemoveAllListeners();
            openProjectDirBtn.onClick.AddListener(OpenProjectDir);

            addDialogueBtn.onClick.RemoveAllListeners();
            addDialogueBtn.onClick.AddListener(OnClickAddDialogueBtn);

            addOptionBtn.onClick.RemoveAllListeners();
            addOptionBtn.onClick.AddListener(OnClickAddOptionBtn);

            addJumpJudgeBtn.onClick.RemoveAllListeners();
            addJumpJudgeBtn.onClick.AddListener(OnClickAddJumpJudgeBtn);

            deleteBtn.onClick.RemoveAllListeners();
            deleteBtn.onClick.AddListener(OnClickDeleteBtn);

            setEndBtn.onClick.RemoveAllListeners();
            setEndBtn.onClick.AddListener(OnClickSetEndBtn);

            createProjectPopupView.Hide();
            avgPlayer.autoStart = false;
            CurSelectedNode = null;
            ShowStoryNode(null);
            IsPlayMode = false;

            OpenProject();
        }

        private void OpenOriginPlayerDataEditor()
        {
            playerDataEditPanel.Show(storyData, true);
        }

        private void OpenRuntimePlayerDataEditor()
        {
            playerDataEditPanel.Show(storyData, false);
        }

        private void CreateNewProject()
        {
            // The popup callback supplies the new name, and Init then switches to that project.
            createProjectPopupView.Show((newProjectName) =>
            {
                currentProjectName = newProjectName;
                Init();
            });
        }

        private void OpenNewProject()
        {
            //选某个文件夹下的文件
            FileBrowser.ShowLoadDialog((paths) =>
                {
                    // A cancelled or empty selection keeps the current project.
                    if (paths.Length == 0)
                    {
                        return;
                    }

                    var newPath = paths[0];
                    // Folders outside the projects folder are ignored.
                    if (!newPath.StartsWith(AssetUtil.ProjectFolderPath + "/"))
                    {
                        return;
                    }

                    // The project name is the path after the folder prefix and its slash, e.g.
                    // '<projects>/Demo' gives 'Demo'; a nested pick keeps its inner slashes.
                    currentProjectName = newPath.Substring(AssetUtil.ProjectFolderPath.Length + 1);
                    Init();
                },
                null, FileBrowser.PickMode.Folders, false, AssetUtil.ProjectFolderPath, null, "Load", "Select");
        }

        private void OpenProjectDir()
        {
            MiniGameUtil.OpenDirectory(AssetUtil.ProjectPath);
        }

        private void PlayStoryFromCurrent()
        {
            IsPlayMode = true;
            // Playback starts at the selected row's position, e.g. the third row gives 2; with
            // nothing selected it starts at 0.
            int index = CurSelectedNode == null ? 0 : editorNodeRenderDataList.IndexOf(CurSelectedNode);
            Debug.Log(index);
            avgPlayer.PlayStory(index);
        }

        private void PlayStory()
        {
            IsPlayMode = true;
            avgPlayer.PlayStory(0);
        }

        private void StopPlayStory()
        {
            IsPlayMode = false;
        }

        /// <summary>
        /// Flips the selected node's isEnd flag and repaints only that row. The flag is stored on
        /// the node and written out by the next SaveData.
        /// </summary>
        private void OnClickSetEndBtn()
        {
            if (CurSelectedNode != null)
            {
                Debug.Log(CurSelectedNode.storyNodeData.id + "设置为结束节点" + !CurSelectedNode.storyNodeData.isEnd);
                CurSelectedNode.storyNodeData.isEnd = !CurSelectedNode.storyNodeData.isEnd;
                CurSelectedNode.editorNodeItem.RefreshView();
            }
        }

        private void Update()
        {
        }

        /// <summary>
        /// Every window receives the node whatever its type; DialogueEditWindow hides itself unless
        /// the node is a Dialogue node.
        /// </summary>
        void ShowStoryNode(StoryNodeData storyNodeData)
        {
            dialogueEditWindow.ShowStoryNode(storyNodeData);
            optionEditWindow.ShowStoryNode(storyNodeData);
            jumpEditWindow.ShowStoryNode(storyNodeData);
        }

        #region 数据逻辑

        /// <summary>
        /// Writes the whole storyData through AssetUtil, including the in-place edits made by the
        /// edit windows.
        /// </summary>
        void SaveData()
        {
            AssetUtil.SaveStoryData(storyData);
        }

        public StoryData storyData;

        /// <summary>
        /// Loads the story, rebuilds the rows and selects the first node if there is one; an empty
        /// story leaves the selection null.
        /// </summary>
        void OpenProject()
        {
            AssetUtil.LoadStoryData(out storyData);
            RefreshStoryNodeList();

            if (storyData.storyNodeDataList.Count > 0)
            {
                CurSelectedNode = editorNodeRenderDataList[0];
            }
        }


        [SerializeField] private RectTransform editorNodeParent;
        [SerializeField] private EditorNodeItem editorNodeItemPrefab;
        [FormerlySerializedAs("sceneDisplayer")] [SerializeField] private DialogueEditWindow dialogueEditWindow;
        [SerializeField] private OptionEditWindow optionEditWindow;
        [SerializeField] private JumpEditWindow jumpEditWindow;
        [SerializeField] private PlayerDataEditPanel playerDataEditPanel;

        /// <summary>
        /// Rebuilds the render data so each entry's index equals its list position and its click
        /// callback points at OnClickItem. It then resizes the row list to match, binds row i to
        /// entry i and links them both ways. It does not touch CurSelectedNode, so callers reset or
        /// reassign it afterwards.
        /// </summary>
        private void RefreshStoryNodeList()
        {
            editorNodeRenderDataList.Clear();


            //先生成数据
            for (int i = 0; i < storyData.storyNodeDataList.Count; i++)
            {
                var storyNodeData = storyData.storyNodeDataList[i];
                var editorNodeData = new EditorNodeRenderData();
                editorNodeData.storyNodeData = storyNodeData;
                editorNodeData.index = i;
                SetCallback(editorNodeData);
                editorNodeRenderDataList.Add(editorNodeData);
            }

            // The binding loop below indexes render data by row position, so it relies on this
            // call leaving exactly Count rows.
            MiniGameUtil.RefreshRendererList(editorNodeRenderDataList.Count, editorNodeItemPrefab,
                ref editorNodeItemList);

            for (int i = 0; i < editorNodeItemList.Count; i++)
            {
                var editorNodeItem = editorNodeItemList[i];
                var editorNodeData = editorNodeRenderDataList[i];
                editorNodeItem.SetData(editorNodeData);
                editorNodeItem.transform.SetParent(editorNodeParent);
                editorNodeData.editorNodeItem = editorNodeItem;
            }
        }

        void SetCallback(EditorNodeRenderData renderData)
        {
            renderData.onClickItem = OnClickItem;
        }

        void OnClickItem(EditorNodeRenderData obj)
        {
            CurSelectedNode = obj;
        }

        /// <summary>
        /// Removes the selected node (the first list occurrence of that object), clears the
        /// selection and renumbers the rows. With nothing selected it does nothing.
        /// </summary>
        void OnClickDeleteBtn()
        {
            if (CurSelectedNode == null)
            {
                return;
            }

            storyData.storyNodeDataList.Remove(CurSelectedNode.storyNodeData);
            // Cleared before the rebuild so the selection doesn't keep pointing at a discarded
            // render entry.
            CurSelectedNode = null;
            RefreshStoryNodeList();
        }

        void OnClickAddJumpJudgeBtn()
        {
            InsertStoryNodeData(CurSelectedNode, StoryNodeType.Jump);
        }

        void OnClickAddOptionBtn()
        {
            InsertStoryNodeData(CurSelectedNode, StoryNodeType.Option);
        }

        void OnClickAddDialogueBtn()
        {
            InsertStoryNodeData(CurSelectedNode, StoryNodeType.Dialogue);
        }

        /// <summary>
        /// 插入数据 
        /// 如果是对话，会尝试复制上一个的背景数据、角色名等
        /// </summary>
        private void InsertStoryNodeData(EditorNodeRenderData obj, StoryNodeType type)
        {
            // The new node goes right after the selected row, e.g. selected index 3 inserts at 4;
            // with no selection it goes first.
            int insertIndex = obj == null ? 0 : obj.index + 1;

            // All three payloads are created whatever the type, so none of them is null on the new
            // node.
            StoryNodeData newStoryNodeData = new StoryNodeData()
            {
                type = type,
                dialogueData = new DialogueData(),
                jumpData = new JumpData(),
                optionDataList = new List<OptionData>(),
            };

            if (obj != null)
            {
                StoryNodeData lastData = obj.storyNodeData;
                // Only dialogue nodes inherit background, role and portrait data from the selected
                // node.
                if (type == StoryNodeType.Dialogue)
                {
                    newStoryNodeData.CopyBackgroundData(lastData);
                    newStoryNodeData.CopyRoleData(lastData);
                    newStoryNodeData.CopyPortraitData(lastData);
                }
            }

            Debug.Log(insertIndex);
            // An empty list has no selected row, so insertIndex is 0 and Add puts the node at that
            // same position.
            if (storyData.storyNodeDataList.Count > 0)
            {
                storyData.storyNodeDataList.Insert(insertIndex, newStoryNodeData);
            }
            else
            {
                storyData.storyNodeDataList.Add(newStoryNodeData);
            }

            RefreshStoryNodeList();

            // Reselects from the freshly built list, which makes the new node's row current and
            // opens it in the edit windows.
            CurSelectedNode = editorNodeRenderDataList[insertIndex];
        }

        #endregion

        public TextAsset testText;
        [SerializeField] private Button addDialogueBtn;
        [SerializeField] private Button addOptionBtn;
        [SerializeField] private Button addJumpJudgeBtn;
        [SerializeField] private Button deleteBtn;
        [SerializeField] private Button setEndBtn;

        private StoryNodeData copyStoryNodeData;
    }

    /// <summary>
    /// Per-row view model linking a StoryNodeData to its list position, selection state, click
    /// callback and the EditorNodeItem that displays it.
    /// </summary>
    public class EditorNodeRenderData
    {
        /// <summary>
        /// Position in storyNodeDataList at the last RefreshStoryNodeList; it is used for insertion
        /// and row labels.
        /// </summary>
        public int index;
        public StoryNodeData storyNodeData;
        public Action<EditorNodeRenderData> onClickItem;
        /// <summary>
        /// Written only by the CurSelectedNode setter; EditorNodeItem reads it for the highlight.
        /// </summary>
        public bool isSelected;
        public EditorNodeItem editorNodeItem;
    }
}
