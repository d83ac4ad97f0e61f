/*
 * Holds the BackgroundData last passed to ShowBackgroundData without displaying anything.
 */
using UnityEngine;

namespace DRATEREX.Avg
{
    public class DetailWindow : MonoBehaviour
    {
        [SerializeField] private GameObject backgroundView;

        private BackgroundData backgroundData;

        public void ShowBackgroundData(BackgroundData _backgroundData)
        {
            this.backgroundData = _backgroundData;
        }
    }
}
