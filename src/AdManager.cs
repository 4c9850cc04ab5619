using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using GooglePlayGames;
using GooglePlayGames.BasicApi;


// управляет рекламами

public class AdManager : MonoBehaviour {

	// синглтон
	public static AdManager instance;

	// ссылка на рекламный интерстишл
	private InterstitialAd inter;

	// ссылка на рекламный баннер
	private BannerView banner;

	// ссылка на борд
	private Board board;

	// кнопка добавить шар
	public Button addButton;

	// кнопка шага назад
	public Button undoButton;

	// загружена ли реклама интерстишл
	public static bool interloaded;

	// закрыта ли реклама интерстишл
	public static bool interClosed;

	// коллбеки для гугл авторизации
	static Action<bool> qb;
	static Action<bool> qc;

	// идентификатор ios-табла лидеров
	private string iosLeader = "com.lanbevex.combinum.leader";

	// подготавливает синглтон
	void Awake () {
		// The first instance survives scene loads; any later copy destroys its own object, so only
		// one AdManager handles ads and sign-in.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else if (instance!=this) {
			Destroy(gameObject);
		}
	}

	// получает ссылку на борд
	void Start () {
		board = Board.instance;

		// запускает статистику
		StartCoroutine (PlayerDuration ());
	}

	// закрывает все рекламы
	public void CloseAllAds() {
		// This stops only a coroutine started by its string name, which is how InitializeAds and
		// CloseInter start AdUpdate.
		StopCoroutine ("AdUpdate");
		if (banner!=null) {
			banner.Hide ();
			banner.Destroy ();
		}
		if (inter!=null) {
			inter.OnAdClosed -= OnInterClosed;
			inter.OnAdLoaded -= OnInterLoaded;
			inter.Destroy ();
		}
		// This unlocks the add and undo buttons and clears the load flag, because the stopped
		// AdUpdate will no longer do it.
		EnableInter ();
		board.removeAds.SetActive (false);
	}

	// запускает статистику продолжительности игры
	IEnumerator PlayerDuration()  {
		// The same dictionary is reused, so each event also carries the earlier keys. The third
		// event, at 1800 s (300 + 300 + 1200), holds 5min, 10min and 30min.
		Dictionary <string, object> eventData = new Dictionary<string,object> ();
		yield return new WaitForSeconds (300);
		eventData.Add ("5min", true);
		Analytics.CustomEvent ("Duration", eventData);
		yield return new WaitForSeconds (300);
		eventData.Add ("10min", true);
		Analytics.CustomEvent ("Duration", eventData);
		yield return new WaitForSeconds (1200);
		eventData.Add ("30min", true);
		Analytics.CustomEvent ("Duration", eventData);
	}

	// восстанавливает все рекламы
	public void RestoreAllAds() {
		InitializeAds ();
		board.removeAds.SetActive (true);
	}

	// включает все рекламы
	public void InitializeAds() {
		RequestBanner ();
		RequestInterstitial ();
		// Outside the editor, add and undo stay locked until AdUpdate sees an interstitial load.
		if (!Application.isEditor) {
			addButton.interactable = false;
			undoButton.interactable = false;
		}
		StartCoroutine ("AdUpdate");
	}

	// запрашивает баннер
	void RequestBanner() {
		string BannerId;
		BannerId = "YOUR_BANNER_AD_UNIT_ID";
		banner = new BannerView (BannerId, AdSize.SmartBanner, AdPosition.Bottom);
		AdRequest request = new AdRequest.Builder ().AddTestDevice("YOUR_TEST_DEVICE_ID_1").AddTestDevice("YOUR_TEST_DEVICE_ID_2").AddTestDevice("YOUR_TEST_DEVICE_ID_3").Build ();
		banner.LoadAd (request);
	}

	// запрашивает интерстишл
	void RequestInterstitial () {
		string InterstitialId;
		InterstitialId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		inter = new InterstitialAd (InterstitialId);
		inter.OnAdClosed += OnInterClosed;
		inter.OnAdLoaded += OnInterLoaded;
		AdRequest request = new AdRequest.Builder ().AddTestDevice ("YOUR_TEST_DEVICE_ID_1").AddTestDevice ("YOUR_TEST_DEVICE_ID_2").AddTestDevice ("YOUR_TEST_DEVICE_ID_3").Build();
		inter.LoadAd (request);
	}

	// выполняется при загрузке интерстишла
	public void OnInterLoaded(object sender, System.EventArgs args) {
		interloaded = true;
	}

	// выполняется при закрытии интерстишла
	public void OnInterClosed(object sender, System.EventArgs args) {
		interClosed = true;
	}

	// закрывает интерстишл
	public void CloseInter() {
		// Handlers are removed before Destroy so the old ad object can no longer set the static
		// flags.
		inter.OnAdClosed -= OnInterClosed;
		inter.OnAdLoaded -= OnInterLoaded;
		inter.Destroy ();
		RequestInterstitial ();
		// This must be reset before AdUpdate restarts, or its close wait would pass at once after
		// the next load.
		interClosed = false;
		StartCoroutine ("AdUpdate");
	}

	// включает кнопки добавления шаров и шага назад
	public void EnableInter() {
		addButton.interactable = true;
		undoButton.interactable = true;
		interloaded = false;
	}

	// показывает интерстишл, если он загружен
	public void ShowInter() {
		// When no ad is loaded, nothing is shown and play goes on.
		if (inter.IsLoaded()) {
			inter.Show ();
		}
	}

	// следит за обновлением интерстишла
	IEnumerator AdUpdate() {
		// This waits for the load callback, unlocks the buttons, waits for the close callback,
		// then replaces the ad and repeats.
		while (!interloaded) {
			yield return null;
		}
		EnableInter ();
		while (!interClosed) {
			yield return null;
		}
		CloseInter ();
	}

	// включает социальные элементы
	public void StartSocialElements () {
		InitializeGooglePlay ();
		SilentSignIn ();
	}

	// открывает таблицу лидеров в Гугл Плей
	public void OpenLeaderBoard() {
		// When the player is not signed in, this only starts sign-in; the board opens on a later
		// call.
		if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
			Authenticate ();
			return;
		}
		PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
	}

	// посылает очки в Гугл Плей
	public void ReportScore() {
		PlayGamesPlatform.Instance.ReportScore (Board.highScore, "YOUR_LEADERBOARD_ID", delegate (bool success) {
			return;
		});
	}

	// инициализирует Гугл Плей
	void InitializeGooglePlay () {
		PlayGamesPlatform.Activate ();
	}

	// пытается неявно авторизоваться в Гугл Плей
	void SilentSignIn () {
		// The true argument asks for silent sign-in. The outcome is stored as "google" = 1 or 0.
		PlayGamesPlatform.Instance.Authenticate (delegate (bool success) {
			if (success) {
				PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI ("YOUR_LEADERBOARD_ID");
				PlayerPrefs.SetInt ("google", 1);
				Board.google = true;
				GetUserInfo ();
			} else {
				PlayerPrefs.SetInt ("google", 0);
				Board.google = false;
			}
		}, true);
	}

	// явно авторизоваться в Гугл Плей
	void Authenticate () {
		if (PlayGamesPlatform.Instance.IsAuthenticated ()) {
			return;
		}
		PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI ("YOUR_LEADERBOARD_ID");
		PlayGamesPlatform.Instance.Authenticate(delegate(bool success) {
			if (success) {
				PlayerPrefs.SetInt ("google", 1);
				Board.google = true;
				GetUserInfo();
			} else {
				PlayerPrefs.SetInt ("google", 0);
				Board.google = false;
			}
		});
	}

	// получает данные об игроке из Гугл Плей
	void GetUserInfo () {
		// This reads the player's single public all-time entry and reconciles it. A lower server
		// score uploads the local one; a higher one replaces it locally.
		PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID", LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) => {
			if (data.Valid) {
				var score = (int)data.PlayerScore.value;
				if (score < Board.highScore) {
					ReportScore ();
				} else if (score > Board.highScore) {
					Board.highScore = score;
					PlayerPrefs.SetInt ("score",score);
					board.SetHighScoreText (score);
				}
			}
		});
	}

	// разблокирует мастера Гугл Плей Ачивы
	public void ReportMasterAchievement () {
		// This adds one step per call; the result is ignored.
		PlayGamesPlatform.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID", 1, delegate (bool success) {
			return;
		});
	}
}
