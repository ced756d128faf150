using UnityEngine;

public class SoundManager : MonoBehaviour {
	public static SoundManager instance;

	public AudioClip sfxClick;
	public AudioClip sfxScore;
	public AudioClip sfxScoreCombo;
	public AudioClip sfxJump;
	public AudioClip sfxCollision;
	public AudioClip sfxThunder;
	public AudioClip sfxCoin;

	private AudioSource m_AudioSource;

	private void Awake() {
		if (instance == null) {
			instance = this;
		}
		else {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	public static SoundManager getInstance() {
		if (instance == null) {
			GameObject go = Instantiate(new GameObject());
			go.name = "SoundManager";
			go.AddComponent<SoundManager>();
			instance = go.GetComponent<SoundManager>();
		}
		return instance;
	}

	public void PlaySound(AudioClip clip, bool loop = false, float volume = 1f) {
		if (!GameConfig.GetSoundOn() || clip == null) {
			return;
		}
		if (m_AudioSource == null) {
			m_AudioSource = GetComponent<AudioSource>();
			if (m_AudioSource == null) {
				m_AudioSource = gameObject.AddComponent<AudioSource>();
			}
		}
		if (loop) {
			m_AudioSource.clip = clip;
			m_AudioSource.loop = true;
			m_AudioSource.volume = volume;
			m_AudioSource.Play();
		}
		else {
			m_AudioSource.PlayOneShot(clip, volume);
		}
	}
}
