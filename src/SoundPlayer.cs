/*
 * Audio manager kept across scene loads that maps sound names to pooled AudioSource components and
 * keeps a separate background-music source. Each scene calls InitSound with parallel arrays of
 * clips, names and BGM flags; it stops the old sources, grows the pool if needed and fills a
 * name-keyed dictionary. Play, stop, mute and fade calls look sounds up by that name. Enable flags
 * and volumes are loaded from and saved to Settings.Instance, and disabling a category sets its
 * sources' volume to 0 without stopping playback.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace SytaTo
{
    public class SoundPlayer : MonoBehaviour
    {
        private const string LOG_TAG = "SoundPlayer";

        /// <summary>
        /// Filled on first access to Instance.
        /// </summary>
        public static SoundPlayer _instance;

        private AudioSource _audioBGM;
        /// <summary>
        /// Volumes only act as on/off gates, where zero silences and any other value plays at full
        /// volume; _showInstruction is only loaded and saved.
        /// </summary>
        private int		_musicVolume = 100;
		private int		_soundVolume = 100;
		private int		_showInstruction = 100;
        /// <summary>
        /// Enable flags use 1 for on and 0 for off.
        /// </summary>
        private int		_effectEnable = 1;
        private int 	_bgmEnable = 1;

		/// <summary>
		/// AudioSource components added to this GameObject, handed out in rotation by
		/// AudioSourcePop.
		/// </summary>
		private List<AudioSource> _audioSourcePool = new List<AudioSource>();
        private Dictionary<string, AudioResource> _audioPool = new Dictionary<string, AudioResource>();

		public class AudioResource
        {
			public string name;
			/// <summary>
			/// Position of the sound in the array it was registered from.
			/// </summary>
			public int index;
			public AudioSource audio;
			public bool isBGM;
			public float startVolume;
		}

		/// <summary>
		/// Number of pooled sources created so far; the pool only grows.
		/// </summary>
		private int _maxAudioPool = 0;

        /// <summary>
        /// Returns the existing player, or finds or creates one and loads its enable flags through
        /// Init.
        /// </summary>
        public static SoundPlayer Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                else
                {
                    _instance = FindObjectOfType(typeof(SoundPlayer)) as SoundPlayer;

                    if (_instance == null)
                    {
                        var go = new GameObject("_SoundPlayer_");
                        _instance = go.AddComponent(typeof(SoundPlayer)) as SoundPlayer;
                    }

                    _instance.Init();

                    return _instance;
                }
            }
        }

        private void Init()
        {
			_bgmEnable = Settings.Instance.GetSoundBGMEnable ();
			_effectEnable = Settings.Instance.GetSoundEffectEnable ();
        }
        private void Awake()
        {
            // Keeps the player and its pooled sources alive when scenes change.
            DontDestroyOnLoad(this); 
        }

        /// <summary>
        /// Flips each flag on its own, so mixed states stay mixed: BGM on with effects off becomes
        /// BGM off with effects on.
        /// </summary>
        public void ToggleSoundEnable()
		{
			if (_bgmEnable == 1)
				SetBGMEnable (0);
			else
				SetBGMEnable (1);

			if (_effectEnable == 1)
				SetEffectEnable (0);
			else
				SetEffectEnable (1);
        }
   
        /// <summary>
        /// Sets the volume of all non-BGM sources to 0 or 1 and saves the flag; sounds already
        /// playing keep playing.
        /// </summary>
        public void SetEffectEnable(int active)
		{
			_effectEnable = active;

			if (_effectEnable == 0) {
				StopAllSound (false);
			} else {
				StartAllSound (false);
			}

			Settings.Instance.SetSoundEffectEnable(active);
        }

        public int GetEffectEnable()
		{
			return _effectEnable;
        }

		/// <summary>
		/// Besides the BGM-flagged pool sources, this also stops or starts the dedicated music
		/// source, which MusicPlay further gates on _musicVolume.
		/// </summary>
		public void SetBGMEnable(int active)
		{
			_bgmEnable = active;

			Settings.Instance.SetSoundBGMEnable(active);

			if (_bgmEnable == 0) {
				StopAllSound (true);
			} else {
				StartAllSound (true);
			}

			if (active == 1)
				MusicPlay ();
			else
				MusicStop ();
		}

		/// <summary>
		/// Restores full volume for the matching category without checking _soundVolume.
		/// </summary>
		public void StartAllSound(bool isBGM)
		{
			foreach (var item in _audioPool)
			{
				AudioResource source = item.Value;

				if(source != null)
				{
					if(source.isBGM == isBGM)
					{
						if(source.audio != null)
						{
							source.audio.volume = 1f;
						}
					}
				}
			}
		}

		public void StopAllSound(bool isBGM)
		{
			foreach (var item in _audioPool)
			{
				AudioResource source = item.Value;

				if(source != null)
				{
					if(source.isBGM == isBGM)
					{
						if(source.audio != null)
						{
							source.audio.volume = 0f;
						}
					}
				}
			}
		}

        public int GetBGMEnable()
		{
			return _bgmEnable;
        }
       		
		/// <summary>
		/// Takes the first source and moves it to the end; popping at most Count times in a row
		/// gives distinct sources, and null comes back only when the pool is empty.
		/// </summary>
		private AudioSource AudioSourcePop()
		{
			if (_audioSourcePool.Count <= 0)
				return null;

			AudioSource src = _audioSourcePool [0];
			_audioSourcePool.RemoveAt (0);
			_audioSourcePool.Add (src);

			return src;
		}

		public bool CheckByName(string name)
		{
			return _audioPool.ContainsKey (name);
		}

		/// <summary>
		/// The clip, name and flag at the same index describe one sound; scene sounds are added
		/// first, so a scene name hides a common one with the same name.
		/// </summary>
		public void InitSound(AudioClip[] commonAudioClip, string[] commonAudioName, bool[] commonAudioisBGM, AudioClip[] sceneAudioClip, string[] sceneAudioName, bool[] sceneAudioisBGM,  AudioSource audioBGM)
		{
			
			if (_audioBGM != null) _audioBGM.Stop ();
			if (audioBGM != null) 
			{
				_audioBGM = audioBGM;
				_audioBGM.volume = 1;
			}

			for (int i = 0; i < _audioSourcePool.Count; ++i) 
			{
				AudioSource src = _audioSourcePool [i];
				if (src != null) 
				{
					src.Stop ();
					src = null;
				}
			}

			_audioPool.Clear ();

			int totalAudio = sceneAudioName.Length + commonAudioName.Length;

			// For example, a pool of 10 with 14 names now adds 4 sources.
			if (totalAudio > _maxAudioPool) 
			{
				int newLen = totalAudio - _maxAudioPool;
				for (int i = 0; i < newLen; ++i) 
				{
					AudioSource src = gameObject.AddComponent<AudioSource> ();
					src.loop = false;

					_audioSourcePool.Add (src);
				}

				_maxAudioPool = totalAudio;
			}

			AppendAudioResource (sceneAudioClip, sceneAudioName, sceneAudioisBGM);
			AppendAudioResource (commonAudioClip, commonAudioName, commonAudioisBGM);

			MusicPlay ();
		}

		/// <summary>
		/// Passes null flags, so every sound is treated as an effect.
		/// </summary>
		public void InitSound(AudioClip[] commonAudioClip, string[] commonAudioName,  AudioClip[] sceneAudioClip, string[] sceneAudioName, AudioSource audioBGM)
		{
			InitSound ( commonAudioClip,  commonAudioName,  null, sceneAudioClip,  sceneAudioName,  null, audioBGM);
		}

		/// <summary>
		/// Skips empty names, names already registered and null clips; audioClip must be at least
		/// as long as audioName.
		/// </summary>
		private void AppendAudioResource(AudioClip[] audioClip, string[] audioName, bool[] isBGM)
		{
			for (int i = 0; i < audioName.Length; ++i) 
			{
				string name = audioName [i];

				if (name == string.Empty)
					continue;
				
				if (_audioPool.ContainsKey (name) == true) {
					continue;
				}

				AudioClip clip = audioClip [i];

				if (clip != null) {

					AudioSource src = AudioSourcePop ();

					if (src != null) {
						src.clip = clip;
						src.loop = false;

						AudioResource data = new AudioResource ();
						data.name = name;
						data.index = i;
						data.audio = src;
						// A null flag array marks the sound as an effect.
						data.isBGM = isBGM != null && isBGM [i];

						_audioPool.Add (name, data);
					}
				}
			}
		}

        /// <summary>
        /// Reloads all flags and volumes from Settings, overwriting what Init set.
        /// </summary>
        void Start()
        {
			ConfigLoad ();
		}

        /// <summary>
        /// Writes volumes and the instruction value; the enable flags are saved by their setters.
        /// </summary>
        public void ConfigSave()
        {
			Settings.Instance.SetSoundBGMVolume (_musicVolume);
            Settings.Instance.SetSoundEffectVolume(_soundVolume);
            Settings.Instance.SetSoundShowInstruction(_showInstruction);
        }

        public void ConfigLoad()
        {			
			_effectEnable = Settings.Instance.GetSoundEffectEnable ();
			_bgmEnable = Settings.Instance.GetSoundBGMEnable ();
			_musicVolume = Settings.Instance.GetSoundBGMVolume ();
			_soundVolume = Settings.Instance.GetSoundEffectVolume ();
			_showInstruction = Settings.Instance.GetSoundShowInstruction ();
        }

		public bool IsSoundMute(string name)
		{
			if (string.IsNullOrEmpty(name))
				return false;

			AudioResource source;

			if (_audioPool.TryGetValue(name, out source))
			{
				return source.audio.mute;
			}

			return false;
		}

		/// <summary>
		/// Changes nothing while either category is disabled or the effect volume is zero, and
		/// ignores unknown names.
		/// </summary>
		public void SoundMute(string name, bool mute = false)
		{			
			if (_effectEnable == 0 || _bgmEnable == 0 || _soundVolume == 0)
				return;

			if (_audioPool.ContainsKey(name))
			{
				AudioResource source = _audioPool[name];
				source.audio.mute = mute;
			}		
		}

		/// <summary>
		/// Only one delayed play can be pending; a new delayed request kills the old one without
		/// completing it, so the earlier sound never plays.
		/// </summary>
		Sequence _seqPlaySoundDelay;

        /// <summary>
        /// An immediate play leaves a pending delayed play untouched.
        /// </summary>
        public void SoundPlayByName(string name, float fDelay = 0f, bool loop = false)
        {
			if (_audioPool.Count <= 0)
				return;

            if (_audioPool.ContainsKey(name))
            {
                AudioResource source = _audioPool[name];

                if (fDelay > 0f)
                {
                    if (_seqPlaySoundDelay != null)
                    {
                        _seqPlaySoundDelay.Kill(false);
                        _seqPlaySoundDelay = null;
                    }

                    _seqPlaySoundDelay = DOTween.Sequence().AppendInterval(fDelay).OnComplete(() =>
                    {
                        PlaySound(source, loop);
                    });
                    _seqPlaySoundDelay.Play();
                }
                else
                {
                    PlaySound(source, loop);
                }
            }
        }

        /// <summary>
        /// A disabled category still plays, but at volume 0. Looping uses Play with loop set, and
        /// other sounds use PlayOneShot on the source's clip.
        /// </summary>
        void PlaySound(AudioResource source, bool loop)
        {
			if (source.audio == null)
				return;

			if ((source.isBGM && _bgmEnable == 0) || _soundVolume == 0 || (!source.isBGM && _effectEnable == 0)) {
				source.audio.volume = 0f;
			} else {
				source.audio.volume = 1f;
			}

            if (loop)
            {
                source.audio.loop = loop;
                source.audio.Play();
            }
            else
            {
                source.audio.PlayOneShot(source.audio.clip);
            }
        }

        public void SoundStopByName(string name)
        {
			if (string.IsNullOrEmpty(name))
				return;

            AudioResource source;

			if (_audioPool.TryGetValue(name, out source))
            {
                source.audio.Stop();
            }
        }

		/// <summary>
		/// Fades the volume to 0 and then stops; the volume stays 0 until PlaySound sets it again.
		/// </summary>
		public void SoundFadeOutStopByName(string name, float time)
		{
			AudioResource source;

			if (string.IsNullOrEmpty (name))
				return;

			if (_audioPool.TryGetValue (name, out source))
			{
				source.audio.DOFade (0.0f, time).OnComplete(()=>endFadeOut(source));
			}
		}

		void setFadeOut(AudioResource source, float val)
		{
			source.audio.volume = val;
		}

		void endFadeOut(AudioResource source)
		{
			source.audio.Stop();	
		}

		/// <summary>
		/// Stops every registered source, BGM-flagged ones included, but not the dedicated music
		/// source.
		/// </summary>
		public void StopAllEffect()
		{
			foreach (var item in _audioPool)
			{
				AudioResource source = item.Value;

				if(source != null)
				{
					if(source.audio != null)
					{
						source.audio.Stop();
					}
				}
			}
		}

		public bool IsSoundPlaying(string name)
		{
			if(string.IsNullOrEmpty(name))
				return false;

			AudioResource source;

			if (_audioPool.TryGetValue(name, out source))
			{
				return source.audio.isPlaying;
			}

			return false;
		}

        /// <summary>
        /// Reports only the dedicated music source, not BGM-flagged pool sounds.
        /// </summary>
        public bool IsPlayingBGM()
        {
            if (_audioBGM != null)            
                return _audioBGM.isPlaying;            

            return false;
        }

        /// <summary>
        /// Stops the music when BGM is off or the music volume is zero; otherwise calls Play on it.
        /// </summary>
        public void MusicPlay()
        {
            if (_bgmEnable == 0 || _musicVolume == 0)
            {
                if (_audioBGM != null)
                    _audioBGM.Stop();

                return;
            }


			if (_audioBGM != null)
			{
				_audioBGM.Play ();
			}
        }

        public void MusicStop()
        {
            if (_audioBGM != null)
            {
                _audioBGM.Stop();
            }
        }
    }
}
