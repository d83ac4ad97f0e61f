/*
 * Each Show opens the popup with an empty name field and replaces both buttons' listeners, so
 * callbacks from earlier calls are dropped. Confirm does nothing while the name is empty;
 * otherwise it hides the popup and only then passes the name to onConfirm.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DRATEREX.Avg
{
    public class CreateProjectPopupView : MonoBehaviour
    {
        [SerializeField] private InputField projectNameInput;
        [SerializeField] private Button confirmBtn;
        [SerializeField] private Button cancelBtn;

        public void Show(Action<string> onConfirm)
        {
            gameObject.SetActive(true);
            projectNameInput.text = "";
            confirmBtn.onClick.RemoveAllListeners();
            confirmBtn.onClick.AddListener(() =>
            {
                if (string.IsNullOrEmpty(projectNameInput.text))
                {
                    return;
                }
                Hide();
                onConfirm?.Invoke(projectNameInput.text);
            });
            cancelBtn.onClick.RemoveAllListeners();
            cancelBtn.onClick.AddListener(Hide);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
