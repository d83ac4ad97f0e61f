/*
 * Fills one option slot with its caption and with an image loaded through AssetUtil.LoadBackground
 * from the option's imagePath.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class OptionRenderer : MonoBehaviour, IOptionRenderer
    {
        [SerializeField]
        private Text optionText;
        [SerializeField]
        private AspectCutImage optionImage;

        public void SetData(OptionData data)
        {
            optionText.text = data.text;
            optionImage.SetData(AssetUtil.LoadBackground(data.imagePath));
        }
    }

}
