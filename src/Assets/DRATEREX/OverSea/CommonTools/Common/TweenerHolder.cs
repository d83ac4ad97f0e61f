/*
 * Keeps a per-object list of tweens so they can be killed together or rescaled in time together.
 * TweenerDestroyHelper adds the holder component on the first Record. When the object is
 * destroyed, the holder kills the tweens it still has, without completing them.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DRATEREX.OverSea
{
    /// <summary>
    /// 记录节点上的Tween，节点销毁时一起杀掉
    /// </summary>
    public class TweenerHolder : MonoBehaviour
    {
        private List<Tween> tweenList = new List<Tween>();
        private float timeScale = 1;

        public void Record(Tween tween)
        {
            // Pruning finished tweens on each Record keeps the list from growing with dead
            // entries.
            tweenList.RemoveAll(t => !t.IsActive());
            // A newly recorded tween takes the holder's current time scale.
            tween.timeScale = timeScale;
            tweenList.Add(tween);
        }

        public void KillTween(bool complete)
        {
            List<Tween> list = tweenList;
            // The list is swapped out before killing, so tweens recorded from a completion
            // callback (when complete is true) go into the new list and are not killed.
            tweenList = new List<Tween>();
            foreach (Tween tween in list)
            {
                tween.Kill(complete);
            }
        }

        public void SetTimeScale(float _timeScale)
        {
            timeScale = _timeScale;
            foreach (Tween tween in tweenList)
            {
                tween.timeScale = timeScale;
            }
        }

        private void OnDestroy()
        {
            KillTween(false);
        }
    }

    public static class TweenerDestroyHelper
    {
        public static void Record(GameObject gameObject, Tween tween)
        {
            if (tween == null)
            {
                return;
            }
            TweenerHolder holder = gameObject.GetComponent<TweenerHolder>();
            if (holder == null)
            {
                holder = gameObject.AddComponent<TweenerHolder>();
            }
            holder.Record(tween);
        }

        public static void KillTween(GameObject gameObject, bool complete = false)
        {
            // With no holder, nothing was ever recorded, so there is nothing to kill.
            TweenerHolder holder = gameObject.GetComponent<TweenerHolder>();
            if (holder != null)
            {
                holder.KillTween(complete);
            }
        }
    }
}
