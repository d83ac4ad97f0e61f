/*
 * Acts as a chapter selection entry: a pointer press (on down, not on release) reports the button
 * to whoever set onClick, and ShowSelect toggles the selection marker and animates the attached
 * info panel in or out.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class ChapterBtn : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private GameObject selectFlag;
        [SerializeField]
        private ChapterInfoDisplayer chapterInfoDisplayer;

        public string chapterName;
        public Action<ChapterBtn> onClick;

        public void ShowSelect(bool flag)
        {
            selectFlag.SetActive(flag);
            if (flag)
            {
                chapterInfoDisplayer.Show();
            }
            else
            {
                chapterInfoDisplayer.Hide();
            }
        }
        
        public void OnPointerDown(PointerEventData eventData)
        {
            onClick?.Invoke(this);
        }
    }
}
