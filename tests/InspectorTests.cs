/*
 * Checks that the invoke-button inspector runs a component's method only when that method's button
 * is pressed, using a chapter info displayer whose background starts half faded.
 */
using AvgHost;
using DRATEREX.Avg;
using DRATEREX.OverSea;
using UnityEngine;
using Xunit;

namespace Avg.Tests
{
    public class InspectorTests : SceneTest
    {
        [Fact]
        public void C8TheInspectorButtonRunsItsInvokeButtonMethodAndNoOther()
        {
            var displayer = (ChapterInfoDisplayer)Scene.Create(typeof(ChapterInfoDisplayer), "info", null);
            var group = Starts.Get<CanvasGroup>(displayer, "backgroundCanvasGroup");
            group.alpha = 0.5f;
            var editor = new InvokeButtonEditor { target = displayer };

            // A pass with no button pressed must leave the alpha at 0.5, so drawing the inspector
            // by itself runs nothing.
            editor.OnInspectorGUI();
            Assert.Equal(0.5f, group.alpha);
            // Only "ShowNow" is reported as pressed, and it is cleared again so later passes press
            // nothing.
            GUILayout.pressed = "ShowNow";
            editor.OnInspectorGUI();
            GUILayout.pressed = null;
            Scene.Run(1);
            Assert.Equal(1f, group.alpha);
            Assert.Equal(1f, Starts.Get<UnityEngine.UI.Text>(displayer, "locationName").color.a);
        }
    }
}
