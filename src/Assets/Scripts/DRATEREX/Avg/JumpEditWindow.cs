/*
 * Edits the jump conditions of a story node. ShowStoryNode activates the window only for Jump
 * nodes. RefreshListView then builds a wrapper for each entry of data.jumpData.judgeList and binds
 * the wrappers to row items. Adding or deleting changes judgeList directly and rebuilds the whole
 * list, while the rows edit the judge objects in place.
 */
using System;
using System.Collections.Generic;
using DRATEREX.OverSea;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class JumpEditWindow : MonoBehaviour
    {
        [SerializeField]
        private JumpEditItem itemPrefab;
        [SerializeField]
        private Transform listParent;
        [SerializeField]
        private Button addItemBtn;

        private StoryNodeData data;
        private List<JumpEditItem> itemList = new List<JumpEditItem>();
        private List<JumpJudgeEditData> dataList = new List<JumpJudgeEditData>();

        public void ShowStoryNode(StoryNodeData _data)
        {
            data = _data;
            // Any open file dialog is closed whenever the shown node changes. The add listener is
            // cleared before the type check, so a hidden window keeps no handler.
            FileBrowser.HideDialog(true);
            addItemBtn.onClick.RemoveAllListeners();
            if (data == null || data.type != StoryNodeType.Jump)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            addItemBtn.onClick.AddListener(OnClickAddItem);
            RefreshListView();
        }

        private void RefreshListView()
        {
            dataList.Clear();
            for (int i = 0; i < data.jumpData.judgeList.Count; i++)
            {
                JumpJudgeData judgeData = data.jumpData.judgeList[i];
                JumpJudgeEditData editData = new JumpJudgeEditData();
                editData.data = judgeData;
                editData.onClickDelete = OnClickDelete;
                dataList.Add(editData);
            }
            // The loop below indexes dataList by itemList position, so it relies on
            // RefreshRendererList leaving itemList no longer than dataList.
            MiniGameUtil.RefreshRendererList(dataList.Count, itemPrefab, ref itemList);
            for (int i = 0; i < itemList.Count; i++)
            {
                JumpEditItem jumpEditItem = itemList[i];
                JumpJudgeEditData editData = dataList[i];
                jumpEditItem.transform.SetParent(listParent);
                jumpEditItem.SetData(editData);
            }
        }

        private void OnClickDelete(JumpJudgeEditData obj)
        {
            // dataList is built in judgeList order, so the wrapper's position is the judge's
            // index; for example, deleting the second row removes judgeList[1].
            int index = dataList.IndexOf(obj);
            data.jumpData.judgeList.RemoveAt(index);
            RefreshListView();
        }

        private void OnClickAddItem()
        {
            data.jumpData.judgeList.Add(new JumpJudgeData());
            RefreshListView();
        }
    }
}
