using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Plays clips loaded from Resources/_AudioClips, one AudioSource per clip name.
    /// </summary>
    public class EncoreAudioMgrComp : MonoMgr<EncoreAudioMgrComp>
    {
        public AudioClip[] clipArr;

        Dictionary<string, AudioSource> asDict;
        Dictionary<string, AudioClip> clipDict;


        /// <summary>
        /// asDict is created in Start, so an object destroyed before Start has run has no sources
        /// to destroy.
        /// </summary>
        protected override void OnDestroy() {
            if (asDict != null) {
                foreach (var item in asDict.Values) {
                    Destroy(item);
                }
                asDict.Clear();
            }
            base.OnDestroy();
        }
        protected override void Awake() {
            base.Awake();
            // Clips are loaded in Awake, while the sources are built in Start; TryPlay before
            // Start finds no dictionary.
            clipArr = Resources.LoadAll<AudioClip>("_AudioClips");
            Log.Debug($"Audio clip count: {clipArr.Length}");
        }

		void Start() {
            asDict = new Dictionary<string, AudioSource>();
            clipDict = new Dictionary<string, AudioClip>();

            if (clipArr!=null)
            {
                foreach (var item in clipArr)
                {
                    // Two clips with the same name make Add throw and stop the loop, so clip names
                    // must be unique.
                    clipDict.Add(item.name, item);
                    AddAudio(item.name, item, false);
                }
            }else
            {
                Log.Error("clips is null");
            }
		}

		public void AddAudio(string key, AudioClip ac, bool loop, float pitch = 1, float volume = 1)
		{
			RemoveAudioSource(key);
			AudioSource newAs = gameObject.AddComponent<AudioSource>();
			newAs.clip = ac;
			newAs.pitch = pitch;
			newAs.volume = volume;
			newAs.loop = loop;
			// An earlier source of the same key was destroyed above and is replaced here.
			asDict[key] = newAs;
		}

		/// <summary>
		/// 删除音乐源
		/// </summary>
		/// <param name="key"></param>
		public void RemoveAudioSource(string key)
        {
            if (asDict.TryGetValue(key, out AudioSource tempAs))
            {
                // The component is destroyed and its key removed, so later lookups find nothing.
                Destroy(tempAs);
                asDict.Remove(key);
            }
        }
        /// <summary>
        /// 获取音乐源
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
		public bool TryGetAudioSource(string key, out AudioSource audioSource) {
			if (asDict.TryGetValue( key,out AudioSource tempAudioSource))
            {
                audioSource = tempAudioSource;
				return true;
            }
            audioSource = null;
            return false;
        }
        /// <summary>
        /// 尝试播放
        /// </summary>
        /// <param name="key"></param>
        /// <param name="restart">是否重新开始播放，即是否暂停所有播放</param>
        /// <param name="pitch">音调</param>
        /// <param name="volume">音量</param>
        /// <returns></returns>
		public bool TryPlay(string key, bool restart = true, float pitch = 1, float volume = 1)
        {
            // Returns false whenever sound is disabled in player data, even if the key exists.
            if (!Game.SingletonMgrComp.m_playerDt.isAudioOn)
            {
                return false;
            }

            if (asDict.TryGetValue(key, out AudioSource tempAudio))
            {
                tempAudio.pitch = pitch;
                tempAudio.volume = volume;
                // Stop before Play restarts the clip from the beginning; without it, a source that
                // is already playing goes on playing.
                if (restart)
                    tempAudio.Stop();
                if (!tempAudio.isPlaying)
                    tempAudio.Play();
                return true;
            }

            return false;
        }
    }
}
