// Stand-in for Spine's runtime (Spine.Unity): a skeleton's time scale only; no animation is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public float timeScale = 1;
    }
}
