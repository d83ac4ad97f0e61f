/*
 * Plays game audio through one scene component that registers itself as instance in Awake, so the
 * last one to wake becomes the instance. Effects and voice lines play as one-shots on two shared
 * sources, and background music plays on a source of its own. Traceable sounds each get a fresh
 * clone of a prefab source, kept in soundDataList until StopTraceableSound destroys it. StopAll
 * stops all three kinds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DRATEREX.OverSea;

namespace DRATEREX.OverSea
{

    // 可追踪的AudioSource，为中途需要停止的声音提供管理功能
    public class SoundData
    {
        /// <summary>
        /// Returned by PlayTraceableSound. audioSource is a clone that SoundPlayer owns and
        /// StopTraceableSound destroys, so it must not be used after that call.
        /// </summary>
        public AudioSource audioSource;
        public AudioClip audioClip;
    }

    public class SoundPlayer : MonoBehaviour
    {
        public static SoundPlayer instance;
        [SerializeField]
        private AudioSource audioSource_one_shot;
        [SerializeField]
        private AudioSource audioSource_one_shot_voice;

        [SerializeField]
        private AudioSource audioSource_traceable_prefab;
        [SerializeField]
        private AudioSource audioSource_bgm;
        private List<SoundData> soundDataList = new List<SoundData>();

        void Awake()
        {
            instance = this;
        }

        public void SetMuteBgmAndEffectSound(bool mute)
        {
            // The voice source is not muted here. Muting the prefab source also makes later
            // traceable clones start muted, since Instantiate copies its settings.
            audioSource_one_shot.mute = mute;
            audioSource_traceable_prefab.mute = mute;
            audioSource_bgm.mute = mute;
            for (int i = 0; i < soundDataList.Count; i++)
            {
                soundDataList[i].audioSource.mute = mute;
            }
        }

        /// <summary>  
        /// 播放可追踪的声音，相当于PlayOneShot的增强版。会返回一个SoundData，如果有需要则可以用该对象追踪声音。
        /// </summary>  
        /// <returns>返回音频追踪数据对象</returns> 
        public SoundData PlayTraceableSound(AudioClip audioClip, bool loop)
        {
            // Each call creates a new GameObject beside the prefab. A sound that ends on its own
            // stays in the list, GameObject included, until StopTraceableSound or StopAll removes
            // it.
            AudioSource audioSource = Instantiate(audioSource_traceable_prefab.gameObject, audioSource_traceable_prefab.transform.parent).GetComponent<AudioSource>();
            audioSource.loop = loop;
            SoundData soundData = new SoundData()
            {
                audioSource = audioSource,
                audioClip = audioClip
            };
            soundDataList.Add(soundData);
            audioSource.clip = audioClip;
            audioSource.Play();
            return soundData;
        }

        /// <summary>  
        /// 停止正在播放的可追踪声音，需要传入追踪使用的SoundData
        /// </summary>  
        /// <param name="soundData">声音控制器类声明的对象</param> 
        public void StopTraceableSound(SoundData soundData)
        {
            // StopAll depends on the removal from soundDataList that follows; Destroy itself takes
            // effect at the end of the frame.
            soundData.audioSource.Stop();
            GameObject.Destroy(soundData.audioSource.gameObject);
            soundDataList.Remove(soundData);
        }

        /// <summary>  
        /// 播放音效 默认为音效 否则为语音
        /// </summary>  
        public void PlaySound(AudioClip audioClip, bool isEffect = true)
        {
            if (audioClip != null)
            {
                if (isEffect)
                {
                    audioSource_one_shot.PlayOneShot(audioClip);
                }
                else
                {
                    audioSource_one_shot_voice.PlayOneShot(audioClip);
                }
            }
        }

        /// <summary>  
        /// 停止语音播放
        /// </summary>
        public void StopSound()
        {
            audioSource_one_shot.Stop();
            audioSource_one_shot_voice.Stop();

            // Also cancels every coroutine started on this component, including CorPlaySound when
            // it is run through it. Stop on the one-shot sources cuts every clip playing on them.
            StopAllCoroutines();
        }

        /// <summary>  
        /// 播放BGM
        /// </summary>
        public void PlayBgm(AudioClip audioClip)
        {
            Debug.Log("Play BGM " + audioClip?.name);
            audioSource_bgm.clip = audioClip;
            audioSource_bgm.Play();
        }

        /// <summary>  
        /// 停止BGM
        /// </summary>
        public void StopBgm()
        {
            Debug.Log("Stop BGM " + audioSource_bgm.clip?.name);
            audioSource_bgm.Stop();
            // Clearing the clip makes a later ResumeBgm do nothing, unlike PauseBgm, which keeps
            // the clip.
            audioSource_bgm.clip = null;
        }

        /// <summary>  
        /// 暂停BGM
        /// </summary>
        public void PauseBgm()
        {
            Debug.Log("Pause BGM " + audioSource_bgm.clip?.name);
            audioSource_bgm.Pause();
        }

        /// <summary>  
        /// 继续BGM
        /// </summary>
        public void ResumeBgm()
        {
            if (audioSource_bgm.clip != null)
            {
                Debug.Log("Resume BGM " + audioSource_bgm.clip?.name);
                audioSource_bgm.Play();
            }
        }

        /// <summary>  
        /// 停止全部声音
        /// </summary>
        public void StopAll()
        {
            StopSound();
            StopBgm();
            // Walks backwards because StopTraceableSound removes entries from the list being
            // walked.
            for (int i = soundDataList.Count - 1; i >= 0; i--)
            {
                StopTraceableSound(soundDataList[i]);
            }
        }

        public IEnumerator CorPlaySound(AudioClip audioClip, bool isEffect = true)
        {
            if (audioClip == null)
            {
                yield break;
            }
            PlaySound(audioClip, isEffect);
            // Waits for the clip's length in scaled time, so changes to Time.timeScale stretch or
            // shorten the wait. A null clip ends the coroutine at once without playing anything.
            yield return new WaitForSeconds(audioClip.length);
        }
    }
}
