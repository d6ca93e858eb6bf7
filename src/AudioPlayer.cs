/*
 * A lazily created singleton that owns one persistent GameObject with a 2D AudioSource for each
 * playback channel. It plays clips by name from an AudioList asset whose sheets are bgm, se and
 * voice. The static Play methods return early when their category is muted. Otherwise they go
 * through the _Implements methods to the SafetyPlay helpers, which load the clip into a per-sheet
 * cache through CachingAudio and play it once it is cached. PreLoad fills that cache in the
 * background with up to ten bundle loads at a time. ClearCache cancels the preload, releases
 * assets when nothing is playing and empties the cache.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// オーディオ再生システム
/// </summary>
public class AudioPlayer
{
	/// <summary>
	/// Each value gets its own AudioSource. ONESHOT channels use PlayOneShot, so sounds overlap.
	/// BGM, SINGLE and LOOP channels replace the source's clip, so only one sound plays at a time.
	/// DELAY channels use PlayDelayed.
	/// </summary>
	private enum SourceType
	{
		BGM,
		BGM_ONESHOT,
		SE_ONESHOT,
		SE_SINGLE,
		SE_DELAY,
		SE_LOOP,
		VOICE_ONESHOT,
		VOICE_SINGLE,
		VOICE_DELAY,
	}

	const string _OBJECT_NAME_ = "AudioPlayer__";
	const string _LIST_NAME_ = "AudioList";

	/// <summary>
	/// Checks only the looping BGM source. A clip started with PlayOneShotBGM is not counted.
	/// </summary>
	public static bool isPlayingBGM
	{
		get
		{
			return instance.IsPlaying(SourceType.BGM);
		}
	}

	public static bool isPlayingSingleSE
	{
		get
		{
			return instance.IsPlaying(SourceType.SE_SINGLE);
		}
	}

	public static bool isPlayingLoopSE
	{
		get
		{
			return instance.IsPlaying(SourceType.SE_LOOP);
		}
	}

	public static bool isPlayingSingleVOICE
	{
		get
		{
			return instance.IsPlaying(SourceType.VOICE_SINGLE);
		}
	}

	public static bool isPlayingByAny
	{
		get
		{
			return instance.IsPlayingByAny();
		}
	}

	/// <summary>
	/// The setter mutes both BGM sources, but the getter reads only the BGM source. The two stay
	/// equal only while all changes go through this property.
	/// </summary>
	public static bool muteBGM
	{
		get
		{
			return instance.GetMuteBGM();
		}
		set
		{
			instance.SetMuteBGM(value);
		}
	}

	public static bool muteSE
	{
		get
		{
			return instance.GetMuteSE();
		}
		set
		{
			instance.SetMuteSE(value);
		}
	}

	public static bool muteVOICE
	{
		get
		{
			return instance.GetMuteVOICE();
		}
		set
		{
			instance.SetMuteVOICE(value);
		}
	}

	public static float volumeBGM
	{
		get
		{
			return instance.GetVolumeBGM();
		}
		set
		{
			instance.SetVolumeBGM(value);
		}
	}

	/// <summary>
	/// The setter writes all four SE sources, and the getter reads SE_ONESHOT as their shared
	/// value.
	/// </summary>
	public static float volumeSE
	{
		get
		{
			return instance.GetVolumeSE();
		}
		set
		{
			instance.SetVolumeSE(value);
		}
	}

	public static float volumeVOICE
	{
		get
		{
			return instance.GetVolumeVOICE();
		}
		set
		{
			instance.SetVolumeVOICE(value);
		}
	}

    /// <summary>
    /// Set to true when the preload coroutine ends, or right away when all three categories are
    /// muted. CancelPreLoad sets it back to false.
    /// </summary>
    public static bool isPreloaded { get; private set; }
    
    /// <summary>
    /// The mute check runs before any loading, so a muted category never fetches clips. Muting also
    /// sets AudioSource.mute, so a clip that is already playing keeps running but silently.
    /// </summary>
    public static void PlayBGM( string name )
	{
		if (muteBGM) return;
		instance.PlayBGM_Implements(name);
	}

	public static void PlayDelayedBGM( string name, float delayed )
	{
		if (muteBGM) return;
		instance.PlayDelayedBGM_Implements(name, delayed);
	}

	public static void PlayOneShotBGM( string name )
	{
		if (muteBGM) return;
		instance.PlayOneShotBGM_Implements(name);
	}

	public static void PlaySE( string name )
	{
		if (muteSE) return;
		instance.PlaySE_Implements(name);
	}

	public static void PlaySingleSE( string name )
	{
		if(muteSE)return;
		instance.PlaySingleSE_Implements(name);
	}

	public static void PlayDelayedSE( string name, float delayed )
	{
		if (muteSE) return;
		instance.PlayDelayedSE_Implements(name, delayed);
	}

	public static void PlayLoopSE( string name )
	{
		if (muteSE) return;
		instance.PlayLoopSE_Implements(name);
	}

	public static void PlayVOICE( string name )
	{
		if (muteVOICE) return;
		instance.PlayVOICE_Implements(name);
	}

	public static void PlayDelayedVOICE( string name, float delayed )
	{
		if (muteVOICE) return;
		instance.PlayDelayedVOICE_Implements(name, delayed);
	}

	public static void PlaySingleVOICE( string name )
	{
		if (muteVOICE) return;
		instance.PlaySingleVOICE_Implements(name);
	}

	public static void StopBGM()
	{
		instance.StopBGM_Implements();
	}

	public static void StopLoopSE()
	{
		instance.StopLoopSE_Implements();
	}

	public static void ClearCache()
	{
		instance.ClearCache_Implements();
	}
	
	public static void PreLoad( string xlsName )
	{
		instance.PreLoad_Implements(xlsName);
	}

	public static void CancelPreLoad()
	{
		instance.CancelPreLoad_Implements();
	}
	

	/// <summary>
	/// Uses double-checked locking on a volatile field. The first access creates a GameObject,
	/// which Unity allows only on the main thread.
	/// </summary>
	public static AudioPlayer instance
	{
		get
		{
			if (instance__ != null) return instance__;
			lock (syncRoot__) return instance__ ?? (instance__ = new AudioPlayer());
		}
	}

	private AudioPlayer()
	{
		// self must be assigned before the sources are built, because AddAudioSource2D adds its
		// components to the static self.
		self = new GameObject(_OBJECT_NAME_);
		// Keeps the sources and whatever they are playing alive across scene loads.
		GameObject.DontDestroyOnLoad(self);
		sources = new Dictionary<SourceType, AudioSource>() {
			{ SourceType.BGM, AddAudioSource2D(loop: true) },
			{ SourceType.BGM_ONESHOT, AddAudioSource2D() },
			{ SourceType.SE_ONESHOT, AddAudioSource2D() },
			{ SourceType.SE_SINGLE, AddAudioSource2D() },
			{ SourceType.SE_DELAY, AddAudioSource2D() },
			{ SourceType.SE_LOOP, AddAudioSource2D(loop: true) },
			{ SourceType.VOICE_ONESHOT, AddAudioSource2D() },
			{ SourceType.VOICE_SINGLE, AddAudioSource2D() },
			{ SourceType.VOICE_DELAY, AddAudioSource2D() },
		};
		audioCache = new Dictionary<string, Dictionary<string, AudioClip>>() {
			{ "bgm", new Dictionary<string, AudioClip>() },
			{ "se", new Dictionary<string, AudioClip>() },
			{ "voice", new Dictionary<string, AudioClip>() },
		};
		// Loaded once. Every name lookup for playback uses this list, while preloading uses a
		// separate list passed to PreLoad.
		audioList = Resources.Load<AudioList>("AudioXLS/" + _LIST_NAME_);

		// BGM starts at volume 0.6 and not the AudioSource default of 1. The SE and voice sources
		// stay at 1.
		const float MARGIN_OF_VOLUME_FOR_BGM = 0.6f;
		SetVolumeBGM(MARGIN_OF_VOLUME_FOR_BGM);
	}

	/// <summary>
	/// Setting spatialBlend to 0 makes the source fully 2D, so position does not change its
	/// loudness.
	/// </summary>
	private static AudioSource AddAudioSource2D( bool loop = false )
	{
		var source = self.AddComponent<AudioSource>();
		source.bypassEffects = false;
		source.bypassListenerEffects = false;
		source.playOnAwake = false;
		source.spatialize = false;
		source.reverbZoneMix = 0.0f;
		source.spatialBlend = 0.0f;
		source.loop = loop;
		return source;
	}

	/// <summary>
	/// Calls to this method are removed at compile time unless AUDIO_PLAYER_IMPLEMENTS_LOGOUT is
	/// defined.
	/// </summary>
	[System.Diagnostics.Conditional("AUDIO_PLAYER_IMPLEMENTS_LOGOUT")]
    private static void Logout(object message)
    {
    }

	[System.Diagnostics.Conditional("AUDIO_PLAYER_IMPLEMENTS_LOGOUT")]
	private static void Logout(object message, UnityEngine.Object context)
	{
	}

    /// <summary>
    /// One loading slot. finished is true while the slot is idle. Execution sets it to false and
    /// either callback sets it back to true. On failure nothing is added to the cache, and the
    /// preload moves on.
    /// </summary>
    private class Preloader
    {
        public Preloader()
        {
            finished = true;
        }

        public bool finished { get; private set; }

        public void Execution( string bundleName, int version, int checksum, string audioName, Dictionary<string, AudioClip> cache)
        {
            this.audioName = audioName;
            this.cache = cache;

            finished = false;

            var versionData = new AssetBundleVersion(bundleName, version, checksum);
            Util.AssetBundleLoadAsync(
                  abv:                versionData
                , succeed:            OnSucceed
                , failed:             OnFailed
            );
        }

        void OnSucceed( AssetBundle bundle, bool fromCache )
        {
            cache[audioName] = bundle.GetMainAsset<AudioClip>();
            finished = true;
        }

        void OnFailed( string errorMessage )
        {
            finished = true;
        }
        private string audioName;
        private Dictionary<string, AudioClip> cache;
    }

    const string PreloadCoroutineTag = "PRELOAD_AUDIO__";

    /// <summary>
    /// Queues only the entries that are not cached yet. Each pass hands queued entries to idle
    /// slots out of ten. Example: with 25 bundle entries, ten start on the first pass and the rest
    /// start as slots free up on later frames.
    /// </summary>
    private IEnumerator PreLoadCoroutine(AudioList preloadList)
    {
        var preLoader = new Preloader[10];

        var audioNameFilePaths = new Queue<Pair<string, AudioList.Param>>();

        foreach(var sheet in preloadList.sheets)
        {
            foreach(var param in sheet.list)
            {
                if (!audioCache[sheet.name].ContainsKey(param.name))
                {
                    audioNameFilePaths.Enqueue(new Pair<string, AudioList.Param>(sheet.name, param));
                }
            }
        }

        // Keeps looping while entries are still queued or any slot is still loading, so
        // isPreloaded is set only after the last load ends.
        while (0 < audioNameFilePaths.Count || preLoader.Any(l => l != null && !l.finished))
        {
            for(int i = 0 ; i < preLoader.Length ; ++i)
            {
                if (preLoader[i] == null)
                {
                    preLoader[i] = new Preloader();
                }
                if (!preLoader[i].finished || audioNameFilePaths.Count == 0)
                {
                    continue;
                }
                var pair = audioNameFilePaths.Dequeue();
                var sheetName = pair.a;
                var audioName = pair.b.name;

                string path = pair.b.path;

                int version  = pair.b.version;
                int checksum = pair.b.checksum_android;

                // A version of 0 means the clip is loaded right away from Resources. The slot
                // stays idle, and because of continue it takes no other entry in this pass.
                if (version == 0)
                {
                    audioCache[sheetName][audioName] = Resources.Load<AudioClip>(path);
                    continue;
                }
                preLoader[i].Execution(path, version, checksum, audioName, audioCache[sheetName]);
            }
            // Yields one frame only if some slot is busy. When every slot is idle, for example
            // because all dequeued entries came from Resources, the loop runs again without
            // yielding. Every slot is non-null here because the loop above filled them all.
            foreach (var l in preLoader.Where( l => !l.finished))
            {
                yield return null;
                break;
            }
        }

        isPreloaded = true;

    }

	/// <summary>
	/// Looks up a name from a file path. Returns an empty string when the sheet or the path is not
	/// found.
	/// </summary>
	string GetAudioName( string sheetName, string filePath )
	{
		var sheet = audioList.sheets.Find(s => s.name == sheetName);
		if (sheet == null)
		{
			return string.Empty;
		}
		var param = sheet.list.Find(p => p.path == filePath);
		if (param == null)
		{
			return string.Empty;
		}
		return param.name;
	}

	/// <summary>
	/// Expects the sheet and name to exist. Otherwise Find returns null and the member access
	/// throws. The version and checksum helpers below follow the same rule.
	/// </summary>
	string GetAudioFilePath( string sheetName, string audioName )
	{
		var sheet = audioList.sheets.Find(s => s.name == sheetName);
		var param = sheet.list.Find(p => p.name == audioName);
		return param.path;
	}

    int GetAudioVersion(string sheetName, string audioName)
    {
        var sheet = audioList.sheets.Find(s => s.name == sheetName);
        var param = sheet.list.Find(p => p.name == audioName);
        return param.version;
    }

    int GetAudioCheckSum(string sheetName, string audioName)
    {
        var sheet = audioList.sheets.Find(s => s.name == sheetName);
        var param = sheet.list.Find(p => p.name == audioName);
        return param.checksum_android;
    }

	/// <summary>
	/// Calls completed synchronously on a cache hit or a Resources load. A Resources result is
	/// cached even when it is null, and Play then ignores it. A bundle load calls completed only on
	/// success. After a failure nothing is cached or played, and the next request tries again.
	/// </summary>
	void CachingAudio( string sheetName, string audioName, System.Action completed )
	{
		if (audioCache[sheetName].ContainsKey(audioName))
		{
			completed();
			return;
		}
		
		string path = GetAudioFilePath(sheetName, audioName);

		var version = GetAudioVersion(sheetName, audioName);
		var checkSum = GetAudioCheckSum(sheetName, audioName);

        if (version == 0)
        {
            AudioClip temp = Resources.Load<AudioClip>(path);
            audioCache[sheetName][audioName] = temp;
            completed();
            return;
        }

        var versionData = new AssetBundleVersion(path, version, checkSum);
        Util.AssetBundleLoadAsync(
              abv: versionData
            , succeed: (AssetBundle bundle, bool fromCache) => 
                      { 
				         audioCache[sheetName][audioName] = bundle.GetMainAsset<AudioClip>(); 
                         completed(); 
                      }
            , failed: (string errorMessage) => { }
        );
	}

	void SafetyPlay( AudioSource source, string sheetName, string audioName )
	{
        // Reads the cache inside the callback, because the clip only exists after CachingAudio has
        // stored it.
        CachingAudio(sheetName, audioName, () => Play(source, audioCache[sheetName][audioName]));
	}

	void SafetyPlayDelayed( AudioSource source, string sheetName, string audioName, float delayed )
	{
		// Removes the time spent loading from the delay, using real time so that timeScale has no
		// effect. Example: a 2 s delay with a 0.5 s bundle load plays after 1.5 s. With a 3 s load
		// the delay is clamped to 0 and the clip plays at once.
		var beginTime = Time.realtimeSinceStartup;

		CachingAudio(sheetName, audioName, () =>
		{
			delayed -= (Time.realtimeSinceStartup - beginTime);
			PlayDelayed(source, audioCache[sheetName][audioName], Mathf.Max(0, delayed));
		});
	}

	void SafetyPlayOneShot( AudioSource source, string sheetName, string audioName )
	{
        CachingAudio(sheetName, audioName, () => PlayOneShot(source, audioCache[sheetName][audioName]));
	}

	/// <summary>
	/// Assigning the clip and calling Play cuts off whatever this source was playing. This is why
	/// SINGLE and BGM channels play one sound at a time.
	/// </summary>
	void Play( AudioSource source, AudioClip audio )
	{
		if (audio == null)
		{
			return;
		}
		source.clip = audio;
		source.Play();
	}

	void PlayDelayed( AudioSource source, AudioClip audio, float delayed )
	{
		if (audio == null)
		{
			return;
		}
		source.clip = audio;
		source.PlayDelayed(delayed);
	}

	void PlayOneShot( AudioSource source, AudioClip audio )
	{
		if (audio == null)
		{
			return;
		}
		// The source volume is also passed as volumeScale, which Unity multiplies by the source's
		// own volume. At volume 0.5, one-shots play at 0.25.
		source.PlayOneShot(audio, source.volume);
	}

	bool IsPlaying( SourceType type )
	{
		// self is a Unity object, so this is also true after it has been destroyed. The getters
		// then report false or 0 and the setters do nothing.
		if (self == null)
		{
			return false;
		}
		return sources[type].isPlaying;
	}

	bool IsPlayingByAny()
	{
		if (self == null)
		{
			return false;
		}

		return sources.Any(kv => kv.Value.isPlaying);
	}

	bool GetMuteBGM()
	{
		if (self == null)
		{
			return false;
		}
		return sources[SourceType.BGM].mute;
	}

	void SetMuteBGM( bool mute )
	{
		if (self == null)
		{
			return;
		}
		sources[SourceType.BGM].mute = sources[SourceType.BGM_ONESHOT].mute = mute;
	}

	bool GetMuteSE()
	{
		if (self == null)
		{
			return false;
		}
		return sources[SourceType.SE_ONESHOT].mute;
	}

	void SetMuteSE( bool mute )
	{
		if (self == null)
		{
			return;
		}
		sources[SourceType.SE_ONESHOT].mute = sources[SourceType.SE_LOOP].mute = sources[SourceType.SE_DELAY].mute = sources[SourceType.SE_SINGLE].mute = mute;
	}

	bool GetMuteVOICE()
	{
		if (self == null)
		{
			return false;
		}
		return sources[SourceType.VOICE_ONESHOT].mute;
	}

	void SetMuteVOICE( bool mute )
	{
		if (self == null)
		{
			return;
		}
		sources[SourceType.VOICE_ONESHOT].mute = sources[SourceType.VOICE_DELAY].mute = sources[SourceType.VOICE_SINGLE].mute = mute;
	}

	float GetVolumeBGM()
	{
		if (self == null)
		{
			return 0.0f;
		}
		return sources[SourceType.BGM].volume;
	}

	void SetVolumeBGM( float volume )
	{
		if (self == null)
		{
			return;
		}
		sources[SourceType.BGM].volume = sources[SourceType.BGM_ONESHOT].volume = volume;
	}

	float GetVolumeSE()
	{
		if (self == null)
		{
			return 0.0f;
		}
		return sources[SourceType.SE_ONESHOT].volume;
	}

	void SetVolumeSE( float volume )
	{
		if (self == null)
		{
			return;
		}
		sources[SourceType.SE_ONESHOT].volume = sources[SourceType.SE_LOOP].volume = sources[SourceType.SE_DELAY].volume = sources[SourceType.SE_SINGLE].volume = volume;
	}

	float GetVolumeVOICE()
	{
		if (self == null)
		{
			return 0.0f;
		}
		return sources[SourceType.VOICE_ONESHOT].volume;
	}

	void SetVolumeVOICE( float volume )
	{
		if (self == null)
		{
			return;
		}
		sources[SourceType.VOICE_ONESHOT].volume = sources[SourceType.VOICE_DELAY].volume = sources[SourceType.VOICE_SINGLE].volume = volume;
	}

	void PlayBGM_Implements( string audioName )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlay(sources[SourceType.BGM], "bgm", audioName);
	}

	void PlayDelayedBGM_Implements( string audioName, float delayed )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlayDelayed(sources[SourceType.BGM], "bgm", audioName, delayed);
	}

	void PlayOneShotBGM_Implements( string audioName )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlayOneShot(sources[SourceType.BGM_ONESHOT], "bgm", audioName);
	}

	void PlaySE_Implements( string audioName )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlayOneShot(sources[SourceType.SE_ONESHOT], "se", audioName);
	}

	void PlaySingleSE_Implements( string audioName )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlay(sources[SourceType.SE_SINGLE], "se", audioName);
	}

	void PlayDelayedSE_Implements( string audioName, float delayed )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlayDelayed(sources[SourceType.SE_DELAY], "se", audioName, delayed);
	}

	void PlayLoopSE_Implements( string audioName )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlay(sources[SourceType.SE_LOOP], "se", audioName);
	}

	void PlayVOICE_Implements( string audioName )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlayOneShot(sources[SourceType.VOICE_ONESHOT], "voice", audioName);
	}

	void PlayDelayedVOICE_Implements( string audioName, float delayed )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlayDelayed(sources[SourceType.VOICE_DELAY], "voice", audioName, delayed);
	}

	void PlaySingleVOICE_Implements( string audioName )
	{
		if (self == null)
		{
			return;
		}
		SafetyPlay(sources[SourceType.VOICE_SINGLE], "voice", audioName);
	}

	/// <summary>
	/// Stops only the looping BGM source. A clip started through PlayOneShotBGM plays to its end.
	/// </summary>
	void StopBGM_Implements()
	{
		if (isPlayingBGM)
		{
			sources[SourceType.BGM].Stop();
		}
	}

	void StopLoopSE_Implements()
	{
		if (isPlayingLoopSE)
		{
			sources[SourceType.SE_LOOP].Stop();
		}
	}

	void ClearCache_Implements()
	{
		if (self == null)
		{
			return;
		}

		// Saved before CancelPreLoad, because that call sets isPreloaded to false.
		bool wasPreloaded = isPreloaded;
		CancelPreLoad();

		bool playing = false;

		// Clips are removed only from idle sources. A source that is still playing keeps its clip.
		foreach (var kv in sources)
		{
			if (kv.Value.isPlaying)
			{
				playing = true;
			}
			else
			{
				kv.Value.clip = null;
			}
		}

		// Assets are unloaded only when no source is playing. The preload list is released only if
		// its preload had finished.
		if (playing == false)
		{
			foreach(var sheet in audioList.sheets)
			{
				foreach(var param in sheet.list)
				{
					AssetLoader.Unload(param.path);
				}
			}
            
            if (wasPreloaded && (preloadList != null))
            {
                foreach (var sheet in preloadList.sheets)
                {
                    foreach (var param in sheet.list)
                    {
                        AssetLoader.Unload(param.path);
                    }
                }
                preloadList = null;
            }
		}

		// All per-sheet caches are emptied even when something is playing, so the next request
		// loads its clip again.
		foreach (var kv in audioCache)
		{
			kv.Value.Clear();
		}
	}

	void PreLoad_Implements( string xlsName )
	{
        // When every category is muted, nothing would play, so the preload is marked done without
        // loading anything.
        if(muteBGM && muteSE && muteVOICE)
        {
            isPreloaded = true;
            return;
        }
        
		// The list is loaded before the cancel. The cancel stops an earlier run with the same tag,
		// and the new coroutine keeps running across scene changes.
		preloadList = Resources.Load<AudioList>(string.Format("AudioXLS/{0}", xlsName));

        CancelPreLoad();
        CoroutineProxy.ExecutionBeyondScene(
              coroutine: PreLoadCoroutine( preloadList )
            , id: PreloadCoroutineTag
        );
	}

	void CancelPreLoad_Implements()
	{
        CoroutineProxy.Cancel( PreloadCoroutineTag );
        isPreloaded = false;
	}

	/// <summary>
	/// All state is static so that static helpers such as AddAudioSource2D can use it. There is one
	/// instance, so this state belongs to it.
	/// </summary>
	static object syncRoot__ = new object();
	static volatile AudioPlayer instance__;
	static GameObject self;
	static Dictionary<SourceType, AudioSource> sources;
	static AudioList audioList;
    static AudioList preloadList;
    static Dictionary<string, Dictionary<string, AudioClip>> audioCache;
}
