using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music and effects by id, each through its own AudioSource, with clips loaded from
/// Resources "sounds/<id>" (a missing clip is null and plays nothing). The mute flags start from
/// the PlayerPrefs keys SettingsPopup writes, 1 meaning muted.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;

	const string SOUNDS_PATH = "sounds/";
	const string MUTE_MUSIC_KEY = "MuteMusic";
	const string MUTE_SFX_KEY = "MuteSFX";

	AudioSource _music;
	string _musicId;
	Dictionary<string, AudioSource> _sfx = new Dictionary<string, AudioSource>();
	bool _muteAll;
	bool _muteMusic;
	bool _muteSfx;

	void Awake()
	{
		Instance = this;
		_muteMusic = PlayerPrefs.GetInt(MUTE_MUSIC_KEY) == 1;
		_muteSfx = PlayerPrefs.GetInt(MUTE_SFX_KEY) == 1;
		_muteAll = _muteMusic && _muteSfx;
		_music = gameObject.AddComponent<AudioSource>();
		_music.loop = true;
	}

	/// <summary>
	/// The player's setting, stored in both keys; it silences music and effects whatever the
	/// other two flags say.
	/// </summary>
	public bool muteAllSound {
		get { return _muteAll; }
		set {
			_muteAll = value;
			PlayerPrefs.SetInt(MUTE_MUSIC_KEY, value ? 1 : 0);
			PlayerPrefs.SetInt(MUTE_SFX_KEY, value ? 1 : 0);
			UpdateMusic();
		}
	}

	/// <summary>
	/// Also set for a while by SlotUnlockedPopup, so it is not stored; muting stops the music and
	/// unmuting resumes the current one.
	/// </summary>
	public bool muteMusic {
		get { return _muteMusic; }
		set { _muteMusic = value; UpdateMusic(); }
	}

	public bool muteSfx {
		get { return _muteSfx; }
		set { _muteSfx = value; }
	}

	void UpdateMusic()
	{
		if (_muteAll || _muteMusic) {
			_music.Stop();
		} else if (_musicId != null && !_music.isPlaying) {
			_music.Play();
		}
	}

	/// <summary>
	/// While muted the id is only remembered, to start on unmute; the music already playing is
	/// not restarted.
	/// </summary>
	public void playMusic(string id)
	{
		StopAllCoroutines();
		_music.volume = 1f;
		if (id != _musicId) {
			_music.Stop();
			_music.clip = Resources.Load(SOUNDS_PATH + id) as AudioClip;
			_musicId = id;
		}
		UpdateMusic();
	}

	public void stopMusic()
	{
		StopAllCoroutines();
		_music.Stop();
		_musicId = null;
	}

	public void fadeOutMusic()
	{
		StopAllCoroutines();
		StartCoroutine(FadeOut());
	}

	IEnumerator FadeOut()
	{
		for (float volume = _music.volume; volume > 0f; volume -= 0.1f) {
			_music.volume = volume;
			yield return new WaitForSeconds(0.1f);
		}
		_music.Stop();
		_musicId = null;
	}

	public void playSfx(string id)
	{
		playSfx(id, 1f, SoundInterruptType.DontCare);
	}

	/// <summary>
	/// DontCare and Interrupt restart the id; DontInterrupt leaves it alone while it plays;
	/// DontInterruptButInterruptOthers does the same but otherwise stops every other effect first.
	/// </summary>
	public void playSfx(string id, float volume, SoundInterruptType interrupt)
	{
		// LinesContainerScript passes an empty id for line counts it has no sound for.
		if (_muteAll || _muteSfx || string.IsNullOrEmpty(id)) return;
		AudioSource source;
		if (!_sfx.TryGetValue(id, out source)) {
			source = gameObject.AddComponent<AudioSource>();
			source.clip = Resources.Load(SOUNDS_PATH + id) as AudioClip;
			_sfx.Add(id, source);
		}
		bool keepPlaying = interrupt == SoundInterruptType.DontInterrupt || interrupt == SoundInterruptType.DontInterruptButInterruptOthers;
		if (keepPlaying && source.isPlaying) return;
		if (interrupt == SoundInterruptType.DontInterruptButInterruptOthers) {
			foreach (AudioSource other in _sfx.Values) other.Stop();
		}
		source.volume = volume;
		source.Play();
	}

	public void stopSfx(string id)
	{
		AudioSource source;
		if (_sfx.TryGetValue(id, out source)) source.Stop();
	}
}
