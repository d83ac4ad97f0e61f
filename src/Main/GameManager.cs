/*
 * Drives the whole game from a single coroutine started in Start: start page, chapter page, story
 * playback, then back to the start page, forever. Each page switch happens while transitionView is
 * faded to opaque, so the swap of active objects stays hidden. One FlowCtrl instance is shared by
 * every step. The chapter name chosen in ChapterPage is handed to AssetUtil.Init before
 * AvgPlayer.PlayStory runs.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class GameManager : MonoBehaviour
    {
        [SerializeField]
        private StartPage startPage;
        [SerializeField]
        private ChapterPage chapterPage;
        [SerializeField]
        private AvgPlayer avgPlayer;
        [SerializeField]
        private Image transitionView;
        
        private void Start()
        {
            InitView();
            FlowCtrl flowCtrl = new FlowCtrl();
            StartCoroutine(CorPlayGame(flowCtrl));
        }

        private void InitView()
        {
            startPage.gameObject.SetActive(true);
            chapterPage.gameObject.SetActive(false);
            avgPlayer.gameObject.SetActive(false);
        }

        private IEnumerator CorPlayGame(FlowCtrl flowCtrl)
        {
            while (true)
            {
                yield return startPage.CorFlowCtrl(flowCtrl);
                yield return CorTransitionIn();
                startPage.gameObject.SetActive(false);
                chapterPage.gameObject.SetActive(true);
                yield return CorTransitionOut();
                yield return chapterPage.CorFlowCtrl(flowCtrl);
                yield return CorTransitionIn();
                chapterPage.gameObject.SetActive(false);
                avgPlayer.gameObject.SetActive(true);
                AssetUtil.Init(flowCtrl.chapterName);
                // Local flag cleared by the onPlayToEnd callback; reassigning onPlayToEnd each
                // round means only the current round's flag is cleared.
                bool waitForStoryEnd = true;
                avgPlayer.onPlayToEnd = () =>
                {
                    waitForStoryEnd = false;
                };
                // Playback starts before the fade-out, so the story is already running behind the
                // overlay when it clears.
                avgPlayer.PlayStory();
                yield return CorTransitionOut();
                while (waitForStoryEnd)
                {
                    yield return null;
                }
                yield return CorTransitionIn();
                InitView();
                yield return CorTransitionOut();
            }
        }



        #region Transition

        private IEnumerator CorTransitionIn()
        {
            // The 1 second wait matches the tween length, so callers resume once the fade has had
            // its full duration.
            transitionView.DOFade(1, 1f);
            yield return new WaitForSeconds(1f);
        }
        
        private IEnumerator CorTransitionOut()
        {
            transitionView.DOFade(0, 1f);
            yield return new WaitForSeconds(1f);
        }

        #endregion



    }

}
