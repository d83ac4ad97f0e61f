/*
 * Animates a chapter info card: a background that fades and slides between backgroundHidePos and
 * the origin, and four texts that fade. Init and ShowNow jump to the hidden or shown state with no
 * animation. Show and Hide animate with DOTween and record each tween through TweenerDestroyHelper
 * against this gameObject, calling KillTween on the same object first. Only alpha channels change;
 * text colours keep their RGB.
 */
using DG.Tweening;
using DRATEREX.OverSea;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class ChapterInfoDisplayer : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup backgroundCanvasGroup;
        [SerializeField]
        private RectTransform background;
        [SerializeField]
        private Text locationName;
        [SerializeField]
        private Text areaName;
        [SerializeField]
        private Text areaInfo;
        [SerializeField]
        private Text time;
        [SerializeField]
        private Vector2 backgroundHidePos;

        [InvokeButton]
        public void Init()
        {
            backgroundCanvasGroup.alpha = 0;
            MiniGameUtil.MoveAside(background, backgroundHidePos, 0);
            // Color is a struct, so each alpha change is made on a local copy and then written
            // back to the text.
            Color color = locationName.color;
            color.a = 0;
            locationName.color = color;
            color = areaName.color;
            color.a = 0;
            areaName.color = color;
            color = areaInfo.color;
            color.a = 0;
            areaInfo.color = color;
            color = time.color;
            color.a = 0;
            time.color = color;
        }

        [InvokeButton]
        public void ShowNow()
        {
            backgroundCanvasGroup.alpha = 1;
            MiniGameUtil.MoveAside(background, Vector2.zero, 0);
            Color color = locationName.color;
            color.a = 1;
            locationName.color = color;
            color = areaName.color;
            color.a = 1;
            areaName.color = color;
            color = areaInfo.color;
            color.a = 1;
            areaInfo.color = color;
            color = time.color;
            color.a = 1;
            time.color = color;
        }

        [InvokeButton]
        public void Show()
        {
            TweenerDestroyHelper.KillTween(gameObject, false);
            // Resetting to the hidden state first means Show always animates from
            // backgroundHidePos and zero alpha, even when called while already visible.
            Init();
            TweenerDestroyHelper.Record(gameObject, backgroundCanvasGroup.DOFade(1, 0.5f));
            TweenerDestroyHelper.Record(gameObject, MiniGameUtil.MoveAside(background, Vector2.zero, 0.5f));
            // Texts fade in one after another: 0.5 s fades with delays of 0.1, 0.2, 0.4 and 0.5 s.
            // The last one, areaInfo, therefore finishes 1.0 s after Show, and time appears before
            // areaInfo.
            TweenerDestroyHelper.Record(gameObject, locationName.DOFade(1, 0.5f).SetDelay(0.1f));
            TweenerDestroyHelper.Record(gameObject, areaName.DOFade(1, 0.5f).SetDelay(0.2f));
            TweenerDestroyHelper.Record(gameObject, time.DOFade(1, 0.5f).SetDelay(0.4f));
            TweenerDestroyHelper.Record(gameObject, areaInfo.DOFade(1, 0.5f).SetDelay(0.5f));
        }

        [InvokeButton]
        public void Hide()
        {
            TweenerDestroyHelper.KillTween(gameObject, false);
            // Hide has no reset step: every element fades over 0.25 s at once, starting from
            // wherever the earlier tweens left it.
            TweenerDestroyHelper.Record(gameObject, backgroundCanvasGroup.DOFade(0, 0.25f));
            TweenerDestroyHelper.Record(gameObject, MiniGameUtil.MoveAside(background, backgroundHidePos, 0.25f));
            TweenerDestroyHelper.Record(gameObject, locationName.DOFade(0, 0.25f));
            TweenerDestroyHelper.Record(gameObject, areaName.DOFade(0, 0.25f));
            TweenerDestroyHelper.Record(gameObject, time.DOFade(0, 0.25f));
            TweenerDestroyHelper.Record(gameObject, areaInfo.DOFade(0, 0.25f));
        }
    }
}
