/*
 * Cuts target's text to maxLength characters, counting the ellipsis: with maxLength 20, a
 * 25-character text keeps its first 19 characters and then "…".
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.MiniGame
{
    /// <summary>
    /// 文本过长时截断，以"…"结尾
    /// </summary>
    public class TextTrim : MonoBehaviour
    {
        public Text target;
        [SerializeField]
        private int maxLength = 20;

        public void TrimSelf()
        {
            if (target.text != null && target.text.Length > maxLength)
            {
                target.text = target.text.Substring(0, maxLength - 1) + "…";
            }
        }
    }
}
