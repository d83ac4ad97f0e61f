/*
 * Provides one key/value row of player data, numeric or text as data.isFloat says. SetData fills
 * the fields, switches the value field's content type to match, and rebinds the listeners. Edits
 * go only into the PlayerDataEditData wrapper; PlayerDataEditPanel copies them into the
 * dictionaries when it closes.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class PlayerDataEditItem : MonoBehaviour
    {
        [SerializeField]
        private InputField keyInput;
        [SerializeField]
        private InputField valueInput;
        [SerializeField]
        private Button deleteBtn;


        private PlayerDataEditData data;

        public void SetData(PlayerDataEditData _data)
        {
            data = _data;
            keyInput.text = data.key;
            keyInput.onEndEdit.RemoveAllListeners();
            keyInput.onEndEdit.AddListener(OnEndEditKey);
            if (data.isFloat)
            {
                valueInput.contentType = InputField.ContentType.DecimalNumber;
                // Invariant culture keeps the decimal point as '.', matching the parse in
                // OnEndEditValue.
                valueInput.text = data.floatValue.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                valueInput.contentType = InputField.ContentType.Standard;
                valueInput.text = data.strValue;
            }
            valueInput.onEndEdit.RemoveAllListeners();
            valueInput.onEndEdit.AddListener(OnEndEditValue);
            deleteBtn.onClick.RemoveAllListeners();
            deleteBtn.onClick.AddListener(delegate { data.onClickDelete?.Invoke(data); });
        }

        private void OnEndEditKey(string value)
        {
            data.key = value;
        }

        private void OnEndEditValue(string value)
        {
            if (data.isFloat)
            {
                // An entry that doesn't parse keeps the previous value, and the field is reset to
                // it. For example, '2.5' stores 2.5, while '1,5' fails because NumberStyles.Float
                // allows no group separator, so the old value is shown again.
                if (float.TryParse(valueInput.text, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatValue))
                {
                    data.floatValue = floatValue;
                }
                valueInput.text = data.floatValue.ToString(CultureInfo.InvariantCulture);
                return;
            }
            data.strValue = valueInput.text;
        }
    }

    public class PlayerDataEditData
    {
        public int index;
        public bool isFloat;
        public string key;
        public float floatValue;
        public string strValue;
        public System.Action<PlayerDataEditData> onClickDelete;
    }
}
