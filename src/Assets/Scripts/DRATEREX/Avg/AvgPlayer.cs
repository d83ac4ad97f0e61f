/*
 * Plays a story. On Start it registers itself as the static instance, wires the restart button to
 * start again from node 0, and limits auto-rotation to the two landscape orientations. With
 * autoStart set, it also loads the configured project's story at once. PlayStory reloads the story
 * data through AssetUtil. RestartStory then restarts the StoryTeller coroutine from a given node
 * index, using player data taken from originPlayerData.Clone().
 */
using System;
using DG.Tweening;
using DRATEREX.OverSea;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DRATEREX.Avg
{
    public class AvgPlayer : MonoBehaviour
    {
        public static AvgPlayer instance;

        public PlayerData playerData;
        public bool autoStart;
        [SerializeField]
        private string autoStartProjectName = "AvgDemo";
        [SerializeField]
        private StoryTeller storyTeller;

        [SerializeField]
        private StoryData storyData;
        [SerializeField]
        private Button restartBtn;
        private Coroutine tellStoryCor;

        /// <summary>
        /// There is no backing field of its own: the value lives on storyTeller, so it can only be
        /// read or assigned while storyTeller is set.
        /// </summary>
        public Action onPlayToEnd
        {
            get => storyTeller.onPlayToEnd;
            set => storyTeller.onPlayToEnd = value;
        }

        void Start()
        {
            instance = this;
            restartBtn.onClick.AddListener(delegate { this.RestartStory(0); });
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            if (autoStart)
            {
                try
                {
                    AssetUtil.Init(autoStartProjectName, true);
                    Debug.Log(AssetUtil.BackgroundPath);
                    AssetUtil.LoadStoryData(out storyData);
                }
                catch (Exception e)
                {
                    // A failed load is only logged. RestartStory below still runs with whatever
                    // storyData already holds, such as the serialized value.
                    Debug.Log(e);
                }
                this.RestartStory(0);
            }
        }
        
        public void PlayStory(int index = 0)
        {
            AssetUtil.LoadStoryData(out storyData);
            this.RestartStory(index);
        }

        private void RestartStory(int index = 0)
        {
            // Only one story coroutine runs at a time: the previous one is stopped and the teller
            // reset before a new one starts.
            if (tellStoryCor != null)
            {
                StopCoroutine(tellStoryCor);
            }
            storyTeller.StopAll();
            // Each run replaces playerData with a fresh Clone() of originPlayerData. That same
            // object is handed to the coroutine, so this field shows the values of the run in
            // progress.
            playerData = storyData.originPlayerData.Clone();
            tellStoryCor = StartCoroutine(storyTeller.CorTellStory(storyData, index, playerData));
        }
    }
}
