/*
 * Scales Unity's immediate-mode GUI skin to the screen height, once per run unless force is
 * passed. Text is one twentieth of the height, rounded up, and rows are one eighth. Example: at
 * 1080 pixels, fonts are 54 and buttons, labels, fields and toggles are 135 high.
 */
using UnityEngine;

namespace DRATEREX.MiniGame
{
    /// <summary>  
    /// GUI工具
    /// </summary>
    public static class GUIUtil
    {
        private static bool hasInitSkin;

        /// <summary>  
        /// 初始化GUI
        /// </summary>
        public static void InitGUI(bool force = false)
        {
            // GUI.skin may only be used inside OnGUI, so call this from there, and pass force
            // after a resolution change to rescale.
            if (hasInitSkin && !force) return;
            hasInitSkin = true;
            int size = Mathf.CeilToInt(Screen.height / 20f);
            float height = GUI.skin.label.fixedHeight = Screen.height / 8f;
            // Button
            GUI.skin.button.fontSize = size;
            GUI.skin.button.fixedHeight = height;
            // TextArea
            GUI.skin.textArea.fontSize = size;
            //Label
            GUI.skin.label.fontSize = size;
            GUI.skin.label.fixedHeight = height;
            // TextField
            GUI.skin.textField.fontSize = size;
            GUI.skin.textField.fixedHeight = height;
            // Slider
            GUI.skin.horizontalSlider.fixedHeight = Screen.height / 20f;
            GUI.skin.horizontalSliderThumb.fixedHeight = Screen.height / 20f;
            GUI.skin.verticalScrollbar.fixedWidth = Screen.height / 20f;
            GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.height / 20f;
            GUI.skin.horizontalScrollbar.fixedHeight = Screen.height / 20f;
            GUI.skin.horizontalScrollbarThumb.fixedHeight = Screen.height / 20f;
            // Toggle
            GUI.skin.toggle.fixedHeight = height;
            GUI.skin.toggle.fontSize = size;
        }
    }
}
