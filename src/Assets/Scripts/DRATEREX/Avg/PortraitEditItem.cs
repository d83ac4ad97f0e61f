/*
 * Edits one PortraitData: a portrait picked from disk and a mirror flag. Init binds the select,
 * delete and reverse handlers without clearing old ones, so ResetData, which unbinds them and
 * drops data, has to run between uses. The handlers also return early when data is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class PortraitEditItem : MonoBehaviour
    {
        public PortraitData data;
        public AspectCutImage portrait;
        public Button selectBtn;
        public Button deleteBtn;
        public Toggle reverseToggle;

        private void RefreshView()
        {
            if (data == null)
            {
                return;
            }
            reverseToggle.isOn = data.reverse;
            portrait.SetData(AssetUtil.LoadPortrait(data.path));
            // Mirroring sets the x scale to -1, flipping the image around its pivot.
            portrait.rectTransform.localScale = new Vector3(data.reverse ? -1 : 1, 1, 1);
        }

        public void ResetData()
        {
            data = null;
            selectBtn.onClick.RemoveAllListeners();
            deleteBtn.onClick.RemoveAllListeners();
            reverseToggle.onValueChanged.RemoveAllListeners();
        }

        public void Init(PortraitData _data)
        {
            data = _data;
            selectBtn.onClick.AddListener(OnClickSelect);
            deleteBtn.onClick.AddListener(OnClickDelete);
            reverseToggle.onValueChanged.AddListener(OnReverseValue);
            RefreshView();
        }

        private void OnReverseValue(bool flag)
        {
            if (data == null)
            {
                return;
            }
            data.reverse = reverseToggle.isOn;
            RefreshView();
        }

        private void OnClickDelete()
        {
            if (data == null)
            {
                return;
            }
            // Delete clears the path rather than removing the PortraitData, so the entry stays in
            // place with an empty path.
            data.path = "";
            RefreshView();
        }

        private void OnClickSelect()
        {
            if (data == null)
            {
                return;
            }
            // Portraits come from AssetUtil.RolePath. The returned texture is not used directly;
            // RefreshView reloads the image from the stored path.
            AssetUtil.OpenFileAndSelectPic(AssetUtil.RolePath,
                (isSuc, texture2D, path) =>
                {
                    if (!isSuc)
                    {
                        return;
                    }
                    data.path = path;
                    Debug.Log(data.path);
                    RefreshView();
                },
                "选择立绘");
        }
    }
}
