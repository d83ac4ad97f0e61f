/*
 * Edits an Option story node: the speaking role's name and portrait, and the list of choices.
 * ShowStoryNode clears the old listeners, shows the window only for Option nodes, and then rebinds
 * and fills both parts. RefreshListView builds an OptionEditData for each entry of
 * data.optionDataList and hands them to row items; add and delete change optionDataList before
 * rebuilding. Rows and handlers write into the node's objects directly, with no separate save
 * step.
 */
using System;
using System.Collections.Generic;
using DRATEREX.OverSea;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class OptionEditWindow : MonoBehaviour
    {
        [SerializeField]
        private OptionEditItem itemPrefab;
        [SerializeField]
        private Transform listParent;
        [SerializeField]
        private Button addOptionBtn;
        [SerializeField]
        private InputField roleNameInput;
        [SerializeField]
        private Button rolePortraitBtn;
        [SerializeField]
        private AspectCutImage rolePortraitView;

        private StoryNodeData data;
        private List<OptionEditItem> itemList = new List<OptionEditItem>();
        private List<OptionEditData> dataList = new List<OptionEditData>();

        public void ShowStoryNode(StoryNodeData _data)
        {
            data = _data;
            FileBrowser.HideDialog(true);
            addOptionBtn.onClick.RemoveAllListeners();
            rolePortraitBtn.onClick.RemoveAllListeners();
            // All three listeners are cleared before the type check, so a window hidden for a
            // non-Option node keeps no handlers that would write to that node.
            roleNameInput.onEndEdit.RemoveAllListeners();
            if (data == null || data.type != StoryNodeType.Option)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            addOptionBtn.onClick.AddListener(OnClickAddOption);
            rolePortraitBtn.onClick.AddListener(OnClickRolePortait);
            roleNameInput.onEndEdit.AddListener(OnRoleNameInputEndEdit);
            RefreshListView();
            RefreshRoleView();
        }

        private void OnRoleNameInputEndEdit(string arg0)
        {
            data.optionRoleName = arg0;
        }

        private void RefreshRoleView()
        {
            roleNameInput.text = data.optionRoleName;
            rolePortraitView.SetData(AssetUtil.LoadPortrait(data.optionRolePath));
        }

        private void OnClickRolePortait()
        {
            // Portraits are picked from AssetUtil.RolePath. On failure, both optionRolePath and
            // the preview stay as they were.
            AssetUtil.OpenFileAndSelectPic(AssetUtil.RolePath,
                (isSuc, texture2D, path) =>
                {
                    if (!isSuc)
                    {
                        return;
                    }
                    data.optionRolePath = path;
                    rolePortraitView.SetData(texture2D);
                },
                "选择立绘头像");
        }

        private void RefreshListView()
        {
            dataList.Clear();
            for (int i = 0; i < data.optionDataList.Count; i++)
            {
                OptionData optionData = data.optionDataList[i];
                OptionEditData editData = new OptionEditData();
                editData.data = optionData;
                editData.onClickDelete = OnClickDelete;
                dataList.Add(editData);
            }
            // The loop below reads dataList[i] for each item, so itemList must not end up longer
            // than dataList after this call.
            MiniGameUtil.RefreshRendererList(dataList.Count, itemPrefab, ref itemList);
            for (int i = 0; i < itemList.Count; i++)
            {
                OptionEditItem optionEditItem = itemList[i];
                OptionEditData editData = dataList[i];
                optionEditItem.transform.SetParent(listParent);
                optionEditItem.SetData(editData);
            }
        }

        private void OnClickAddOption()
        {
            data.optionDataList.Add(new OptionData());
            RefreshListView();
        }

        private void OnClickDelete(OptionEditData optionEditData)
        {
            // Rows are bound in optionDataList order, so the wrapper's position in dataList is the
            // option's index; for example, deleting the first row removes optionDataList[0].
            int index = dataList.IndexOf(optionEditData);
            data.optionDataList.RemoveAt(index);
            RefreshListView();
        }
    }
}
