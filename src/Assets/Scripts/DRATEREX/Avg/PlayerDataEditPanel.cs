/*
 * Edits a PlayerData's float and string dictionaries: either the story's starting values or the
 * running player's current ones. Show copies each dictionary entry into a PlayerDataEditData list
 * and renders it. Rows, add and delete change only those lists; nothing reaches the dictionaries
 * until the close button clears each dictionary and refills it from its list. Show must therefore
 * run before close, and calling Hide directly drops the edits.
 */
using System.Collections.Generic;
using DRATEREX.OverSea;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class PlayerDataEditPanel : MonoBehaviour
    {
        [SerializeField]
        private RectTransform floatDataListContainer;
        [SerializeField]
        private RectTransform stringDataListContainer;
        [SerializeField]
        private Button addFloatDataBtn;
        [SerializeField]
        private Button addStringDataBtn;
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Button closeBtn;
        [SerializeField]
        private PlayerDataEditItem playerDataItemPrefab;
        private StoryData storyData;
        private PlayerData data;
        /// <summary>
        /// Rows and wrappers are kept as parallel lists for each kind; RefreshList binds wrapper i
        /// to row i.
        /// </summary>
        private List<PlayerDataEditItem> floatDataItemList = new List<PlayerDataEditItem>();
        private List<PlayerDataEditItem> stringDataItemList = new List<PlayerDataEditItem>();
        private List<PlayerDataEditData> floatDataList = new List<PlayerDataEditData>();
        private List<PlayerDataEditData> stringDataList = new List<PlayerDataEditData>();


        void Start()
        {
            addFloatDataBtn.onClick.RemoveAllListeners();
            addFloatDataBtn.onClick.AddListener(OnAddFloatData);
            addStringDataBtn.onClick.RemoveAllListeners();
            addStringDataBtn.onClick.AddListener(OnAddStringData);
            closeBtn.onClick.RemoveAllListeners();
            closeBtn.onClick.AddListener(OnClose);
        }

        private void OnClose()
        {
            // Floats are saved before strings. Both use the generic helper, with a selector that
            // picks the matching value field.
            SaveData(floatDataList, data.floatDataDic, editData => editData.floatValue, "floatData");
            SaveData(stringDataList, data.stringDataDic, editData => editData.strValue, "stringData");
            Hide();
        }

        private void SaveData<T>(List<PlayerDataEditData> editDataList, Dictionary<string, T> dataDic, System.Func<PlayerDataEditData, T> getValue, string dataName)
        {
            // The dictionary is rebuilt from scratch, so a key removed in the panel disappears
            // from the data. Empty keys and repeated keys are logged and skipped, and the first
            // occurrence wins: rows 'hp' and 'hp' keep row 0 and log an error naming index 1.
            dataDic.Clear();
            for (int i = 0; i < editDataList.Count; i++)
            {
                var editData = editDataList[i];
                if (string.IsNullOrEmpty(editData.key))
                {
                    Debug.LogError($"[{editData.index}]{dataName} key is null");
                    continue;
                }
                if (dataDic.ContainsKey(editData.key))
                {
                    Debug.LogError($"{dataName} key[{editData.index}]'{editData.key}' is exist!");
                    continue;
                }
                dataDic.Add(editData.key, getValue(editData));
            }
        }

        private void OnAddFloatData()
        {
            // New rows start with an empty key, so they are dropped on close unless a key is
            // typed.
            floatDataList.Add(new PlayerDataEditData()
            {
                isFloat = true,
                onClickDelete = OnClickDelete,
                key = "",
                floatValue = 0,
            });
            RefreshList(true);
        }

        private void OnAddStringData()
        {
            stringDataList.Add(new PlayerDataEditData()
            {
                isFloat = false,
                onClickDelete = OnClickDelete,
                key = "",
                strValue = ""
            });
            RefreshList(false);
        }

        public void Show(StoryData _storyData, bool isOriginData)
        {
            storyData = _storyData;
            if (isOriginData)
            {
                titleText.text = "玩家初始数据";
                data = storyData.originPlayerData;
            }
            else
            {
                titleText.text = "**玩家本轮游戏当前数据**";
                // Here data is the live PlayerData of AvgMaker's AvgPlayer, so closing the panel
                // rewrites the running game's values. The other branch edits the story's
                // originPlayerData, which AvgPlayer clones on each restart.
                data = AvgMaker.instance.avgPlayer.playerData;
            }

            gameObject.SetActive(true);
            // The lists are refilled from the dictionaries each time Show runs, discarding any
            // unsaved rows from an earlier opening.
            floatDataList.Clear();
            foreach (var pair in data.floatDataDic)
            {
                floatDataList.Add(new PlayerDataEditData()
                {
                    isFloat = true,
                    onClickDelete = OnClickDelete,
                    key = pair.Key,
                    floatValue = pair.Value,
                });
            }
            RefreshList(true);
            stringDataList.Clear();
            foreach (var pair in data.stringDataDic)
            {
                stringDataList.Add(new PlayerDataEditData()
                {
                    isFloat = false,
                    onClickDelete = OnClickDelete,
                    key = pair.Key,
                    strValue = pair.Value
                });
            }
            RefreshList(false);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnClickDelete(PlayerDataEditData editData)
        {
            if (editData.isFloat)
            {
                floatDataList.Remove(editData);
            }
            else
            {
                stringDataList.Remove(editData);
            }
            RefreshList(editData.isFloat);
        }

        private void RefreshList(bool isFloat)
        {
            var listData = isFloat ? floatDataList : stringDataList;
            var listItem = isFloat ? floatDataItemList : stringDataItemList;
            var listParent = isFloat ? floatDataListContainer : stringDataListContainer;
            MiniGameUtil.RefreshRendererList(listData.Count, playerDataItemPrefab, ref listItem);
            for (int i = 0; i < listItem.Count; i++)
            {
                PlayerDataEditItem playerDataEditItem = listItem[i];
                PlayerDataEditData editData = listData[i];
                // index records the row's position and only feeds the error messages in SaveData.
                editData.index = i;
                playerDataEditItem.SetData(editData);
                playerDataEditItem.transform.SetParent(listParent);
            }
        }
    }
}
