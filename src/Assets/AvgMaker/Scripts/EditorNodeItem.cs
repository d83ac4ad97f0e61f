/*
 * Draws one story node row in AvgMaker's list and reports clicks on it. SetData binds an
 * EditorNodeRenderData and draws the parts for its node type and the end, link and jump flags.
 * RefreshSelectView repaints only the highlight, from isSelected. Clicking the content button
 * hands the row's data to its onClickItem callback, which in AvgMaker makes it the selected node.
 * Editing the id field writes the new id straight into the node.
 */
using DRATEREX.MiniGame;
using DRATEREX.OverSea;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class EditorNodeItem : MonoBehaviour
    {
        private EditorNodeRenderData data;

        [SerializeField] private Image selectBg;
        [SerializeField] private GameObject dialoguePart;

        [SerializeField] private Text index_text;
        [SerializeField] private InputField story_node_id_text;
        [SerializeField] private Button contentBtn;

        [SerializeField] private Text roleText;
        [SerializeField] private Text contentText;
        [SerializeField] private TextTrim contentTextTrim;
        [SerializeField] private TextFontSizeResizer contentTextResizer;

        [SerializeField] private GameObject optionPart;
        [SerializeField] private GameObject jumpPart;

        [SerializeField] private GameObject endFlag;
        [SerializeField] private GameObject linkFlag;
        [SerializeField] private GameObject jumpFlag;

        /// <summary>
        /// Listeners are bound once and read the data field when the event fires, so they follow
        /// whatever SetData last assigned.
        /// </summary>
        private void Awake()
        {
            contentBtn.onClick.RemoveAllListeners();
            contentBtn.onClick.AddListener(OnSelect);
            
            story_node_id_text.onEndEdit.RemoveAllListeners();
            story_node_id_text.onEndEdit.AddListener((value) => { data.storyNodeData.id = value; });
        }

        void OnSelect()
        {
            data.onClickItem?.Invoke(data);
        }

        public void SetData(EditorNodeRenderData _data)
        {
            data = _data;
            RefreshView();
        }

        /// <summary>
        /// Yellow marks the selected row and black all others.
        /// </summary>
        public void RefreshSelectView()
        {
            selectBg.color = data.isSelected ? Color.yellow : Color.black;
        }

        /// <summary>
        /// Shows exactly one of the three type parts when the type is known, and sets the flags
        /// from the node's links.
        /// </summary>
        public void RefreshView()
        {
            dialoguePart.SetActive(data.storyNodeData.type == StoryNodeType.Dialogue);
            optionPart.SetActive(data.storyNodeData.type == StoryNodeType.Option);
            jumpPart.SetActive(data.storyNodeData.type == StoryNodeType.Jump);

            story_node_id_text.text = data.storyNodeData.id;
            index_text.text = data.index.ToString();
            // Dialogue rows show role and text, resize and then trim the text, and always show the
            // link flag.
            if (data.storyNodeData.type == StoryNodeType.Dialogue)
            {
                roleText.text = data.storyNodeData.dialogueData.role;
                contentText.text = data.storyNodeData.dialogueData.text;
                contentTextResizer.RefreshFontSize();
                contentTextTrim.TrimSelf();
                endFlag.SetActive(data.storyNodeData.isEnd);
                linkFlag.SetActive(true);
                jumpFlag.SetActive(false);
            }
            else if (data.storyNodeData.type == StoryNodeType.Option)
            {
                endFlag.SetActive(data.storyNodeData.isEnd);
                // An option with an empty assignNextStoryNodeId counts toward the link flag and
                // one with an id toward the jump flag. For example, two options with one id set
                // show both flags, and an empty option list shows neither.
                bool hasNoAssignNext = false;
                bool hasAssignNext = false;
                for (int i = 0; i < data.storyNodeData.optionDataList.Count; i++)
                {
                    if (string.IsNullOrEmpty(data.storyNodeData.optionDataList[i].assignNextStoryNodeId))
                    {
                        hasNoAssignNext = true;
                    }
                    else
                    {
                        hasAssignNext = true;
                    }
                }

                linkFlag.SetActive(hasNoAssignNext);
                jumpFlag.SetActive(hasAssignNext);
            }
            else if (data.storyNodeData.type == StoryNodeType.Jump)
            {
                // Jump nodes always show the jump flag and never the link flag.
                endFlag.SetActive(data.storyNodeData.isEnd);
                linkFlag.SetActive(false);
                jumpFlag.SetActive(true);
            }
            else
            {
                // Any other type only logs an error: all three parts stay hidden and the flags
                // keep their previous state.
                Debug.LogError("undefined! " + data?.storyNodeData?.type);
            }
        }
    }
}
