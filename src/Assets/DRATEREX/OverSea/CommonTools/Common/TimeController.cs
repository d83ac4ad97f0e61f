/*
 * Pushes one time scale to everything registered with it: the TweenerHolder on the same
 * GameObject, which is found or added on first use, ITimeScaleControlable scripts, Spine
 * SkeletonGraphic timeScale, particle simulationSpeed, and child TimeControllers, which pass it on
 * to their own targets. The push happens only when timeScale is assigned, so targets registered
 * later keep their own speed until the next assignment.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DRATEREX.OverSea
{
    public class TimeController : MonoBehaviour
    {
        [SerializeField]
        private List<MonoBehaviour> timeControllerTargetList = new List<MonoBehaviour>(); // 记录会受到TimeScale影响的脚本对象
        [SerializeField]
        private List<SkeletonGraphic> skeletonGraphicList = new List<SkeletonGraphic>();
        [SerializeField]
        private List<ParticleSystem> particleSystemList = new List<ParticleSystem>();
        [SerializeField]
        private List<TimeController> childrenList = new List<TimeController>();
        TweenerHolder _tweenerHolder;
        private float _timeScale = 1;
        public float timeScale
        {
            get
            {
                return _timeScale;
            }
            set
            {
                // Assigning a value, even the current one, pushes it to every target again. Child
                // links must not form a cycle, because each child's setter recurses into its own
                // children.
                _timeScale = value;
                RefreshTimeScale();
            }
        }

        private TweenerHolder tweenerHolder
        {
            get
            {
                if (_tweenerHolder == null)
                {
                    _tweenerHolder = GetComponent<TweenerHolder>();
                    if (_tweenerHolder == null)
                    {
                        _tweenerHolder = gameObject.AddComponent<TweenerHolder>();
                    }
                }
                return _tweenerHolder;
            }
        }

        public void RecordTimeControl(ITimeScaleControlable target)
        {
            if (target == null) return;
            // Stored as MonoBehaviour so the list can be serialized; RefreshTimeScale casts each
            // entry back and skips any that don't implement ITimeScaleControlable.
            if (!timeControllerTargetList.Contains(target as MonoBehaviour))
            {
                timeControllerTargetList.Add(target as MonoBehaviour);
            }
        }

        public void RecordTimeControl(SkeletonGraphic target)
        {
            if (target == null) return;
            if (!skeletonGraphicList.Contains(target))
            {
                skeletonGraphicList.Add(target);
            }
        }

        public void RecordTimeControl(ParticleSystem target)
        {
            if (target == null) return;
            if (!particleSystemList.Contains(target))
            {
                particleSystemList.Add(target);
            }
        }

        public void RecordTimeControl(TimeController target)
        {
            if (target == null) return;
            if (!childrenList.Contains(target))
            {
                childrenList.Add(target);
            }
        }

        private void RefreshTimeScale()
        {
            tweenerHolder.SetTimeScale(timeScale);
            foreach (MonoBehaviour tar in timeControllerTargetList)
            {
                ITimeScaleControlable controlable = tar as ITimeScaleControlable;
                if (controlable != null)
                {
                    controlable.SetTimeScale(timeScale);
                }
            }
            // The null checks skip targets destroyed since they were registered, because Unity's
            // overloaded == treats destroyed objects as null.
            skeletonGraphicList.ForEach((tar) =>
            {
                if (tar != null)
                {
                    tar.timeScale = timeScale;
                }
            });
            particleSystemList.ForEach((tar) =>
            {
                if (tar != null)
                {
                    // MainModule is a value-type accessor, but writing through this copy still
                    // changes the particle system.
                    ParticleSystem.MainModule main = tar.main;
                    main.simulationSpeed = timeScale;
                }
            });
            childrenList.ForEach((tar) =>
            {
                if (tar != null)
                {
                    tar.timeScale = timeScale;
                }
            });
        }

        public IEnumerator Wait(float time)
        {
            while (time > 0)
            {
                // The countdown is scaled by both Time.deltaTime and timeScale, read fresh each
                // frame. Example: a time of 1 at timeScale 0.5 takes about 2 seconds, and at
                // timeScale 0 it never finishes.
                time -= Time.deltaTime * timeScale;
                yield return null;
            }
        }
    }
}
