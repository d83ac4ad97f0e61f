using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AvgHost;
using DG.Tweening;
using DRATEREX.Avg;
using DRATEREX.MiniGame;
using DRATEREX.OverSea;
using Newtonsoft.Json.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DRATEREX.OverSea.DoTweenHelper;

namespace Avg.Tests
{
    public class ComponentTests : SceneTest
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
        private readonly AudioClip clip = AudioClip.Create("hit", 44100, 1, 44100, false);
        private readonly Button runner;
        private bool done;

        public ComponentTests()
        {
            runner = new GameObject("runner").AddComponent<Button>();
        }

        private static AudioSource Source(SoundPlayer player, string name)
        {
            return Starts.Get<AudioSource>(player, "audioSource_" + name);
        }

        private void Start(IEnumerator routine)
        {
            done = false;
            runner.StartCoroutine(Then(routine));
        }

        private IEnumerator Then(IEnumerator routine)
        {
            yield return routine;
            done = true;
        }

        private static RectTransform Rect()
        {
            return (RectTransform)new GameObject("rect").transform;
        }

        [Fact]
        public void SoundPlayerPlaysOneShotsAndWaitsTheClip()
        {
            var player = Scene.Load<SoundPlayer>();
            AudioSource effect = Source(player, "one_shot"), voice = Source(player, "one_shot_voice");
            player.PlaySound(clip, false);
            Assert.True(voice.isPlaying && !effect.isPlaying);
            Start(player.CorPlaySound(clip));
            Assert.True(effect.isPlaying);
            Scene.Run(0.9f);
            Assert.False(done);
            Scene.Run(0.2f);
            Assert.True(done);
            player.StopSound();
            Assert.False(effect.isPlaying || voice.isPlaying);
        }

        [Fact]
        public void SoundPlayerStopsTracedSoundsAndAll()
        {
            var player = Scene.Load<SoundPlayer>();
            SoundData sound = player.PlayTraceableSound(clip, true);
            AudioSource copy = player.PlayTraceableSound(clip, false).audioSource;
            Assert.True(sound.audioSource.isPlaying && sound.audioSource.loop && sound.audioSource.clip == clip);
            player.StopTraceableSound(sound);
            Scene.Step();
            Assert.True(sound.audioSource == null && copy != null);

            player.PlayBgm(clip);
            player.StartCoroutine(Then(player.CorPlaySound(clip)));
            player.StopAll();
            Scene.Run(2);
            Assert.False(Source(player, "bgm").isPlaying || Source(player, "one_shot").isPlaying || done);
            Assert.True(copy == null);
        }

        [Fact]
        public void SoundPlayerPausesResumesStopsAndMutes()
        {
            var player = Scene.Load<SoundPlayer>();
            AudioSource bgm = Source(player, "bgm");
            player.PlayBgm(clip);
            player.PauseBgm();
            Assert.False(bgm.isPlaying);
            player.ResumeBgm();
            Assert.True(bgm.isPlaying);
            player.StopBgm();
            player.ResumeBgm();
            Assert.False(bgm.isPlaying || bgm.clip != null);

            AudioSource playing = player.PlayTraceableSound(clip, true).audioSource;
            player.SetMuteBgmAndEffectSound(true);
            Assert.True(bgm.mute && Source(player, "one_shot").mute && playing.mute && player.PlayTraceableSound(clip, false).audioSource.mute);
        }

        [Fact]
        public void TimeControllerScalesTweensAndTargets()
        {
            var controller = Scene.Load<TimeController>();
            float a = 0, b = 0;
            TweenerDestroyHelper.Record(controller.gameObject, DOTween.To(() => a, v => a = v, 1, 1));
            DoTweenHelper helper = Helper(TweenFunc.To, TweenTarget.LocalPositionX, 100);
            helper.PlayTween();
            GameObject go = runner.gameObject;
            var (skeleton, particles, child) = (go.AddComponent<SkeletonGraphic>(), go.AddComponent<ParticleSystem>(), go.AddComponent<TimeController>());
            controller.RecordTimeControl(helper);
            controller.RecordTimeControl(skeleton);
            controller.RecordTimeControl(particles);
            controller.RecordTimeControl(child);

            controller.timeScale = 0.5f;
            TweenerDestroyHelper.Record(controller.gameObject, DOTween.To(() => b, v => b = v, 1, 1));
            Scene.Run(1);
            Assert.Equal((0.5f, 0.5f, 50f), (MathF.Round(a, 1), MathF.Round(b, 1), MathF.Round(helper.transform.localPosition.x)));
            Assert.Equal((0.5f, 0.5f, 0.5f), (skeleton.timeScale, particles.main.simulationSpeed, child.timeScale));
        }

        [Fact]
        public void TimeControllerWaitLastsTheScaledTime()
        {
            var controller = Scene.Load<TimeController>();
            Time.timeScale = 0.5f;
            controller.timeScale = 0.5f;
            Start(controller.Wait(1));
            Scene.Run(3.9f);
            Assert.False(done);
            Scene.Run(0.2f);
            Assert.True(done);
        }

        private static DoTweenHelper Helper(TweenFunc func, TweenTarget target, float value = 0, Vector3 vector = default)
        {
            var helper = Scene.Load<DoTweenHelper>();
            (helper.tweenFunc, helper.tweenTarget, helper.targetFloatValue, helper.targetVectorValue, helper.duration) = (func, target, value, vector, 1);
            return helper;
        }

        [Fact]
        public void DoTweenHelperToWithDelayAndLoopsUntilStopped()
        {
            DoTweenHelper helper = Helper(TweenFunc.To, TweenTarget.LocalPositionX, 10);
            (helper.delay, helper.loops) = (0.5f, 2);
            helper.PlayTween();
            Scene.Run(0.4f);
            Assert.Equal(0, helper.transform.localPosition.x);
            Scene.Run(1.1f);
            Assert.Equal(10, helper.transform.localPosition.x, 0.2f);
            Scene.Run(0.5f);
            helper.StopTween();
            Scene.Run(1);
            Assert.Equal(5, helper.transform.localPosition.x, 0.2f);
        }

        [Fact]
        public void DoTweenHelperPunchAndShakeSettle()
        {
            DoTweenHelper punch = Helper(TweenFunc.Punch, TweenTarget.LocalScaleXY, 0, new Vector3(1, 1, 0));
            punch.PlayTween();
            DoTweenHelper shake = Helper(TweenFunc.Shake, TweenTarget.MoveAside, 0.5f);
            shake.PlayTween();
            var rect = (RectTransform)shake.transform;

            Scene.Run(0.05f);
            Assert.True(punch.transform.localScale.y > 1.5f);
            Assert.NotEqual(Vector2.zero, rect.anchoredPosition);
            Scene.Run(1);
            Assert.Equal((Vector3.one, Vector2.zero), (punch.transform.localScale, rect.anchoredPosition));
        }

        [Fact]
        public void DoTweenHelperRewindsOnDisableAndPlaysOnEnable()
        {
            DoTweenHelper helper = Helper(TweenFunc.To, TweenTarget.MoveAside, 0, new Vector3(1, 0, 0));
            helper.playOnEnable = helper.rewindOnDisable = true;
            var rect = (RectTransform)helper.transform;
            rect.anchoredPosition = new Vector2(50, 0);
            helper.RecordCurrent();
            rect.anchoredPosition = new Vector2(-30, 10);

            helper.gameObject.SetActive(false);
            Assert.Equal(new Vector2(50, 0), rect.anchoredPosition);
            helper.gameObject.SetActive(true);
            Scene.Run(1.1f);
            Assert.Equal(new Vector2(100, 0), rect.anchoredPosition);
        }

        [Fact]
        public void UGUITweenHelperRewindCopiesStartPos()
        {
            var helper = Scene.Load<UGUITweenHelper>();
            var start = Starts.Get<RectTransform>(helper, "startPos");
            var target = Starts.Get<RectTransform>(helper, "target");
            start.localPosition = start.localEulerAngles = new Vector3(5, 6, 7);
            start.sizeDelta = new Vector2(50, 60);
            helper.Rewind();
            Assert.Equal((start.position, start.localEulerAngles, start.sizeDelta), (target.position, target.localEulerAngles, target.sizeDelta));
        }

        [Fact]
        public void MoveAsideByOwnSizeOrParent()
        {
            RectTransform parent = Rect();
            parent.sizeDelta = new Vector2(400, 200);
            RectTransform rect = Rect();
            rect.SetParent(parent);
            Assert.NotNull(rect.MoveAside(Vector2.right, 1));
            Scene.Run(1.1f);
            Assert.Equal(new Vector2(100, 0), rect.anchoredPosition);
            Assert.Null(rect.MoveAside(null, 1, 0, byParent: true));
            Assert.Equal(new Vector2(100, 100), rect.anchoredPosition);
            Assert.Equal(new Vector2(0.75f, 1), rect.GetMoveAsidePosInParent());
        }

        [Fact]
        public void DOSizeAndDOPunchBubbleScale()
        {
            RectTransform rect = Rect();
            rect.DOSize(new Vector2(300, 50), 1);
            rect.DOPunchBubbleScale(new Vector3(0.5f, 0, 0), 1);
            Scene.Run(0.05f);
            Assert.True(rect.localScale.x > 1.2f);
            Assert.Equal(1, rect.localScale.x * rect.localScale.y, 0.001f);
            Scene.Run(1);
            Assert.Equal((new Vector2(300, 50), Vector3.one), (rect.sizeDelta, rect.localScale));
        }

        [Fact]
        public void CopyTransformSkipsRotationAndScale()
        {
            RectTransform self = Rect(), target = Rect();
            target.localPosition = target.localEulerAngles = target.localScale = new Vector3(5, 6, 0);
            target.sizeDelta = new Vector2(40, 30);
            self.CopyTransform(target, rotation: false, scale: false);
            Assert.Equal((target.position, target.sizeDelta, Vector3.zero, Vector3.one), (self.position, self.sizeDelta, self.localEulerAngles, self.localScale));
        }

        [Fact]
        public void WaitForAnyBtnClickBothForms()
        {
            var buttons = new List<Button> { Rect().gameObject.AddComponent<Button>(), runner };
            var holder = new DataHolder<Button>();
            Start(MiniGameUtil.WaitForAnyBtnClick(buttons, holder));
            Scene.Step();
            Assert.False(done);
            buttons[1].onClick.Invoke();
            Scene.Step();
            Assert.True(done && holder.data == buttons[1]);

            Button picked = null;
            Start(MiniGameUtil.WaitForAnyBtnClick(buttons, b => picked = b));
            buttons[0].onClick.Invoke();
            Scene.Step();
            Assert.Same(buttons[0], picked);
        }

        [Fact]
        public void WaitForSecondsOrItsFlag()
        {
            Start(MiniGameUtil.WaitForSeconds(1));
            Scene.Run(0.9f);
            Assert.False(done);
            Scene.Run(0.2f);
            Assert.True(done);

            var flag = new DataHolder<bool>();
            Start(MiniGameUtil.WaitForSeconds(10, flag));
            flag.data = true;
            Scene.Step();
            Assert.True(done);
        }

        [Fact]
        public void ShufflesKeepEveryElement()
        {
            int[] array = MiniGameUtil.Shuffle(10);
            var list = array.ToList();
            array.DoShuffle();
            list.DoShuffle();
            Assert.Equal(Enumerable.Range(0, 10), array.OrderBy(i => i));
            Assert.Equal(Enumerable.Range(0, 10), list.OrderBy(i => i));
        }

        [Fact]
        public void TryGetDefaultsAndAddToList()
        {
            JObject json = JObject.Parse("{\"n\":3,\"s\":\"x\",\"o\":{}}");
            Assert.Equal((3, 7), (json.TryGetInt("n", 0), json.TryGetInt("none", 7)));
            Assert.Equal(("x", "d", "d"), (json.TryGetString("s", "d"), json.TryGetString("o", "d"), json.TryGetString("none", "d")));

            var dic = new Dictionary<string, List<int>>();
            dic.AddToList("k", 1);
            dic.AddToList("k", 1);
            Assert.Single(dic["k"]);
            dic.AddToList("k", 1, true);
            Assert.Equal(new[] { 1, 1 }, dic["k"]);
        }

        [Fact]
        public void TextAndNumberHelpers()
        {
            Assert.Equal("02:05.50", MiniGameUtil.TimeFormat(125.5f));
            Assert.Equal(7, Convert.ToInt32(MiniGameUtil.Eval("1 + 2 * 3")));
            Assert.Equal(3.5f, MiniGameUtil.EvalFloat("7 / 2"));
            Assert.Equal(new[] { "_1", "node_1", "node_2", "n10" }, new[] { "", "node", "node_1", "n9" }.Select(MiniGameUtil.CheckAndIncrementString));
            Assert.True(MiniGameUtil.IsChinese('中') && !MiniGameUtil.IsChinese('a'));
        }

        [Fact]
        public void GUIUtilSizesSkinOnceUnlessForced()
        {
            typeof(GUIUtil).GetField("hasInitSkin", Any).SetValue(null, false);
            Screen.height = 1080;
            GUIUtil.InitGUI();
            Assert.Equal((54, 135f, 54f), (GUI.skin.button.fontSize, GUI.skin.button.fixedHeight, GUI.skin.horizontalSlider.fixedHeight));
            Screen.height = 400;
            GUIUtil.InitGUI();
            Assert.Equal(54, GUI.skin.label.fontSize);
            GUIUtil.InitGUI(true);
            Screen.height = 1080;
            Assert.Equal((20, 50f), (GUI.skin.label.fontSize, GUI.skin.toggle.fixedHeight));
        }

        [Fact]
        public void TextFontSizeResizerFollowsRectHeight()
        {
            var resizer = Scene.Load<TextFontSizeResizer>();
            resizer.target.fontSize = 20;
            typeof(TextFontSizeResizer).GetMethod("RecordCurrent", Any).Invoke(resizer, null);
            ((RectTransform)resizer.transform).sizeDelta = new Vector2(100, 150);
            Assert.Equal(30, resizer.target.fontSize);
        }

        [Fact]
        public void TextTrimCutsLongTextOnly()
        {
            var trim = Scene.Load<TextTrim>();
            trim.target.text = new string('a', 25);
            trim.TrimSelf();
            Assert.Equal(new string('a', 19) + "…", trim.target.text);
            trim.target.text = "short";
            trim.TrimSelf();
            Assert.Equal("short", trim.target.text);
        }

        [Fact]
        public void StoryDataJsonRoundTrip()
        {
            var option = new OptionData { text = "go", resultList = { new OptionResult { key = "hp", type = "+", value = "2" } } };
            var storyData = new StoryData
            {
                originPlayerData = { stringDataDic = { ["name"] = "Ann" } },
                storyNodeDataList =
                {
                    new StoryNodeData { id = "d", dialogueData = new DialogueData { text = "hi", role = "Ann" } },
                    new StoryNodeData { id = "o", type = StoryNodeType.Option, optionDataList = new() { option } },
                    new StoryNodeData { id = "j", type = StoryNodeType.Jump, jumpData = new JumpData { judgeList = { new() { expression = "hp > 1" } } } }
                }
            };

            var loaded = new StoryData(storyData.ToJson());
            Assert.Equal(storyData.ToJson(), loaded.ToJson());
            Assert.Equal("hp > 1", loaded.storyNodeDataList[2].jumpData.judgeList.Single().expression);
        }

        [Fact]
        public void PlayerDataCloneIsIndependent()
        {
            var source = new PlayerData { floatDataDic = { ["hp"] = 1 }, stringDataDic = { ["name"] = "Ann" } };
            PlayerData clone = source.Clone();
            clone.floatDataDic["hp"] = 5;
            clone.stringDataDic["name"] = "Bob";
            Assert.Equal((1f, "Ann", 5f, "Bob"), (source.floatDataDic["hp"], source.stringDataDic["name"], clone.floatDataDic["hp"], clone.stringDataDic["name"]));
        }
    }
}
