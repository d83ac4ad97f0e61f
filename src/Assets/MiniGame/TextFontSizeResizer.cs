/*
 * Keeps a Text's font size proportional to this element's height, based on a height and font size
 * recorded through RecordCurrent. It refreshes on Start and whenever the rect's size changes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.MiniGame
{
    public class TextFontSizeResizer : MonoBehaviour
    {
        public Text target;
        [SerializeField]
        private Vector2 defaultRectSize;// 默认状态下的大小
        [SerializeField]
        private int defaultFontSize;// 默认状态下的字号
        void Start()
        {
            RefreshFontSize();
        }

        private void OnRectTransformDimensionsChange()
        {
            RefreshFontSize();
        }

        [ContextMenu("RefreshFontSize")]
        public void RefreshFontSize()
        {
            RectTransform rt = GetComponent<RectTransform>();
            // Example: with a recorded height of 100 and font size of 30, a height of 150 gives
            // 45, and a height of 133 gives 39.9, floored to 39. defaultRectSize.y must be
            // nonzero.
            target.fontSize = Mathf.FloorToInt(rt.rect.height / defaultRectSize.y * defaultFontSize);
        }

        [ContextMenu("t1")]
        void t1()
        {
            // t1 and tp1 only queue a layout rebuild for the next layout pass, while t2 and tp2
            // rebuild at once, for this rect or its parent respectively.
            LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
        }

        [ContextMenu("t2")]
        void t2()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
        }

        [ContextMenu("tp1")]
        void tp1()
        {
            LayoutRebuilder.MarkLayoutForRebuild(transform.parent.GetComponent<RectTransform>());
        }

        [ContextMenu("tp2")]
        void tp2()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        }

        [ContextMenu("RecordCurrent")]
        void RecordCurrent()
        {
            if(target == null)
            {
                target = GetComponent<Text>();
            }
            defaultFontSize = target.fontSize;
            defaultRectSize = GetComponent<RectTransform>().rect.size;
        }
    }
}
