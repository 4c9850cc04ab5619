using UnityEngine;
using UnityEngine.UI;

// управляет звуками
public class AudioManager : MonoBehaviour {

	public AudioClip spawnC; // звук спавна нового мяча
	public AudioClip selectC; // звук выбора мяча
	public AudioClip dropC; // звук броска мяча
	public AudioClip combineC; // звук слияния мяча
	public AudioClip undoSound; // звук шага назад
	public AudioClip addSound; // звук добавления мяча

	public AudioSource aSource; // звуковой источник

	// включен ли звук
	public static bool audioOn;

	// синглтон
	public static AudioManager instance;

	// ссылка на иконку включения звука
	public Image audioImage;

	// цвет иконки выключенного звука
	public Color audioOff;

	// подготавливает синглтон
	void Awake () {
		// Each new instance overwrites the reference; duplicates are not removed.
		instance = this;
	}

	// проигрывает звук спавна
	public void PlaySpawnSound () {
		// Every Play method is silent while audioOn is false.
		if (audioOn) {
			aSource.PlayOneShot (spawnC);
		}
	}

	// проигрывает звук выбора
	public void PlaySelectSound () {
		if (audioOn) {
			aSource.PlayOneShot (selectC);
		}
	}

	// проигрывает звук броска
	public void PlayDropSound () {
		if (audioOn) {
			aSource.PlayOneShot (dropC);
		}
	}

	// проигрывает звук слияния
	public void PlayCombineSound () {
		if (audioOn) {
			aSource.PlayOneShot (combineC);
		}
	}

	// проигрывает звук шага назад
	public void PlayUndoSound () {
		if (audioOn) {
			aSource.PlayOneShot (undoSound);
		}
	}

	// проигрывает звук добавления мяча
	public void PlayAddSound () {
		if (audioOn) {
			aSource.PlayOneShot (addSound);
		}
	}

	// инициализирует звук
	public void InitAudio () {
		// This sets only the icon; audioOn must already hold the stored setting. Gray means on.
		if (audioOn)
			audioImage.color = Color.gray;
		else
			audioImage.color = audioOff;
	}

	// выключает-включает звук
	public void SwitchAudio() {
		// This flips the flag and stores it as "sound" = 1 or 0 so it persists.
		if (audioOn) {
			audioOn = false;
			PlayerPrefs.SetInt ("sound",0);
			audioImage.color = audioOff;
		} else {
			audioOn = true;
			PlayerPrefs.SetInt ("sound",1);
			audioImage.color = Color.gray;
		}
	}
}
