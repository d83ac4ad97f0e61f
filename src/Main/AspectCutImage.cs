/*
 * Shows a texture in a RawImage cropped to the box's aspect ratio by narrowing uvRect around the
 * centre.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    /// <summary>
    /// 按图片框的宽高比裁切显示图片
    /// </summary>
    public class AspectCutImage : MonoBehaviour
    {
        public RawImage Target;

        public RectTransform rectTransform => transform as RectTransform;

        public void SetData(Texture2D texture)
        {
            //换图时释放上一张加载的图
            if (Target.texture != texture)
            {
                Destroy(Target.texture);
            }
            Target.texture = texture;
            // uvRect is reset first, so a null or empty texture is shown uncropped.
            Target.uvRect = new Rect(0, 0, 1, 1);
            if (texture == null || texture.width <= 0 || texture.height <= 0)
            {
                return;
            }
            Rect rect = ((RectTransform)Target.transform).rect;
            // scale is the box aspect divided by the texture aspect. For example, a 200×100 box
            // (2) with a 400×400 texture (1) gives scale 2, so uvRect is (0, 0.25, 1, 0.5), the
            // middle half of the rows; below 1, columns are cropped instead.
            float scale = rect.width / rect.height / ((float)texture.width / texture.height);
            if (scale < 1)
            {
                Target.uvRect = new Rect((1 - scale) / 2, 0, scale, 1);
            }
            else
            {
                Target.uvRect = new Rect(0, (1 - 1 / scale) / 2, 1, 1 / scale);
            }
        }
    }
}
