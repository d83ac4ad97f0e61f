/*
 * Runs the chapter-selection step. CorFlowCtrl clears the previous choice, parks the enter button
 * aside with duration 0, and wires every ChapterBtn so that only one is highlighted at a time. A
 * press on the page background clears the highlight. The coroutine ends only once enterBtn is
 * pressed while a button with a non-empty chapterName is selected, and it leaves that name in the
 * shared FlowCtrl for GameManager to read.
 */
using System.Collections;
using System.Collections.Generic;
using DRATEREX.OverSea;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class ChapterPage : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private List<ChapterBtn> chapterBtnList;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private Button enterBtn;

        /// <summary>
        /// Currently highlighted button, or null; shared by the click handlers and OnPointerDown,
        /// and the enter button is moved in exactly when it becomes set and aside when it is
        /// cleared.
        /// </summary>
        private ChapterBtn curSelect = null;
        
        public IEnumerator CorFlowCtrl(FlowCtrl flowCtrl)
        {
            MiniGameUtil.MoveAside(enterBtn.GetComponent<RectTransform>(), Vector2.down * 3f, 0f);
            flowCtrl.chapterName = null;
            if (curSelect != null)
            {
                curSelect.ShowSelect(false);
            }
            curSelect = null;
            foreach (ChapterBtn chapterBtn in chapterBtnList)
            {
                // Assigning rather than adding replaces any handler from an earlier visit, so
                // repeated runs of the game loop don't stack handlers.
                chapterBtn.onClick = (_btn) =>
                {
                    if (curSelect != null && curSelect != _btn)
                    {
                        curSelect.ShowSelect(false);
                        curSelect = _btn;
                        curSelect.ShowSelect(true);
                    }
                    else if (curSelect == _btn)
                    {
                        return;
                    }
                    else
                    {
                        curSelect = _btn;
                        curSelect.ShowSelect(true);
                        MiniGameUtil.MoveAside(enterBtn.GetComponent<RectTransform>(), Vector2.zero, 0.5f);
                    }
                };
            }
            // Pressing enter with nothing selected leaves chapterName empty, so the loop just
            // waits for the next press.
            while (string.IsNullOrEmpty(flowCtrl.chapterName))
            {
                yield return MiniGameUtil.WaitForBtnClick(enterBtn);
                if(curSelect != null)
                {
                    flowCtrl.chapterName = curSelect.chapterName;
                }
            }
        }
        
        public void OnPointerDown(PointerEventData eventData)
        {
            Debug.Log("click bg");
            if (curSelect != null)
            {
                curSelect.ShowSelect(false);
                curSelect = null;
                MiniGameUtil.MoveAside(enterBtn.GetComponent<RectTransform>(), Vector2.down * 3f, 0.5f);
            }
        }
    }

}
