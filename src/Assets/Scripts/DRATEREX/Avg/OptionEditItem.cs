/*
 * Provides one editable row for a choice option: inputs for its text, forced next node id and
 * result expressions, plus a background image picked from disk. SetData rebinds every listener and
 * fills the view, and each end-edit writes straight into editData.data. The expression field is
 * parsed into OptionResult entries, then re-rendered from what parsed, so the field shows the
 * stored form. Delete forwards the row's OptionEditData to the owning window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class OptionEditItem : MonoBehaviour
    {
        [SerializeField]
        private InputField contentInput;
        [SerializeField]
        private InputField jumpToInput;
        [SerializeField]
        private InputField expressionInput;
        [SerializeField]
        private AspectCutImage optionBackground;
        [SerializeField]
        private Button deleteBtn;
        [SerializeField]
        private Button changeBackgroundBtn;

        private OptionEditData editData;

        public void SetData(OptionEditData _editData)
        {
            editData = _editData;
            contentInput.onEndEdit.RemoveAllListeners();
            contentInput.onEndEdit.AddListener(OnContentInputEndEdit);
            jumpToInput.onEndEdit.RemoveAllListeners();
            jumpToInput.onEndEdit.AddListener(OnJumpToInputEndEdit);
            expressionInput.onEndEdit.RemoveAllListeners();
            expressionInput.onEndEdit.AddListener(OnExpressionInputEndEdit);
            deleteBtn.onClick.RemoveAllListeners();
            deleteBtn.onClick.AddListener(OnClickDelete);
            changeBackgroundBtn.onClick.RemoveAllListeners();
            changeBackgroundBtn.onClick.AddListener(OnClickChangeBackground);
            RefreshView();
        }

        private void OnClickChangeBackground()
        {
            // The picker opens at AssetUtil.BackgroundPath. If it reports failure nothing changes;
            // otherwise the preview and imagePath are updated together.
            AssetUtil.OpenFileAndSelectPic(AssetUtil.BackgroundPath,
                (isSuc, texture2D, path) =>
                {
                    if (!isSuc)
                    {
                        return;
                    }
                    optionBackground.SetData(texture2D);
                    editData.data.imagePath = path;
                },
                "选择选项的背景");
        }

        public void RefreshView()
        {
            contentInput.text = editData.data.text;
            optionBackground.SetData(AssetUtil.LoadBackground(editData.data.imagePath));
            jumpToInput.text = editData.data.assignNextStoryNodeId;
            // Results are shown as their edit formats joined by ';', the same separator the
            // expression handler splits on, so a stored list goes back through the field
            // unchanged.
            var exStrList = new List<string>();
            for (int i = 0; i < editData.data.resultList.Count; i++)
            {
                OptionResult optionResult = editData.data.resultList[i];
                exStrList.Add(optionResult.ToEditFormat());
            }
            expressionInput.text = string.Join(";", exStrList);
        }

        private void OnClickDelete()
        {
            editData.onClickDelete?.Invoke(editData);
        }

        private void OnExpressionInputEndEdit(string value)
        {
            Debug.Log(name + " EndEdit:" + value);
            List<OptionResult> list = null;
            try
            {
                 list = new List<OptionResult>();
                // Each ';'-separated piece is parsed on its own, and pieces that ReadFromFormat
                // rejects are dropped. For 'a;b' with only 'a' valid, the list keeps one result
                // and the refresh rewrites the field to that one.
                var exStrList = expressionInput.text.Split(new[] { ";" }, StringSplitOptions.None);
                foreach (var exStr in exStrList)
                {
                    OptionResult optionResult = new OptionResult();
                    var isSuc = optionResult.ReadFromFormat(exStr);
                    if (isSuc)
                    {
                        list.Add(optionResult);
                    }
                }
            }
            catch (Exception)
            {
                Debug.Log("expression format wrong! " + value);
                // An exception is logged and rethrown, so resultList keeps its old value and the
                // field is not refreshed.
                throw;
            }
            editData.data.resultList = list;
            RefreshView();
        }

        private void OnJumpToInputEndEdit(string value)
        {
            editData.data.assignNextStoryNodeId = value;
        }

        private void OnContentInputEndEdit(string value)
        {
            editData.data.text = value;
        }
    }

    public class OptionEditData
    {
        public OptionData data;
        public Action<OptionEditData> onClickDelete;
    }
}
