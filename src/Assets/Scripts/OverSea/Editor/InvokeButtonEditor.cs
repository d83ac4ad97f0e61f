/*
 * Draws the default inspector for every MonoBehaviour, subclasses included, then passes the target
 * to InvokeButtonAttribute.GUILayout to draw below it.
 */
using UnityEditor;
using UnityEngine;

namespace DRATEREX.OverSea
{
    /// <summary>
    /// 在默认Inspector下面显示[InvokeButton]方法的按钮
    /// </summary>
    [CustomEditor(typeof(MonoBehaviour), true)]
    public class InvokeButtonEditor : Editor
    {
        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();
            InvokeButtonAttribute.GUILayout(target);
        }
    }
}
