/*
 * Edits the dialogue part of whichever StoryNodeData AvgMaker selects. ShowStoryNode rebinds every
 * input, toggle, portrait item and button to the new node, and the handlers write changes straight
 * into that node's DialogueData. A null or non-dialogue node hides the window after the old
 * handlers are removed. Background and foreground images are chosen through AssetUtil's picture
 * dialog, which stores the picked path and shows the texture.
 */
using DRATEREX.OverSea;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class DialogueEditWindow : MonoBehaviour
    {
        [SerializeField] private InputField roleNameInput;
        [SerializeField] private InputField contentInput;

        [SerializeField] private PortraitEditItem leftPortraitEditItem;
        [SerializeField] private PortraitEditItem rightPortraitEditItem;
        [SerializeField] private PortraitEditItem centerPortraitEditItem;

        [SerializeField] private Button changeBackgroundBtn;
        [SerializeField] private Dropdown backgroundCtrlDropdown;

        [SerializeField] private Button changeForegroundBtn;
        [SerializeField] private Button clearForegroundBtn;
        [SerializeField] private AspectCutImage backgroundView;

        [SerializeField] private AspectCutImage foregroundView;

        [SerializeField] private ToggleGroup roleNamePosToggleGroup;
        [SerializeField] private Toggle roleNamePosLeft;
        [SerializeField] private Toggle roleNamePosRight;
        [SerializeField] private Toggle roleNamePosCenter;

        private StoryNodeData data;

        /// <summary>
        /// Called on every selection change, including when the same node is selected again.
        /// </summary>
        public void ShowStoryNode(StoryNodeData _data)
        {
            data = _data;


            //关闭所有对话框
            FileBrowser.HideDialog(true);

            //清理所有回调
            roleNameInput.onEndEdit.RemoveAllListeners();
            // Old listeners are removed before the null/type check, so handlers bound for the
            // previous node can't write into the new one or into a hidden window.
            contentInput.onEndEdit.RemoveAllListeners();
            // Portrait items are reset for the same reason, then set up again below.
            leftPortraitEditItem.ResetData();
            rightPortraitEditItem.ResetData();
            centerPortraitEditItem.ResetData();
            changeBackgroundBtn.onClick.RemoveAllListeners();
            changeForegroundBtn.onClick.RemoveAllListeners();
            clearForegroundBtn.onClick.RemoveAllListeners();
            // The position toggle handlers read the current data field when they fire rather than
            // a captured node.
            roleNamePosLeft.onValueChanged.RemoveAllListeners();
            roleNamePosLeft.onValueChanged.AddListener(OnRoleNamePosLeft);
            roleNamePosRight.onValueChanged.RemoveAllListeners();
            roleNamePosRight.onValueChanged.AddListener(OnRoleNamePosRight);
            roleNamePosCenter.onValueChanged.RemoveAllListeners();
            roleNamePosCenter.onValueChanged.AddListener(OnRoleNamePosCenter);

            if (data == null || data.type != StoryNodeType.Dialogue)
            {
                gameObject.SetActive(false);
                return;
            }


            gameObject.SetActive(true);

            //刷新显示数据
            roleNameInput.text = data.dialogueData.role;
            contentInput.text = data.dialogueData.text;

            // onEndEdit writes the input's final text into the node, so partial typing does not
            // change the data.
            roleNameInput.onEndEdit.AddListener((value) => { data.dialogueData.role = roleNameInput.text; });
            contentInput.onEndEdit.AddListener((value) =>
            {
                Debug.Log("onEndEdit:" + data.dialogueData.text + "===" + value);
                data.dialogueData.text = contentInput.text;
            });


            // SetIsOnWithoutNotify keeps the handlers from firing and writing rolePos back while
            // the stored value is shown; 0, 1 and 2 map to left, right and center.
            roleNamePosLeft.SetIsOnWithoutNotify(data.dialogueData.rolePos == 0);
            roleNamePosRight.SetIsOnWithoutNotify(data.dialogueData.rolePos == 1);
            roleNamePosCenter.SetIsOnWithoutNotify(data.dialogueData.rolePos == 2);

            leftPortraitEditItem.Init(data.dialogueData.leftPortraitData);
            rightPortraitEditItem.Init(data.dialogueData.rightPortraitData);
            centerPortraitEditItem.Init(data.dialogueData.centerPortraitData);

            changeBackgroundBtn.onClick.AddListener(() => { OnChangeBackground(true); });

            changeForegroundBtn.onClick.AddListener(() => { OnChangeBackground(false); });
            // Clearing empties the stored foreground path and tints the empty view with
            // AlphaWhite.
            clearForegroundBtn.onClick.AddListener(() =>
            {
                data.dialogueData.foregroundData.path = "";
                foregroundView.SetData(null);
                foregroundView.Target.color = MiniGameUtil.AlphaWhite;
            });

            // Missing background or foreground data is replaced before its path is read below. The
            // clear-foreground handler above also depends on this, since it only runs on a later
            // click.
            if (data.dialogueData.backgroundData == null)
            {
                data.dialogueData.backgroundData = new BackgroundData();
            }

            if (data.dialogueData.foregroundData == null)
            {
                data.dialogueData.foregroundData = new BackgroundData();
            }

            backgroundView.SetData(AssetUtil.LoadBackground(data.dialogueData.backgroundData.path));
            var foregroundTexture = AssetUtil.LoadBackground(data.dialogueData.foregroundData.path);
            foregroundView.SetData(foregroundTexture);
            // The foreground is tinted opaque white only when a texture loaded, and AlphaWhite
            // otherwise.
            foregroundView.Target.color = foregroundTexture == null ? MiniGameUtil.AlphaWhite : Color.white;
        }

        /// <summary>
        /// Toggles in a group also fire with false for the one being turned off, so only the toggle
        /// that turns on writes rolePos.
        /// </summary>
        private void OnRoleNamePosCenter(bool isOn)
        {
            if (isOn)
            {
                data.dialogueData.rolePos = 2;
            }
        }

        private void OnRoleNamePosRight(bool isOn)
        {
            if (isOn)
            {
                data.dialogueData.rolePos = 1;
            }
        }

        private void OnRoleNamePosLeft(bool isOn)
        {
            if (isOn)
            {
                data.dialogueData.rolePos = 0;
            }
        }

        /// <summary>
        /// Both buttons open the picker in AssetUtil.BackgroundPath; the flag chooses which view
        /// and stored path receive the result.
        /// </summary>
        private void OnChangeBackground(bool isBackground)
        {
            AssetUtil.OpenFileAndSelectPic(AssetUtil.BackgroundPath, (isSuc, texture2D, path) =>
            {
                // A failed or cancelled pick leaves both the view and the stored path unchanged.
                if (!isSuc)
                {
                    return;
                }

                if (isBackground)
                {
                    backgroundView.SetData(texture2D);
                    data.dialogueData.backgroundData.path = path;
                }
                else
                {
                    foregroundView.SetData(texture2D);
                    foregroundView.Target.color = texture2D == null ? MiniGameUtil.AlphaWhite : Color.white;
                    data.dialogueData.foregroundData.path = path;
                }
            },isBackground? "选择背景" : "选择前景");
        }
    }
}
