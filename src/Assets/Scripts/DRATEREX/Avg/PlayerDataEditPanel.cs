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
            data.floatDataDic.Clear();
            for (int i = 0; i < floatDataList.Count; i++)
            {
                var floatData = floatDataList[i];
                if (string.IsNullOrEmpty(floatData.key))
                {
                    Debug.LogError($"[{floatData.index}]floatData key is null");
                    continue;
                }
                if (data.floatDataDic.ContainsKey(floatData.key))
                {
                    Debug.LogError($"floatData key[{floatData.index}]'{floatData.key}' is exist!");
                    continue;
                }
                data.floatDataDic.Add(floatData.key, floatData.floatValue);
            }
            data.stringDataDic.Clear();
            for (int i = 0; i < stringDataList.Count; i++)
            {
                var stringData = stringDataList[i];
                if (string.IsNullOrEmpty(stringData.key))
                {
                    Debug.LogError($"[{stringData.index}]stringData key is null");
                    continue;
                }
                if (data.stringDataDic.ContainsKey(stringData.key))
                {
                    Debug.LogError($"stringData key[{stringData.index}]'{stringData.key}' is exist!");
                    continue;
                }
                data.stringDataDic.Add(stringData.key, stringData.strValue);
            }
            Hide();
        }

        private void OnAddFloatData()
        {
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
                data = AvgMaker.instance.avgPlayer.playerData;
            }

            gameObject.SetActive(true);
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
            var listFloat = isFloat ? floatDataList : stringDataList;
            var listItem = isFloat ? floatDataItemList : stringDataItemList;
            var listParent = isFloat ? floatDataListContainer : stringDataListContainer;
            MiniGameUtil.RefreshRendererList(listFloat.Count, playerDataItemPrefab, ref listItem);
            for (int i = 0; i < listItem.Count; i++)
            {
                PlayerDataEditItem playerDataEditItem = listItem[i];
                PlayerDataEditData editData = listFloat[i];
                editData.index = i;
                playerDataEditItem.SetData(editData);
                playerDataEditItem.transform.SetParent(listParent);
            }
        }
    }
}
