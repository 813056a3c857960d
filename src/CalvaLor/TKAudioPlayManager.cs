/*
 * Plays sounds through AudioSource components added to this GameObject, tracking each one in a
 * dictionary keyed by a counter-based id. Play makes a new source per request, while PlayBackMusic
 * reuses the first background item it finds. Requests by file name take the form "path|name" and
 * load the clip through IAssetService, with callbacks on the item. Stop only flags items. Update
 * removes flagged items and finished ONCE items, fires their callbacks and destroys their sources.
 * Two flags gate playback, and Awake wires the first instance into TKPluginAudioPlayDelegate.
 */
namespace CalvaLor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Object = UnityEngine.Object;
    using WelviVio;

    public class TKAudioPlayManager : MonoBehaviour
    {
        /// <summary>
        /// Last id handed out. It is pre-incremented before use, so the first item gets 1 and a
        /// return of 0 from Play means nothing was played.
        /// </summary>
        private uint m_audioIdx;
        private Dictionary<uint, AudioSourceItem> m_audioSourceItems = new Dictionary<uint, AudioSourceItem>();
        /// <summary>
        /// Reused each frame to collect keys, because removing from the dictionary while
        /// enumerating it would throw.
        /// </summary>
        private List<uint> _toRemove = new List<uint>();
        /// <summary>
        /// Both flags start false, so nothing plays until a caller enables them.
        /// </summary>
        private bool _canPlayBackMusic;
        private bool _canPlayEffectMusic;
        /// <summary>
        /// Set by PauseBackMusic until ResumeBackMusic, so Update does not take a paused ONCE
        /// background track for a finished one.
        /// </summary>
        private bool _backMusicPaused;

        public bool canPlayBackMusic
        {
            get { return _canPlayBackMusic; }
            set
            {
                _canPlayBackMusic = value;
            }
        }

        public bool canPlayEffectMusic
        {
            get { return _canPlayEffectMusic; }
            set { _canPlayEffectMusic = value; }
        }

        public static TKAudioPlayManager instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Set by the first Awake only. A later instance leaves it and the delegate hooks
        /// unchanged.
        /// </summary>
        public static TKAudioPlayManager _instance;
        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                // AudioPlay and ClickAudioPlay play through these hooks; there is no Wwise here.
                TKPluginAudioPlayDelegate.PreLoadAudioClipFunc = PreLoadAudioClip;
                // The Stop overload is chosen by each delegate's parameter type.
                TKPluginAudioPlayDelegate.StopAudioFuncByClip = Stop;
                TKPluginAudioPlayDelegate.StopAudioFuncByName = Stop;
                TKPluginAudioPlayDelegate.PlayAudioClipBackMusicFunc = PlayBackMusic;
                TKPluginAudioPlayDelegate.PlayAudioClipFunc = Play;
                TKPluginAudioPlayDelegate.PlayAssetBackMusicFunc = PlayBackMusic;
                TKPluginAudioPlayDelegate.PlayAssetAudioFunc = Play;
            }
        }

        public AudioClip backMusic { get; set; }
        /// <summary>
        /// Recorded before the canPlayBackMusic check, so the last requested track is known even
        /// while background music is off. The clip overload stores "audio|" plus the clip name.
        /// </summary>
        public string backMusicName;
        public void PlayBackMusic(AudioClip audioClip, TKAudioPlayManagerType TKAudioPlayManagerType = TKAudioPlayManagerType.LOOP)
        {
            backMusicName = "audio|" + audioClip.name;
            if (!this.canPlayBackMusic)
            {
                return;
            }
            // Matching by name means a different clip object with the same name counts as already
            // playing.
            if (backMusic != null && backMusic.name == audioClip.name)
            {
                Debug.Log(audioClip.name + "背景音乐已经在播放，直接返回！");
                return;
            }
            this.backMusic = audioClip;
            AudioSourceItem backAudioSourceItem = null;
            // Takes the first item flagged isBackMusic that the enumeration yields, which can be
            // one created by Play with isBackMusic set.
            foreach (uint audioIdx in this.m_audioSourceItems.Keys)
            {
                if (this.m_audioSourceItems[audioIdx].isBackMusic)
                {
                    backAudioSourceItem = this.m_audioSourceItems[audioIdx];
                    break;
                }
            }
            if (backAudioSourceItem == null)
            {
                backAudioSourceItem = new AudioSourceItem();
                backAudioSourceItem.audioSource = this.gameObject.AddComponent<AudioSource>();
                backAudioSourceItem.isForceStop = false;
                backAudioSourceItem.isBackMusic = true;
                this.m_audioSourceItems[++this.m_audioIdx] = backAudioSourceItem;
                backAudioSourceItem.audioIdx = this.m_audioIdx;
            }
            // The item no longer plays a file, so a later request by file name loads it again.
            backAudioSourceItem.soundFileName = null;
            backAudioSourceItem.TKAudioPlayManagerType = TKAudioPlayManagerType;
            if (backAudioSourceItem.TKAudioPlayManagerType == TKAudioPlayManagerType.LOOP)
            {
                backAudioSourceItem.audioSource.loop = true;
            }
            else
            {
                backAudioSourceItem.audioSource.loop = false;
            }

            // An idle source restarts from time 0 at volume 1. That volume also undoes an earlier
            // fade-out.
            if (!backAudioSourceItem.audioSource.isPlaying)
            {
                backAudioSourceItem.audioSource.clip = this.backMusic;
                backAudioSourceItem.audioSource.time = 0;
                backAudioSourceItem.audioSource.volume = 1;
                backAudioSourceItem.audioSource.Play();
            }
            else if (backAudioSourceItem.audioSource.clip.name != this.backMusic.name)
            {
                backAudioSourceItem.audioSource.clip = this.backMusic;
                backAudioSourceItem.audioSource.time = 0;
                backAudioSourceItem.audioSource.volume = 1;
                backAudioSourceItem.audioSource.Play();
            }
        }

        public void PlayBackMusic(string soundFileName,
                                  TKAudioPlayManagerType TKAudioPlayManagerType = TKAudioPlayManagerType.LOOP)
        {
            backMusicName = soundFileName;
            if (!this.canPlayBackMusic)
            {
                return;
            }
            AudioSourceItem backAudioSourceItem = null;
            foreach (uint audioIdx in this.m_audioSourceItems.Keys)
            {
                if (this.m_audioSourceItems[audioIdx].isBackMusic)
                {
                    backAudioSourceItem = this.m_audioSourceItems[audioIdx];
                    break;
                }
            }
            if (backAudioSourceItem != null)
            {
                // A paused source is not isPlaying, so a paused track with the same file name is
                // loaded again.
                if (backAudioSourceItem.audioSource.isPlaying && backAudioSourceItem.soundFileName == soundFileName)
                {
                    Debug.Log(soundFileName + "背景音乐已经在播放，直接返回！");
                    return;
                }
            }
            else
            {
                backAudioSourceItem = new AudioSourceItem();
                backAudioSourceItem.audioSource = this.gameObject.AddComponent<AudioSource>();
                backAudioSourceItem.isForceStop = false;
                backAudioSourceItem.isBackMusic = true;
                this.m_audioSourceItems[++this.m_audioIdx] = backAudioSourceItem;
                backAudioSourceItem.audioIdx = this.m_audioIdx;
            }
            // The file name is stored before loading because StartLoadAudioClip reads it from the
            // item.
            backAudioSourceItem.soundFileName = soundFileName;
            backAudioSourceItem.TKAudioPlayManagerType = TKAudioPlayManagerType;

            if (backAudioSourceItem.TKAudioPlayManagerType == TKAudioPlayManagerType.LOOP)
            {
                backAudioSourceItem.audioSource.loop = true;
            }
            else
            {
                backAudioSourceItem.audioSource.loop = false;
            }
            // Reload when the source is idle, when no clip is set (a fade-out cleared it), or when
            // the clip's name does not appear inside soundFileName.
            if (!backAudioSourceItem.audioSource.isPlaying || instance.backMusic == null || !soundFileName.Contains(instance.backMusic.name))
            {
                StartLoadAudioClip(backAudioSourceItem, true);
            }
        }

        /// <summary>
        /// Creates a fresh source for every call and plays it at once. Even background items made
        /// here are gated by canPlayEffectMusic. Loop is only switched on for LOOP and otherwise
        /// keeps the new source's default.
        /// </summary>
        public uint Play(AudioClip audioClip, TKAudioPlayManagerType TKAudioPlayManagerType = TKAudioPlayManagerType.ONCE, bool isBackMusic = false, System.Action<AudioSource> onPlayFinishCallback = null)
        {
            if (!this.canPlayEffectMusic)
            {
                return 0;
            }
            AudioSourceItem audioSourceItem = new AudioSourceItem();
            audioSourceItem.audioSource = this.gameObject.AddComponent<AudioSource>();
            audioSourceItem.TKAudioPlayManagerType = TKAudioPlayManagerType;
            audioSourceItem.audioSource.clip = audioClip;
            audioSourceItem.isForceStop = false;
            audioSourceItem.isBackMusic = isBackMusic;
            audioSourceItem.onPlayFinishCallback = onPlayFinishCallback;
            if (audioSourceItem.TKAudioPlayManagerType == TKAudioPlayManagerType.LOOP)
            {
                audioSourceItem.audioSource.loop = true;
            }
            audioSourceItem.audioSource.Play();
            this.m_audioSourceItems[++this.m_audioIdx] = audioSourceItem;
            audioSourceItem.audioIdx = this.m_audioIdx;
            return this.m_audioIdx;
        }

        /// <summary>
        /// The clip is not set here. Until the load puts a clip on the source, Update's ONCE check
        /// sees a null clip and keeps the item. The item is registered after the load starts, and
        /// its id is returned.
        /// </summary>
        public uint Play(string soundFileName, TKAudioPlayManagerType TKAudioPlayManagerType = TKAudioPlayManagerType.ONCE, bool isBackMusic = false, System.Action<AudioSource> onPlayFinishCallback = null)
        {
            if(!this.canPlayEffectMusic)
            {
                return 0;
            }
            AudioSourceItem audioSourceItem = new AudioSourceItem();
            audioSourceItem.audioSource = this.gameObject.AddComponent<AudioSource>();
            audioSourceItem.TKAudioPlayManagerType = TKAudioPlayManagerType;
            audioSourceItem.isForceStop = false;
            audioSourceItem.soundFileName = soundFileName;
            audioSourceItem.isBackMusic = isBackMusic;
            audioSourceItem.onPlayFinishCallback = onPlayFinishCallback;
            if (audioSourceItem.TKAudioPlayManagerType == TKAudioPlayManagerType.LOOP)
            {
                audioSourceItem.audioSource.loop = true;
            }
            StartLoadAudioClip(audioSourceItem, isBackMusic);

            this.m_audioSourceItems[++this.m_audioIdx] = audioSourceItem;
            audioSourceItem.audioIdx = this.m_audioIdx;
            return this.m_audioIdx;
        }

        /// <summary>
        /// Starts a load with no callback and discards the result. A path that is not exactly
        /// "path|name" only logs a warning.
        /// </summary>
        public void PreLoadAudioClip(string soundFileName)
        {
            string assetPath, assetName;
            if (SplitPath(soundFileName, out assetPath, out assetName))
            {
                IAssetService aService = Services.GetService<IAssetService>();
                if (aService != null)
                {
                    aService.LoadAsset<AudioClip>(assetPath, assetName, null, false);
                }
            }
            else
            {
                Diagnostic.Warn("PreLoadAudioClip path is not valid!{0}", soundFileName);
            }
        }
        /// <summary>
        /// For background music, the previous loaded asset is kept in lastAudioLoadedAsset before
        /// the new load. The new one is retained only when the service returns a different object.
        /// Other sounds store the handle without a Retain.
        /// </summary>
        public void StartLoadAudioClip(AudioSourceItem audioSourceItem, bool isBackMusic)
        {
            string assetPath, assetName;
            if (SplitPath(audioSourceItem.soundFileName, out assetPath, out assetName))
            {
                IAssetService aService = Services.GetService<IAssetService>();
                if (aService != null)
                {
                    if (isBackMusic)
                    {
                        // 背景音乐切换渐进渐弱处理
                        audioSourceItem.lastAudioLoadedAsset = audioSourceItem.audioLoadedAsset;
                        audioSourceItem.audioLoadedAsset = aService.LoadAsset<AudioClip>(assetPath, assetName, audioSourceItem.OnBgAudioClipLoadCB, false);
                        if (audioSourceItem.lastAudioLoadedAsset != audioSourceItem.audioLoadedAsset)
                        {
                            ExtendRefCounter.Retain(audioSourceItem.audioLoadedAsset);
                        }
                        if (audioSourceItem.lastAudioLoadedAsset != null && audioSourceItem.lastAudioLoadedAsset != audioSourceItem.audioLoadedAsset)
                        {
                            // Fades the current source over 2 seconds. When the new clip is
                            // assigned to the source, FadeOut sees the name change, stops the fade
                            // and restores the starting volume.
                            StartCoroutine(FadeOut(audioSourceItem.audioSource, 2));
                        }
                    }
                    else
                    {
                        audioSourceItem.audioLoadedAsset = aService.LoadAsset<AudioClip>(assetPath, assetName, audioSourceItem.OnAudioClipLoadCB, false);
                    }
                }
            }
            else
            {
                Diagnostic.Warn("audio path is not valid!{0}", audioSourceItem.soundFileName);
            }
        }

        /// <summary>
        /// Flags only the first item whose source holds this clip, and clears its callback so
        /// Update removes it without calling it.
        /// </summary>
        public void Stop(AudioClip audioClip)
        {
            Dictionary<uint, AudioSourceItem>.Enumerator enumerator = this.m_audioSourceItems.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.audioSource.clip == audioClip)
                {
                    enumerator.Current.Value.isForceStop = true;
                    enumerator.Current.Value.onPlayFinishCallback = null;
                    break;
                }
            }
        }

        /// <summary>
        /// Flags every item with this file name. Items started by PlayBackMusic(AudioClip) have a
        /// null file name and are never matched.
        /// </summary>
        public void Stop(string soundFileName)
        {
            foreach (uint audioIdx in this.m_audioSourceItems.Keys)
            {
                AudioSourceItem item = this.m_audioSourceItems[audioIdx];
                if (item.soundFileName == soundFileName)
                {
                    item.isForceStop = true;
                    item.onPlayFinishCallback = null;
                }
            }
        }

        /// <summary>
        /// Stops background sources directly but leaves their items registered. A stopped LOOP item
        /// stays to be reused. Clearing backMusic lets the same clip start again on the next
        /// PlayBackMusic call.
        /// </summary>
        public void StopBackMusic()
        {
            foreach (uint audioIdx in this.m_audioSourceItems.Keys)
            {
                AudioSourceItem item = this.m_audioSourceItems[audioIdx];
                if (item.isBackMusic)
                {
                    this.m_audioSourceItems[audioIdx].audioSource.Stop();
                    this.m_audioSourceItems[audioIdx].onPlayFinishCallback = null;
                }
            }
            backMusic = null;
        }
        /// <summary>
        /// Each background source gets its own fade coroutine. Callbacks are cleared and backMusic
        /// is reset at once, before the fades finish.
        /// </summary>
        public void FadeOutBackMusic(float duration)
        {
            foreach (uint audioIdx in this.m_audioSourceItems.Keys)
            {
                AudioSourceItem item = this.m_audioSourceItems[audioIdx];
                if (item.isBackMusic)
                {
                    StartCoroutine(FadeOut(this.m_audioSourceItems[audioIdx].audioSource, duration));
                    this.m_audioSourceItems[audioIdx].onPlayFinishCallback = null;
                }
            }
            backMusic = null;
        }
        public void PauseBackMusic()
        {
            foreach (uint audioIdx in this.m_audioSourceItems.Keys)
            {
                AudioSourceItem item = this.m_audioSourceItems[audioIdx];
                if (item.isBackMusic)
                {
                    this.m_audioSourceItems[audioIdx].audioSource.Pause();
                }
            }
            // Set even when no background item exists. Update reads it to keep paused ONCE tracks.
            _backMusicPaused = true;
        }
        public void ResumeBackMusic()
        {
            // While background music is disabled, the flag and the paused sources are left as they
            // are.
            if (canPlayBackMusic)
            {
                _backMusicPaused = false;
                foreach (uint audioIdx in this.m_audioSourceItems.Keys)
                {
                    AudioSourceItem item = this.m_audioSourceItems[audioIdx];
                    if (item.isBackMusic)
                    {
                        this.m_audioSourceItems[audioIdx].audioSource.UnPause();
                    }
                }
            }
        }
        /// <summary>
        /// Lowers volume by startVolume × deltaTime / FadeTime each frame, so it reaches zero after
        /// about FadeTime seconds. For example, at volume 1, FadeTime 2 and 60 frames per second,
        /// each step removes about 0.0083, which takes about 120 frames. A source with no clip at
        /// the start gets an empty name, and the loop does not run.
        /// </summary>
        public static IEnumerator FadeOut(AudioSource audioSource, float FadeTime)
        {
            float startVolume = audioSource.volume;
            string audioName = audioSource.clip == null ? string.Empty : audioSource.clip.name;
            while (audioSource.volume > 0 && audioName.Length > 0 && audioName == audioSource.clip.name)
            {
                audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
                yield return null;
            }
            // A clip swapped in during the fade means a new track took over, so its volume is put
            // back.
            if (audioSource.clip != null && audioName != audioSource.clip.name)
            {
                audioSource.volume = startVolume;
            }
            // A track faded to silence is stopped, so the next request starts it again.
            else if (audioSource.volume <= 0)
            {
                audioSource.Stop();
            }
        }
        void OnDestroy()
        {
            // Stops running fades so they do not touch sources after this component is gone.
            StopAllCoroutines();
        }
        void OnApplicationQuit()
        {
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // Collecting keys and removing them in a second pass keeps the dictionary unchanged
            // while it is enumerated.
            _toRemove.Clear();

            var i = m_audioSourceItems.GetEnumerator();
            while (i.MoveNext())
            {
                KeyValuePair<uint, AudioSourceItem> item = i.Current;
                if (item.Value != null)
                {
                    AudioSourceItem audioSourceItem = item.Value;
                    // A ONCE item is finished once it has a clip and is not playing (a paused
                    // background track is not); any item marked isForceStop is also removed.
                    if ((audioSourceItem.TKAudioPlayManagerType == TKAudioPlayManagerType.ONCE && audioSourceItem.audioSource.clip != null && !audioSourceItem.audioSource.isPlaying && !(audioSourceItem.isBackMusic && _backMusicPaused)) || audioSourceItem.isForceStop)
                    {
                        _toRemove.Add(item.Key);
                    }
                }
            }

            // The callback gets the source before its destruction is scheduled. The AudioSource
            // component is destroyed after a one-second delay, and the item is dropped from the
            // dictionary at once.
            for (int i1 = 0; i1 < _toRemove.Count; i1++)
            {
                uint key = _toRemove[i1];
                AudioSourceItem item = this.m_audioSourceItems[key];
                if (item != null)
                {
                    if (item.onPlayFinishCallback != null)
                    {
                        item.onPlayFinishCallback(item.audioSource);
                    }

                    Destroy(item.audioSource, 1f);

                }
                m_audioSourceItems.Remove(key);
            }
        }

        /// <summary>
        /// Accepts only exactly one '|': "a|b" gives path "a" and name "b", while "a" or "a|b|c"
        /// returns false. On failure both outputs stay empty.
        /// </summary>
        bool SplitPath(string path, out string assetPath, out string assetName)
        {
            assetPath = string.Empty;
            assetName = string.Empty;
            if (string.IsNullOrEmpty(path))
                return false;

            // index 0 -- asset path
            // index 1 -- asset name
            var tmp = path.Split(new char[] { '|' });
            if (tmp.Length == 2)
            {
                assetPath = tmp[0];
                assetName = tmp[1];
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
