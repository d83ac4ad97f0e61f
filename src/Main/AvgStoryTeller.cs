/*
 * Fills the views for each step that StoryTeller drives: clearing them at start, showing one
 * dialogue line, hiding the text views, and collecting an option choice. Background and foreground
 * images are reloaded only when a line's data differs from the last one shown, and they fade in
 * through tweens recorded on their own view. One skip flag is shared between nextBtn's listener
 * and the portrait display. After the portraits finish, unfinished fades are completed, and the
 * next click on nextBtn ends the line. The chosen OptionData is written into nodeControlData.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DRATEREX.OverSea;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    /// <summary>
    /// 剧情的显示：背景、前景、对话框、半身像和选项
    /// </summary>
    public class AvgStoryTeller : StoryTeller
    {
        private const float backgroundFadeTime = 0.7f;

        [SerializeField]
        private AspectCutImage backgroundView;
        [SerializeField]
        private AspectCutImage foregroundView;
        [SerializeField]
        private Text roleNameText;
        [SerializeField]
        private Text dialogueText;
        [SerializeField]
        private Button nextBtn;
        [SerializeField]
        private PortraitDisplayer portraitDisplayer;
        [SerializeField]
        private GameObject optionView;
        [SerializeField]
        private Text optionRoleNameText;
        [SerializeField]
        private AspectCutImage optionRolePortrait;
        [SerializeField]
        private OptionRenderer optionRendererPrefab;

        private List<OptionRenderer> optionRendererList = new List<OptionRenderer>();
        /// <summary>
        /// The data last shown in each view, compared by IsSame so an unchanged image is neither
        /// reloaded nor faded again; null means nothing has been shown yet.
        /// </summary>
        private BackgroundData lastBackgroundData = null;
        private BackgroundData lastForegroundData = null;

        protected override IEnumerator CorInitView()
        {
            // Clearing these makes the first dialogue after a restart show its images even if they
            // match the previous run's.
            lastBackgroundData = null;
            lastForegroundData = null;
            ShowBackground(backgroundView, null);
            ShowBackground(foregroundView, null);
            roleNameText.text = "";
            dialogueText.text = "";
            portraitDisplayer.ClearView();
            yield return CorToggleDialogueAndPortraitView(true);
            ToggleOptionView(false);
        }

        protected override IEnumerator CorPlayDialogue(DialogueData dialogueData)
        {
            if (!dialogueData.backgroundData.IsSame(lastBackgroundData))
            {
                lastBackgroundData = dialogueData.backgroundData;
                ShowBackground(backgroundView, lastBackgroundData);
            }
            if (!dialogueData.foregroundData.IsSame(lastForegroundData))
            {
                lastForegroundData = dialogueData.foregroundData;
                ShowBackground(foregroundView, lastForegroundData);
            }
            roleNameText.text = dialogueData.role;
            // Accepts forms like "#FF8800" or "red"; an empty or unparseable color gives white.
            roleNameText.color = ColorUtility.TryParseHtmlString(dialogueData.color, out Color color) ? color : Color.white;
            dialogueText.text = dialogueData.text;

            //淡入时点击则直接显示
            DataHolder<bool> skipFlag = new DataHolder<bool>();
            MiniGameUtil.ListenToBtnClick(nextBtn, skipFlag);
            yield return portraitDisplayer.CorShow(dialogueData, skipFlag);
            // Killing with complete pushes any fade still running to full alpha before the wait
            // for the next click.
            TweenerDestroyHelper.KillTween(backgroundView.gameObject, true);
            TweenerDestroyHelper.KillTween(foregroundView.gameObject, true);
            yield return MiniGameUtil.WaitForBtnClick(nextBtn);
        }

        private void ShowBackground(AspectCutImage view, BackgroundData data)
        {
            // The old fade is completed first, so it stops writing alpha before the new image
            // starts its own fade.
            TweenerDestroyHelper.KillTween(view.gameObject, true);
            // Null data gives a null path and so a null texture, which clears the view.
            Texture2D texture = AssetUtil.LoadBackground(data?.path);
            view.SetData(texture);
            view.Target.color = MiniGameUtil.AlphaWhite;
            if (texture != null)
            {
                // data is non-null here because a texture was loaded from its path. FadeIn lasts
                // 0.7 seconds, and any other ctrl gives duration 0, reaching alpha 1 on the first
                // update.
                float fadeTime = data.ctrl == BackgroundCtrl.FadeIn ? backgroundFadeTime : 0;
                TweenerDestroyHelper.Record(view.gameObject, view.Target.DOFade(1, fadeTime));
            }
        }

        protected override IEnumerator CorToggleDialogueAndPortraitView(bool isShow)
        {
            roleNameText.gameObject.SetActive(isShow);
            dialogueText.gameObject.SetActive(isShow);
            if (!isShow)
            {
                // Hiding waits for the portraits to go, with a fresh flag that nothing sets;
                // showing only re-enables the two texts.
                yield return portraitDisplayer.CorHideAll(new DataHolder<bool>());
            }
        }

        protected override IEnumerator CorWaitForOptionSelection(StoryNodeData storyNodeData, NodeControlData nodeControlData)
        {
            ToggleOptionView(true);
            optionRoleNameText.text = storyNodeData.optionRoleName;
            // SetData destroys the previous portrait texture when the new one differs.
            optionRolePortrait.SetData(AssetUtil.LoadPortrait(storyNodeData.optionRolePath));
            MiniGameUtil.RefreshRendererList(storyNodeData.optionDataList.Count, optionRendererPrefab, ref optionRendererList);
            List<Button> btnList = new List<Button>();
            for (int i = 0; i < optionRendererList.Count; i++)
            {
                IOptionRenderer optionRenderer = optionRendererList[i];
                optionRenderer.SetData(storyNodeData.optionDataList[i]);
                optionRendererList[i].transform.SetParent(optionView.transform);
                // btnList is built in the same order as optionDataList, so the clicked button's
                // index picks the matching option below.
                btnList.Add(optionRendererList[i].GetComponent<Button>());
            }
            DataHolder<Button> result = new DataHolder<Button>();
            yield return MiniGameUtil.WaitForAnyBtnClick(btnList, result);
            nodeControlData.optionData = storyNodeData.optionDataList[btnList.IndexOf(result.data)];
            ToggleOptionView(false);
        }

        private void ToggleOptionView(bool isShow)
        {
            optionView.SetActive(isShow);
            optionRoleNameText.gameObject.SetActive(isShow);
            optionRolePortrait.gameObject.SetActive(isShow);
        }
    }
}
