/*
 * Provides one editable row for a jump condition. Two input fields mirror the expression and
 * target node id of a JumpJudgeData and write back when editing ends. A delete button hands the
 * row's JumpJudgeEditData to the callback that the owning window stored there.
 */
using System;
using DRATEREX.OverSea;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class JumpEditItem : MonoBehaviour
    {
        [SerializeField]
        private InputField expressionInput;
        [SerializeField]
        private InputField targetInput;
        [SerializeField]
        private Button deleteBtn;

        private JumpJudgeEditData editData;

        public void SetData(JumpJudgeEditData _editData)
        {
            editData = _editData;
            // Listeners are cleared before being added, so reusing a row for new data leaves
            // exactly one handler on each event.
            expressionInput.onEndEdit.RemoveAllListeners();
            expressionInput.onEndEdit.AddListener(OnExpressionInputEndEdit);
            targetInput.onEndEdit.RemoveAllListeners();
            targetInput.onEndEdit.AddListener(OnTargetInputEndEdit);
            deleteBtn.onClick.RemoveAllListeners();
            deleteBtn.onClick.AddListener(OnClickDelete);
            RefreshView();
        }

        private void RefreshView()
        {
            expressionInput.text = editData.data.expression;
            targetInput.text = editData.data.targetStoryNodeId;
        }

        private void OnClickDelete()
        {
            editData.onClickDelete?.Invoke(editData);
        }

        private void OnTargetInputEndEdit(string arg0)
        {
            editData.data.targetStoryNodeId = targetInput.text;
        }

        private void OnExpressionInputEndEdit(string arg0)
        {
            editData.data.expression = expressionInput.text;
        }
    }

    /// <summary>
    /// Pairs the edited JumpJudgeData with the delete callback; the window finds the wrapper by
    /// reference in its list to know which judge to remove.
    /// </summary>
    public class JumpJudgeEditData
    {
        public JumpJudgeData data;
        public Action<JumpJudgeEditData> onClickDelete;
    }
}
