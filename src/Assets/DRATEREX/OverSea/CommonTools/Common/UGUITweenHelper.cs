/*
 * Rewind snaps target back onto startPos, copying its world position, rotation and scale and,
 * through CopyTransform, its RectTransform layout.
 */
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.OverSea
{
    public class UGUITweenHelper : MonoBehaviour
    {
        [SerializeField]
        private RectTransform target;
        [SerializeField]
        private RectTransform startPos;
        [SerializeField]
        private RectTransform endPos;

        public void Rewind()
        {
            target.CopyTransform(startPos);
        }
    }
}
