/*
 * Waits on the start menu until one of three MaskButtons is pressed. Each handler writes a fixed
 * key into FlowCtrl.startPageData, and the coroutine polls once per frame until that field is
 * non-empty. The field is reset first so a value left from the previous round does not end the
 * wait at once.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class StartPage : MonoBehaviour
    {
        [SerializeField]
        private MaskButton enterStreetBtn;
        [SerializeField]
        private MaskButton checkLabBtn;
        [SerializeField]
        private MaskButton unlockCharacterBtn;
        [SerializeField]
        private CanvasGroup canvasGroup;
        
        public IEnumerator CorFlowCtrl(FlowCtrl flowCtrl)
        {
            flowCtrl.startPageData = null;
            enterStreetBtn.onClick = (button) =>
            {
                flowCtrl.startPageData = "enterStreet";
            };
            checkLabBtn.onClick = (button) =>
            {
                flowCtrl.startPageData = "checkLab";
            };
            unlockCharacterBtn.onClick = (button) =>
            {
                flowCtrl.startPageData = "unlockCharacter";
            };
            while (string.IsNullOrEmpty(flowCtrl.startPageData))
            {
                yield return null;
            }
        }
    }

}
