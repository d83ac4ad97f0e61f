/*
 * Hover effect and click source for a text button. Pointer enter slides mask and maskContent to
 * their home position; pointer exit slides them apart, with mask going right and content going
 * left. Pointer down raises onClick with the button itself. Show and Hide first call KillTween for
 * this GameObject, then record their new pair of tweens through TweenerDestroyHelper.
 */
using System;
using DG.Tweening;
using DRATEREX.OverSea;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class MaskButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [SerializeField]
        private RectTransform mask;
        [SerializeField]
        private RectTransform maskContent;
        [SerializeField]
        private Text whiteText;
        [SerializeField]
        private Text blackText;
        [SerializeField]
        private string btnText;
        [SerializeField]
        private float tweenTime;
        [SerializeField]
        private Ease ease;

        public Action<MaskButton> onClick;

        private void Start()
        {
            // Starts in the hidden layout with duration 0, so nothing is animated or recorded.
            HideImmediately();
        }

        [InvokeButton]
        private void Show()
        {
            mask.gameObject.SetActive(true);
            TweenerDestroyHelper.KillTween(gameObject);
            TweenerDestroyHelper.Record(gameObject, MiniGameUtil.MoveAside(mask, Vector2.zero, tweenTime, ease));
            TweenerDestroyHelper.Record(gameObject, MiniGameUtil.MoveAside(maskContent, Vector2.zero, tweenTime, ease));
        }
        
        [InvokeButton]
        private void Hide()
        {
            TweenerDestroyHelper.KillTween(gameObject);
            TweenerDestroyHelper.Record(gameObject, MiniGameUtil.MoveAside(mask, Vector2.right, tweenTime, ease));
            TweenerDestroyHelper.Record(gameObject, MiniGameUtil.MoveAside(maskContent, Vector2.left, tweenTime, ease));
        }

        [ContextMenu("HideImmediately")]
        private void HideImmediately()
        {
            MiniGameUtil.MoveAside(mask, Vector2.right, 0, ease);
            MiniGameUtil.MoveAside(maskContent, Vector2.left, 0, ease);
        }

        /// <summary>
        /// Runs in the editor when values change, keeping the white and black labels showing the
        /// same btnText.
        /// </summary>
        private void OnValidate()
        {
            whiteText.text = btnText;
            blackText.text = btnText;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Show();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Hide();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            onClick?.Invoke(this);
        }
    }

}
