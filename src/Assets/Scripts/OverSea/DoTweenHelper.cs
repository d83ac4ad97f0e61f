/*
 * Drives one DOTween tween on a single property of this object, chosen by tweenTarget: a rotation,
 * position or scale axis, a Graphic or CanvasGroup alpha, or a RectTransform position given as a
 * fraction of a rect size. PlayTween builds the tween from private getter and setter pairs, which
 * turn that property into a float or a Vector3 and back. RecordCurrent and Rewind use the same
 * pairs to save and restore a start value. OnEnable, OnDisable and OnDestroy start the tween,
 * rewind the property and kill the tween, and _tweener holds the current tween for StopTween and
 * SetTimeScale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DRATEREX.OverSea
{
    public class DoTweenHelper : MonoBehaviour, ITimeScaleControlable
    {
        public bool playOnEnable;
        public bool rewindOnDisable;
        /// <summary>
        /// Picks the DOTween call: To moves toward the target value, while Punch and Shake
        /// oscillate around the current value and always use the Vector3 getter and setter.
        /// </summary>
        public enum TweenFunc
        {
            To,
            Punch,
            Shake,
        }
        public TweenFunc tweenFunc;


        /// <summary>
        /// Unity saves enum fields by number, so these values matter to existing components: 10 is
        /// unused, GraphicAlpha is 11, CanvasGroupAlpha 12 and MoveAsideByParent 13.
        /// </summary>
        public enum TweenTarget
        {
            LocalEulerAngles,
            LocalPositionX,
            LocalPositionY,
            LocalPositionZ,
            LocalScaleX,
            LocalScaleY,
            LocalScaleZ,
            LocalScaleXY,
            LocalScaleXYZ,
            MoveAside,
            GraphicAlpha = 11,
            CanvasGroupAlpha,
            MoveAsideByParent
        }
        public TweenTarget tweenTarget;
       
        /// <summary>
        /// Saved by RecordCurrent and written back by Rewind; To does not use it and starts from
        /// whatever the getter reads.
        /// </summary>
        public float startFloatValue;
        /// <summary>
        /// End value for To on float targets, and also the strength passed to Shake.
        /// </summary>
        public float targetFloatValue;
        public float delay;

        /// <summary>
        /// Passed to SetLoops; 1 plays once, so loopType only matters above 1, and -1 repeats
        /// forever.
        /// </summary>
        public int loops = 1;
        public LoopType loopType = LoopType.Yoyo;

        /// <summary>
        /// Punch uses vibrato and elasticity; Shake uses vibrato, randomness, ignoreZAxis and
        /// fadeOut.
        /// </summary>
        public int vibrato = 10;
        public float elasticity = 1;
        public float randomness = 90;
        public bool ignoreZAxis = true;
        public bool fadeOut = true;

        public Vector3 startVectorValue;
        /// <summary>
        /// End value for To on the two MoveAside targets, and the punch vector for Punch.
        /// </summary>
        public Vector3 targetVectorValue;
        public Ease ease;
        public float duration;

        /// <summary>
        /// Most recent tween; the reference is kept after Kill, so a non-null value does not mean
        /// the tween is running.
        /// </summary>
        private Tweener _tweener;
        private Graphic cacheGraphic;
        private CanvasGroup cacheCanvasGroup;

        [ContextMenu("PlayTween")]
        public void PlayTween()
        {

            // Kills the previous tween first so two tweens never write the same property at once.
            StopTween();

            // Zero or negative duration snaps straight to the target with no delay, ease or loops,
            // and creates no new tween.
            if (duration<=0)
            {
                if (UseFloat())
                {
                    SetFloatValue(targetFloatValue);
                }
                else
                {
                    SetVectorValue(targetVectorValue);
                }
                return;
            }
            // UseFloat only matters for To; Punch and Shake go through GetVectorValue and
            // SetVectorValue for every target.
            if (tweenFunc==TweenFunc.To)
            {
                if (UseFloat())
                {
                    _tweener = DOTween.To(GetFloatValue, SetFloatValue, targetFloatValue, duration);
                }
                else
                {
                    _tweener = DOTween.To(GetVectorValue, SetVectorValue, targetVectorValue, duration);
                }
            }
            else if(tweenFunc==TweenFunc.Punch)
            {
                //Punch
                _tweener = DOTween.Punch(GetVectorValue, SetVectorValue, targetVectorValue, duration, vibrato, elasticity);
            }
            else if(tweenFunc==TweenFunc.Shake)
            {
                //Shake
                _tweener = DOTween.Shake(GetVectorValue, SetVectorValue, duration, targetFloatValue, vibrato, randomness, ignoreZAxis, fadeOut);
            }
            // Delay, ease and loops are applied right after creation, before DOTween's next update
            // starts the tween.
            _tweener.SetDelay(delay);
            _tweener.SetEase(ease);
            _tweener.SetLoops(loops, loopType);


        }
        [ContextMenu("RecordCurrent")]
        public void RecordCurrent()
        {
            // Reads through the same getter the tween uses, so the saved value is in the units
            // Rewind writes back, such as a MoveAside fraction rather than pixels.
            if (UseFloat())
            {
                startFloatValue = GetFloatValue();
            }
            else
            {
                startVectorValue = GetVectorValue();
            }
        }
        [ContextMenu("RewindAndPlay")]
        public void RewindAndPlay()
        {
            // Rewinding first makes To run from the recorded start value; PlayTween then kills the
            // old tween.
            Rewind();
            PlayTween();
        }

        [ContextMenu("Rewind")]
        public void Rewind()
        {
            // Only writes the start value; a running tween is not stopped and keeps setting the
            // property.
            if (UseFloat())
            {
                SetFloatValue(startFloatValue);
            }
            else
            {
                SetVectorValue(startVectorValue);
            }
        }

       
       

        public bool UseFloat()
        {
            // Only the two MoveAside targets need the vector pair; every other target, including
            // the grouped scales, tweens one float.
            if(tweenTarget==TweenTarget.MoveAside || tweenTarget == TweenTarget.MoveAsideByParent)
            {
                return false;
            }
            return true;
        }
        [ContextMenu("StopTween")]
        public void StopTween()
        {
            // Kill leaves the property at the value it has at that moment.
            _tweener?.Kill();
        }

        void OnEnable()
        {
            if (playOnEnable)
            {
                PlayTween();
            }
        }
        void OnDisable()
        {
            // Restores the recorded start value for the next enable; the tween itself is not
            // killed here.
            if (rewindOnDisable)
            {
                Rewind();
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void SetFloatValue(float value)
        {
            // Each branch copies the vector, changes components and assigns it back, because
            // Transform's vector properties return copies.
            if (tweenTarget==TweenTarget.LocalEulerAngles)
            {
                // Only the Z Euler angle is tweened; X and Y keep their current values.
                var r = transform.localEulerAngles;
                r.z = value;
                transform.localEulerAngles = r;
            }
            else if (tweenTarget == TweenTarget.LocalPositionX)
            {
                var r = transform.localPosition;
                r.x = value;
                transform.localPosition = r;

            }
            else if (tweenTarget == TweenTarget.LocalPositionY)
            {
                var r = transform.localPosition;
                r.y = value;
                transform.localPosition = r;
            }
            else if(tweenTarget == TweenTarget.LocalPositionZ)
            {
                var r = transform.localPosition;
                r.z = value;
                transform.localPosition = r;


            }
            else if (tweenTarget == TweenTarget.LocalScaleX)
            {
                var scale = transform.localScale;
                scale.x = value;
                transform.localScale = scale;
            }
            else if (tweenTarget == TweenTarget.LocalScaleY)
            {
                var scale = transform.localScale;
                scale.y = value;
                transform.localScale = scale;
            }
            else if (tweenTarget == TweenTarget.LocalScaleZ)
            {
                var scale = transform.localScale;
                scale.z = value;
                transform.localScale = scale;
            }
            else if (tweenTarget == TweenTarget.LocalScaleXY)
            {
                // Grouped scale targets write the one float to several axes: 1.5 gives scale (1.5,
                // 1.5, z) here.
                var scale = transform.localScale;
                scale.x = value;
                scale.y = value;
                transform.localScale = scale;
            }
            else if (tweenTarget == TweenTarget.LocalScaleXYZ)
            {
                var scale = transform.localScale;
                scale.x = value;
                scale.y = value;
                scale.z = value;
                transform.localScale = scale;
            }
            else if (tweenTarget == TweenTarget.GraphicAlpha)
            {
                // Looks up the Graphic once and reuses it; it must be on this same GameObject.
                if(cacheGraphic==null)
                {
                    cacheGraphic = GetComponent<Graphic>();

                }

                var color = cacheGraphic.color;
                color.a = value;
                cacheGraphic.color = color;
            }
            else if (tweenTarget == TweenTarget.CanvasGroupAlpha)
            {
                if (cacheCanvasGroup == null)
                {
                    // Same lazy lookup as for the Graphic; needs a CanvasGroup on this GameObject.
                    cacheCanvasGroup = GetComponent<CanvasGroup>();

                }

                cacheCanvasGroup.alpha = value;
            }
           

            
        }

      

        private float GetFloatValue()
        {
            // Mirrors SetFloatValue; targets without a branch return 0.
            if (tweenTarget == TweenTarget.LocalEulerAngles)
            {
                return transform.localEulerAngles.z;
            }
            else if(tweenTarget == TweenTarget.LocalPositionX)
            {
                return transform.localPosition.x;

            }
            else if (tweenTarget == TweenTarget.LocalPositionY)
            {
                return transform.localPosition.y;
            }
            else if(tweenTarget == TweenTarget.LocalPositionZ)
            {
                return transform.localPosition.z;
            }
            else if (tweenTarget == TweenTarget.LocalScaleX)
            {
                return transform.localScale.x;
            }
            else if (tweenTarget == TweenTarget.LocalScaleY)
            {
                return transform.localScale.y;
            }
            else if (tweenTarget == TweenTarget.LocalScaleZ)
            {
                return transform.localScale.z;
            }
            else if (tweenTarget == TweenTarget.LocalScaleXY)
            {
                // Grouped scale targets report X, which SetFloatValue writes to every grouped
                // axis.
                return transform.localScale.x;
            }
            else if (tweenTarget == TweenTarget.LocalScaleXYZ)
            {
                return transform.localScale.x;
            }
            else if (tweenTarget == TweenTarget.GraphicAlpha)
            {
                if (cacheGraphic == null)
                {
                    cacheGraphic = GetComponent<Graphic>();

                }

                return cacheGraphic.color.a;
            }
            else if (tweenTarget == TweenTarget.CanvasGroupAlpha)
            {
                if (cacheCanvasGroup == null)
                {
                    cacheCanvasGroup = GetComponent<CanvasGroup>();

                }

               return cacheCanvasGroup.alpha;
            }
            return 0;
        }
        private void SetVectorValue(Vector3 value)
        {
            // Alpha targets have no branch here, so vector values from Punch or Shake do not
            // change them.
            if (tweenTarget == TweenTarget.MoveAside)
            {
                // The vector is a fraction of this rect's own size: width 200, height 100 and
                // value (1, -0.5) give anchoredPosition (200, -50). Needs a RectTransform.
                var trans = transform as RectTransform;
                trans.anchoredPosition = new Vector2(trans.rect.width * value.x, trans.rect.height * value.y);
            }else if (tweenTarget == TweenTarget.MoveAsideByParent)
            {
                var trans = transform as RectTransform;
                var parentTrans = transform.parent as RectTransform;

                // Value is a fraction of the parent rect from its lower-left corner; subtracting
                // the anchor centre times the parent size turns it into an offset from the
                // anchors. Parent 400 by 300, anchors (0.5, 0.5), value (1, 0.5): (400, 150) -
                // (200, 150) = (200, 0).
                trans.anchoredPosition = new Vector2(parentTrans.rect.width * value.x, parentTrans.rect.height * value.y) - (trans.anchorMin+trans.anchorMax)/2*parentTrans.rect.size;

            }
            else if(tweenTarget==TweenTarget.LocalScaleX)
            {
                SetFloatValue(value.x);
            }
            else if(tweenTarget == TweenTarget.LocalScaleY)
            {
                SetFloatValue(value.y);
            }
            else if(tweenTarget == TweenTarget.LocalScaleZ)
            {
                SetFloatValue(value.z);
            }
            else if(tweenTarget == TweenTarget.LocalScaleXY)
            {
                // Keeps the current Z so only X and Y follow the vector.
                value.z = transform.localScale.z;
                transform.localScale =value;
               
            }
            else if(tweenTarget == TweenTarget.LocalScaleXYZ)
            {
                transform.localScale = value;
               

            }
            else if( tweenTarget == TweenTarget.LocalPositionX)
            {
                SetFloatValue(value.x);


            }
            else if (tweenTarget == TweenTarget.LocalPositionY)
            {
                SetFloatValue(value.y);
            }
            else if(tweenTarget == TweenTarget.LocalPositionZ)
            {
                SetFloatValue(value.z);
            }
            else if(tweenTarget == TweenTarget.LocalEulerAngles)
            {

                // Only Z is applied, while GetVectorValue returns all three angles.
                SetFloatValue(value.z);
            }

        }
        /// <summary>
        /// Inverse of SetVectorValue; single-axis targets place their float in the matching
        /// component and leave the rest at 0, which SetVectorValue ignores.
        /// </summary>
        private Vector3 GetVectorValue()
        {
            if (tweenTarget == TweenTarget.MoveAside)
            {
                var trans = transform as RectTransform;
                var value = trans.anchoredPosition;
                // Divides by the rect size to undo the scaling in SetVectorValue.
                return new Vector3(value.x / trans.rect.width, value.y / trans.rect.height);
            }
            else if(tweenTarget == TweenTarget.MoveAsideByParent)
            {
                var trans = transform as RectTransform;
                var parentTrans = transform.parent as RectTransform;
                
                // Adds the anchor centre back to give the parent fraction SetVectorValue expects,
                // so the two round-trip for point anchors.
                var value = (trans.anchorMin + trans.anchorMax)/2 * parentTrans.rect.size + trans.anchoredPosition;
                return new Vector3(value.x / parentTrans.rect.width, value.y / parentTrans.rect.height);
            }
            else if (tweenTarget == TweenTarget.LocalScaleX)
            {
                return new Vector3(GetFloatValue(), 0, 0);
            }
            else if (tweenTarget == TweenTarget.LocalScaleY)
            {
                return new Vector3(0, GetFloatValue(), 0);
            }
            else if (tweenTarget == TweenTarget.LocalScaleZ)
            {
                return new Vector3(0, 0, GetFloatValue());
            }
            else if (tweenTarget == TweenTarget.LocalScaleXY)
            {
                return transform.localScale;
            }
            else if (tweenTarget == TweenTarget.LocalScaleXYZ)
            {
                return transform.localScale;

            }
            else if (tweenTarget == TweenTarget.LocalPositionX)
            {
                return new Vector3(GetFloatValue(), 0, 0);

            }
            else if(tweenTarget == TweenTarget.LocalPositionY)
            {
                return new Vector3(0, GetFloatValue(), 0);
            }
            else if(tweenTarget == TweenTarget.LocalPositionZ) {
                return new Vector3(0, 0, GetFloatValue());
            }
            if (tweenTarget == TweenTarget.LocalEulerAngles)
            {
                return transform.localEulerAngles;
            }
            return Vector3.zero;
        }

        private void OnDestroy()
        {
            // The tween is not linked to this GameObject, so killing it here stops its setter from
            // running on a destroyed transform.
            _tweener?.Kill();
        }

        public void SetTimeScale(float timeScale)
        {
            // Changes only the current tween; PlayTween makes a new one at the default time scale,
            // so this must be called again after replaying.
            if(_tweener!=null)
            {
                _tweener.timeScale = timeScale;
            }
        }
    }
}
