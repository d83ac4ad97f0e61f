/*
 * Shows up to three character portraits (left, right, center) for each dialogue line and animates
 * changes between lines. The last PortraitData shown in each slot is kept so ShowPortrait can
 * choose to cross-fade, fade in, fade out or leave the slot alone. Slot index 0, 1 or 2 is
 * compared with DialogueData.rolePos, so the speaking slot is drawn at alpha 1 and the others at
 * roleHideAlpha. After its wait, CorShow forces every slot into its final state.
 */
using System.Collections;
using DG.Tweening;
using DRATEREX.OverSea;
using UnityEngine;

namespace DRATEREX.Avg
{
    public class PortraitDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Alpha for portraits of characters who are not speaking.
        /// </summary>
        private const float roleHideAlpha = 0.5f;
        
        [SerializeField]
        private AspectCutImage leftRole;
        [SerializeField]
        private AspectCutImage rightRole;
        [SerializeField]
        private AspectCutImage centerRole;
        [SerializeField]
        private CanvasGroup leftRoleCanvasGroup;
        [SerializeField]
        private CanvasGroup rightRoleCanvasGroup;
        [SerializeField]
        private CanvasGroup centerRoleCanvasGroup;
        
        /// <summary>
        /// Line being shown; ShowPortrait and StopTweenAndShowImmediately read its rolePos, so
        /// CorShow must set it first.
        /// </summary>
        private DialogueData dialogueData = null;
        private PortraitData lastLeftData = null;
        private PortraitData lastRightData = null;
        private PortraitData lastCenterData = null;

        /// <summary>
        /// Maps one of the three slot images to its CanvasGroup by reference; any other image gives
        /// null.
        /// </summary>
        private CanvasGroup GetCanvasGroup(AspectCutImage img)
        {
            if (img == leftRole)
            {
                return leftRoleCanvasGroup;
            }
            if (img == rightRole)
            {
                return rightRoleCanvasGroup;
            }

            if (img == centerRole)
            {
                return centerRoleCanvasGroup;
            }

            return null;
        }
        
        #region ShowPortrait

        public IEnumerator CorShow(DialogueData _dialogueData, DataHolder<bool> finishFlag)
        {
            dialogueData = _dialogueData;
            // After the 0.7s wait, the snap calls set exact textures and alphas. This also applies
            // a speaker change on a slot whose portrait did not change, since ShowPortrait leaves
            // such slots untouched.
            float t = 0.7f;
            ShowPortrait(lastLeftData, dialogueData.leftPortraitData, leftRole, t,0);
            ShowPortrait(lastRightData, dialogueData.rightPortraitData, rightRole, t,1);
            ShowPortrait(lastCenterData, dialogueData.centerPortraitData, centerRole, t,2);
            yield return MiniGameUtil.WaitForSeconds(t, finishFlag);
            StopTweenAndShowImmediately(leftRole, dialogueData.leftPortraitData,0);
            StopTweenAndShowImmediately(rightRole, dialogueData.rightPortraitData,1);
            StopTweenAndShowImmediately(centerRole, dialogueData.centerPortraitData,2);
            // Stored only after the snap, so the next line compares against what is now on screen.
            lastLeftData = dialogueData.leftPortraitData;
            lastRightData = dialogueData.rightPortraitData;
            lastCenterData = dialogueData.centerPortraitData;
        }

        public IEnumerator CorHideAll(DataHolder<bool> finishFlag)
        {
            float t = 0.3f;
            // Cleared before fading so the next CorShow sees every slot as empty and takes the
            // plain fade-in path.
            lastLeftData = null;
            lastRightData = null;
            lastCenterData = null;
            TweenerDestroyHelper.Record(leftRole.gameObject, leftRoleCanvasGroup.DOFade(0, t));
            TweenerDestroyHelper.Record(rightRole.gameObject, rightRoleCanvasGroup.DOFade(0, t));
            TweenerDestroyHelper.Record(centerRole.gameObject, centerRoleCanvasGroup.DOFade(0, t));
            yield return MiniGameUtil.WaitForSeconds(t, finishFlag);
            ClearPortrait(leftRole,ref lastLeftData);
            ClearPortrait(rightRole,ref lastRightData);
            ClearPortrait(centerRole,ref lastCenterData);
        }
        
        private bool IsValidPortraitData(PortraitData data)
        {
            return data != null && !string.IsNullOrEmpty(data.path);
        }

        private void ShowPortrait(PortraitData localData, PortraitData newData, AspectCutImage image, float tweenTime,int rolePos)
        {
            bool valid = IsValidPortraitData(localData);
            bool newValid = IsValidPortraitData(newData);
            CanvasGroup cg = GetCanvasGroup(image);
            // Example: with rolePos 1, the right slot (index 1) targets alpha 1 and the left and
            // center slots target 0.5.
            float finalShowAlpha = dialogueData.rolePos == rolePos ? 1f : roleHideAlpha;
            if (valid && newValid)
            {
                // Same path and mirror flag means nothing is tweened here.
                if (!localData.IsSame(newData))
                {
                    Sequence s = DOTween.Sequence();
                    // Loaded up front so the mid-point callback only swaps texture and direction
                    // while the slot is at alpha 0.
                    Texture2D tex = AssetUtil.LoadPortrait(newData.path);
                    // Half of tweenTime fades out and half fades back in; at 0.7s that is 0.35s
                    // each.
                    float halfTime = tweenTime / 2;
                    s.Append(cg.DOFade(0, halfTime).OnComplete(() =>
                    {
                        image.SetData(tex);
                        SetDirection(image, newData);
                    }));
                    s.Append(cg.DOFade(finalShowAlpha, halfTime).OnComplete(() =>
                    {
                        cg.alpha = 1;
                    }));
                    s.Play();
                    TweenerDestroyHelper.Record(image.gameObject, s);
                }

            }
            else if (!valid && newValid)
            {
                // The slot was empty, so the new texture is set at once and only the alpha is
                // animated.
                Texture2D tex = AssetUtil.LoadPortrait(newData.path);
                image.SetData(tex);
                SetDirection(image, newData);
                TweenerDestroyHelper.Record(image.gameObject, cg.DOFade(finalShowAlpha, tweenTime));
            }
            else if (valid && !newValid)
            {
                // The new line has no portrait here, so the old one fades out; the texture is
                // cleared later by the snap in CorShow.
                TweenerDestroyHelper.Record(image.gameObject, cg.DOFade(0, tweenTime));
            }
        }
        
        private void SetDirection(AspectCutImage image ,PortraitData data)
        {
            if (data != null)
            {
                // A negative x scale mirrors the portrait horizontally when reverse is set.
                image.rectTransform.localScale = new Vector3(data.reverse ? -1 : 1, 1, 1);
            }
        }

        public void ClearView()
        {
            ClearPortrait(leftRole,ref lastLeftData);
            ClearPortrait(rightRole,ref lastRightData);
            ClearPortrait(centerRole,ref lastCenterData);
        }

        /// <summary>
        /// Kills recorded tweens, clears the texture, hides the slot and resets the caller's stored
        /// last data through ref.
        /// </summary>
        private void ClearPortrait(AspectCutImage image,ref PortraitData data)
        {
            TweenerDestroyHelper.KillTween(image.gameObject);
            image.SetData(null);
            GetCanvasGroup(image).alpha = 0;
            data = null;
        }
        
        private void StopTweenAndShowImmediately(AspectCutImage image, PortraitData data, int rolePos)
        {
            TweenerDestroyHelper.KillTween(image.gameObject);
            var cg = GetCanvasGroup(image);
            if (data != null && !string.IsNullOrEmpty(data.path))
            {
                Texture2D tex = AssetUtil.LoadPortrait(data.path);
                image.SetData(tex);
                image.rectTransform.localScale = new Vector3(data.reverse ? -1 : 1, 1, 1);
                if (rolePos == dialogueData.rolePos)
                {
                    cg.alpha = 1;
                }
                else
                {
                    cg.alpha = roleHideAlpha;
                }
            }
            else
            {
                image.SetData(null);
                cg.alpha = 0;
            }
        }
        #endregion
    }

}
