/*
 * Plays background music on one AudioSource and sound effects on a growing pool of AudioSources
 * added to one object. Music and effects are each switched by a PlayerPrefs flag stored as 1 or 0
 * under isBGM and isSFX. Every effect call takes a source from GetOrCreateAudioSource, sets its
 * loop, volume and clip, then plays; the looping call also hands the source back to the caller.
 * The pause, resume and stop methods walk the pool list, so they reach only sources made through
 * the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;

public class SoundHandler : MonoBehaviour {
	/// <summary>
	/// Set in Awake; other scripts play sounds through it.
	/// </summary>
	public static SoundHandler Instance;
	private SFX test;

	[SerializeField]
	private AudioSource m_bgmAudioSource;

	[SerializeField]
	private GameObject m_sfxAudioObject;

	[SerializeField]
	private List<AudioClip> m_bgmAudioList;

	[SerializeField]
	private List<AudioClip> m_sfxAudioList;

	/// <summary>
	/// Replaced by an empty list in Awake, after which it holds every effect source the pool has
	/// created.
	/// </summary>
	[SerializeField]
	private List<AudioSource> m_sfxAudioSourceList;

	[SerializeField]
	private List<AudioClip> m_sfxPantyCollectList;

	[SerializeField]
	private List<AudioClip> m_sfxResidentHitList;

	[SerializeField]
	private List<AudioClip> m_sfxObjectHitList;

	[SerializeField]
	private List<AudioClip> m_sfxBlockerList;

	[SerializeField]
	private List<AudioClip> m_sfxPantyBackgroundList;
	
	[SerializeField]
	private List<AudioClip> m_sfxPantyList;

	[SerializeField]
	private Text m_textLog;

	private float m_bgmVolume;
	private float m_sfxVolume;

	private bool m_bgmPaused;
	private bool m_sfxPaused;

	private bool m_sfxEnabled;
	private bool m_bgmEnabled;

	/// <summary>
	/// Idle sources found during an earlier scan, handed out before the pool is scanned again.
	/// </summary>
	private Stack<AudioSource> m_availSfxAudioList;

	private SFX[] m_sfxList = { SFX.button_confirm, SFX.button_cancel } ;
	
	public enum PANTY_SFX {
		normal,
		granny,
		special
	};
	public enum BLOCKER_SFX {
		penguin,
		paint,
		police
	};
	public enum OBJECT_SFX {
		trash_post,
		cake,
		burger,
		icecream,
		cart,
		truck,
		building
	};
	public enum RESIDENT_SFX {
		intimidated,
		panty_comment
	};
	public enum BGM {
		menu,
		ingame
	};
	/// <summary>
	/// Values index m_sfxAudioList directly, so the inspector list must keep this order.
	/// </summary>
	public enum SFX {
		button_confirm, //0
		button_cancel, //1
		generic_hit, //2
		bogart_jump_side, //3
		bogart_jump_up, //4
		bogart_jump_down, //5
		bogart_caught, //6
		collect_smelly, //7
		object_poop, //8
		game_over, //9
		collect_panty, //10
		bogart_caught_helicopter, //11
		shield_on, //12
		shield_hit, //13
		collect_panty_double, //14
		game_base_hit, //15
		camera_shutter, //16
		purchase_success, //17
		bonus_panties, //18
		stamp_hit, //19
		powerup_ready, //20
		parachute_use, //21
		pot_shake, //22
		potato_build_up, //23
		bogart_walk, //24
		hiscore_achievement, //25
		pot_fall, //26
		open_building //27
	}

	
	/// <summary>
	/// A missing key counts as enabled and is saved as 1, so first launch starts with music
	/// playing.
	/// </summary>
	void Awake () {
		Instance = this;

		m_sfxAudioSourceList = new List<AudioSource> ();
		m_availSfxAudioList = new Stack<AudioSource> ();

		if (PlayerPrefs.HasKey ("isBGM")) {
			if (PlayerPrefs.GetInt ("isBGM") == 1) {
				m_bgmEnabled = true;
				m_bgmAudioSource.Play();
			} else {
				m_bgmEnabled = false;
				m_bgmAudioSource.Stop();
			}
		} else {
			m_bgmEnabled = true;
			PlayerPrefs.SetInt ("isBGM", 1);
			m_bgmAudioSource.Play();
		}

		
		if (PlayerPrefs.HasKey ("isSFX")) {
			if (PlayerPrefs.GetInt ("isSFX") == 1) {
				m_sfxEnabled = true;
			} else {
				m_sfxEnabled = false;
			}
		} else {
			PlayerPrefs.SetInt ("isSFX", 1);
			m_sfxEnabled = true;
		}
	}

	void OnApplicationFocus(bool p_focusStatus) {
	}
	
	/// <summary>
	/// On pause each playing source is paused and flagged; on resume only flagged ones are resumed,
	/// so music turned off by the toggle stays off.
	/// </summary>
	void OnApplicationPause(bool p_pauseStatus) {
		if (p_pauseStatus) {
			if (m_bgmAudioSource.isPlaying) {
				m_bgmAudioSource.Pause();
				m_bgmPaused = true;
			}

			foreach(AudioSource soundSource in m_sfxAudioSourceList) {
				if (soundSource.isPlaying) {
					soundSource.Pause();
					m_sfxPaused = true;
				}
			}
		} else {
			if (m_bgmPaused) {
				m_bgmAudioSource.UnPause();
				m_bgmPaused = false;
			}

			if (m_sfxPaused) {
				foreach(AudioSource soundSource in m_sfxAudioSourceList) {
					if (!soundSource.isPlaying) {
						soundSource.UnPause();
					}
				}
				m_sfxPaused = false;
			}
		}
	}

	/// <summary>
	/// Example: with four sources where 1 and 3 are idle, the scan returns 1 and pushes 3, and the
	/// next call pops 3 without scanning. With none idle a new AudioSource is added to
	/// m_sfxAudioObject and joins the pool, so the pool grows to the most effects heard at once.
	/// </summary>
	AudioSource GetOrCreateAudioSource()
	{
		AudioSource reusableAudioSource = null;
		
		if (m_availSfxAudioList.Count > 0) {
			return m_availSfxAudioList.Pop();
		}

			for (int i = 0; i < m_sfxAudioSourceList.Count; i++) {
				if (!m_sfxAudioSourceList [i].isPlaying) {
					if (reusableAudioSource == null) {
						reusableAudioSource = m_sfxAudioSourceList [i];
					} else {
						m_availSfxAudioList.Push(m_sfxAudioSourceList[i]);
					}
				}
			}

		if(reusableAudioSource == null)
		{
			reusableAudioSource = m_sfxAudioObject.AddComponent<AudioSource>();
			m_sfxAudioSourceList.Add(reusableAudioSource);
		}
		
		return reusableAudioSource;
	}
	
	/// <summary>
	/// The choice is saved right away, so the Awake check restores it on the next launch.
	/// </summary>
	public void ToggleBGM(Toggle p_toggle) {
		int value = p_toggle.isOn ? 1 : 0;
		//send value to playerprefs
		PlayerPrefs.SetInt ("isBGM", value);

		if (value == 1) {
			m_bgmEnabled = true;
			m_bgmAudioSource.Play();
		} else {
			m_bgmEnabled = false;
			m_bgmAudioSource.Stop();
		}
	}

	/// <summary>
	/// Only gates later calls; effects already playing carry on.
	/// </summary>
	public void ToggleSFX(Toggle p_toggle) {
		int value = p_toggle.isOn ? 1 : 0;
		//send value to playerprefs
		PlayerPrefs.SetInt ("isSFX", value);
		
		if (value == 1) {
			m_sfxEnabled = true;
		} else {
			m_sfxEnabled = false;
		}
	}

	/// <summary>
	/// Clip and volume change even while music is off, so turning it on later plays the new track.
	/// </summary>
	public void ChangeBGM(BGM p_bgm, float p_volume) {
		m_bgmAudioSource.clip = m_bgmAudioList [(int)p_bgm];
		m_bgmAudioSource.volume = p_volume;
		if (m_bgmEnabled) {
			m_bgmAudioSource.Play ();
		}
	}

	/// <summary>
	/// Volume is 1 when none is given; pitch is set between 0.9 and 1.2 only on request and is
	/// otherwise reset to 1 because the source may be reused.
	/// </summary>
	public void PlaySFX(SFX p_sfx, float? p_volume = null, bool p_willPitchShift = false) {
		if (m_sfxEnabled) {
			AudioSource sfxAudioSource = GetOrCreateAudioSource ();
			sfxAudioSource.loop = false;
			if (p_volume.HasValue) {
				sfxAudioSource.volume = p_volume.Value;
			} else {
				sfxAudioSource.volume = 1;
			}
			if (p_willPitchShift) {
				sfxAudioSource.pitch = Random.Range (0.9f, 1.2f);
			} else {
				sfxAudioSource.pitch = 1f;
			}
			sfxAudioSource.clip = m_sfxAudioList [(int)p_sfx];
			sfxAudioSource.Play ();
		}
	}

	public void PlaySpecificSFX(int p_sfx) {
		if (m_sfxEnabled) {
			AudioSource sfxAudioSource = GetOrCreateAudioSource ();
			sfxAudioSource.loop = false;
			sfxAudioSource.volume = 1;
			sfxAudioSource.clip = m_sfxAudioList [p_sfx];
			sfxAudioSource.Play ();
		}
	}

	/// <summary>
	/// The last clip is the special one and the one before it the granny one; normal picks below
	/// those, since integer Random.Range excludes its upper bound. With five clips, normal uses 0
	/// to 2, granny 3 and special 4.
	/// </summary>
	public void PlayCollectSFX(PANTY_SFX p_sfx) {
		if (m_sfxEnabled) {
			AudioSource sfxAudioSource = GetOrCreateAudioSource ();
			sfxAudioSource.loop = false;
			sfxAudioSource.volume = 1;

			if (p_sfx == PANTY_SFX.special) {
				sfxAudioSource.clip = m_sfxPantyCollectList [m_sfxPantyCollectList.Count - 1];
			} else if (p_sfx == PANTY_SFX.granny) {
				sfxAudioSource.clip = m_sfxPantyCollectList [m_sfxPantyCollectList.Count - 2];
			} else if (p_sfx == PANTY_SFX.normal) {
				sfxAudioSource.clip = m_sfxPantyCollectList [Random.Range(0, m_sfxPantyCollectList.Count - 2)];
			}

			sfxAudioSource.Play ();
		}
	}
	

	public void PlayResidentSFX(int p_sfx) {
		if (m_sfxEnabled) {
			AudioSource sfxAudioSource = GetOrCreateAudioSource ();
			sfxAudioSource.loop = false;
			sfxAudioSource.volume = 1;
			sfxAudioSource.clip = m_sfxResidentHitList [p_sfx];
			sfxAudioSource.Play ();
		}
	}


	public void PlayObjectSFX(int p_sfx) {
		if (m_sfxEnabled) {
			AudioSource sfxAudioSource = GetOrCreateAudioSource ();
			sfxAudioSource.loop = false;
			sfxAudioSource.volume = 1;
			sfxAudioSource.clip = m_sfxObjectHitList [p_sfx];
			sfxAudioSource.Play ();
		}
	}


	public void PlayBlockerSFX(int p_sfx) {
		if (m_sfxEnabled) {
			AudioSource sfxAudioSource = GetOrCreateAudioSource ();
			sfxAudioSource.loop = false;
			sfxAudioSource.volume = 0.6f;
			sfxAudioSource.clip = m_sfxBlockerList [p_sfx];
			sfxAudioSource.Play ();
		}
	}
	
	/// <summary>
	/// p_isBG picks the list: null uses the main effect list, true the background list and false
	/// the other panty list. Playing also drops music to 0.1 volume. The returned source loops
	/// until the caller stops it; null comes back when effects are off.
	/// </summary>
	public AudioSource PlayOnLoopSFX(int p_sfx, float p_volume, bool? p_isBG) {
		if (m_sfxEnabled) {
			AudioSource sfxAudioSource = GetOrCreateAudioSource ();

			if (p_isBG != null) {
				if (p_isBG.Value) {

					sfxAudioSource.clip = m_sfxPantyBackgroundList [p_sfx];
				} else {
					sfxAudioSource.clip = m_sfxPantyList [p_sfx];
				}
			} else {
				sfxAudioSource.clip = m_sfxAudioList [p_sfx];
			}

			m_bgmAudioSource.volume = 0.1f;
			sfxAudioSource.loop = true;
			sfxAudioSource.volume = p_volume;

			sfxAudioSource.Play ();
			return sfxAudioSource;
		}

		return null;
	}
	
	public void ChangeBGMVolume(float p_volume) {
		m_bgmAudioSource.volume = p_volume;
	}

	public void StopAllSFX() {
		for (int i = 0; i < m_sfxAudioSourceList.Count; i++) {
			m_sfxAudioSourceList [i].Stop ();
		}
	}

	/// <summary>
	/// Looping sources are muted instead of paused; one-shot sources are paused.
	/// </summary>
	public void PauseAllSFX() {
		for (int i = 0; i < m_sfxAudioSourceList.Count; i++) {
			if (m_sfxAudioSourceList[i].isPlaying) {
				if(m_sfxAudioSourceList[i].loop){
					m_sfxAudioSourceList[i].volume = 0f;
				} else {
					m_sfxAudioSourceList[i].Pause();
				}
			}
		}
	}

	/// <summary>
	/// Looping sources return at 0.2 volume whatever they played at before, and every source not
	/// playing, paused ones included, is unpaused.
	/// </summary>
	public void UnPauseAllSFX() {
		for (int i = 0; i < m_sfxAudioSourceList.Count; i++) {
			if(m_sfxAudioSourceList[i].loop){
				m_sfxAudioSourceList[i].volume = 0.2f;
			}
			
			if (!m_sfxAudioSourceList [i].isPlaying) {
				m_sfxAudioSourceList [i].UnPause ();
			}
		}
	}

	public void StopAllBGM(){
		m_bgmAudioSource.Stop ();
	}
}
