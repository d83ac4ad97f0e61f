/*
 * Lets each listed button start a story directly: the button's GameObject name is passed to
 * AssetUtil.Init, then AvgPlayer.PlayStory runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class GameSwitch : MonoBehaviour
    {
        [SerializeField]
        private List<Button> btnList;
        
        
        [SerializeField]
        private AvgPlayer avgPlayer;

        private void Start()
        {
            for (int i = 0; i < btnList.Count; i++)
            {
                // Copied into a per-iteration local so each lambda captures its own button rather
                // than the shared loop index.
                Button btn = btnList[i];
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    AssetUtil.Init(btn.name);
                    avgPlayer.PlayStory();
                });
            }
        }
    }

}
