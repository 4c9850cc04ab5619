/*
 * Runs a number-merging game on a ring of balls around the board center. A spawned ball waits at
 * the center until BallControl hands it to PlaceTheBall, which snapshots the ring for undo,
 * inserts the ball and calls PlaceBalls. PlaceBalls spaces the balls evenly, and once every move
 * callback has come in, CheckSum merges matching neighbours of a plus ball and loops back through
 * PlaceBalls until nothing merges and SpawnABall issues the next ball. Game state sits in static
 * fields shared by these steps, and the confirmed undo, add and reset actions rebuild it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Board : MonoBehaviour
{
    public GameObject ballPrefab;
    public static bool canPlay = false;
    public GameObject undoButton;
    public GameObject addButton;
    public GameObject disablerObj;
    public GameObject scorePrefab;
    [HideInInspector]
    public static bool adsRemoved;
    [HideInInspector]
    public static bool google;
    [HideInInspector]
    public static bool tutorialOn;
    public GameObject mainMenu;
    public GameObject splash;
    public GameObject removeAds;
    public GameObject restoreAds;
    public GameObject tutorial;
    public GameObject pageOne;
    public GameObject pageTwo;
    public static Board instance;

    /// <summary>
    /// Number and plus flag of the last ball placed, which UndoBonus hands back to the player.
    /// </summary>
    Ball tempBall;
    /// <summary>
    /// Placed balls in ring order: PlaceBalls gives index i the angle i × 360 / Count, and CheckSum
    /// treats adjacent indices, wrapping at the ends, as ring neighbours.
    /// </summary>
    public static List<Ball> currentBalls;
    /// <summary>
    /// Deep copy of currentBalls taken just before the last placement; UndoBonus rebuilds the ring
    /// from it.
    /// </summary>
    public static List<Ball> tempBalls;
    public static int ballCount;
    /// <summary>
    /// Counts numbered spawns made while more than two balls are placed. Once it exceeds 2, the
    /// next spawn is a plus ball and the counter resets.
    /// </summary>
    public static int addBallCounter = 0;
    /// <summary>
    /// Merges in the current chain; it multiplies each merge's points and resets on every spawn.
    /// </summary>
    public static int combo = 0;
    /// <summary>
    /// Move callbacks still outstanding after PlaceBalls; CheckSum runs when it reaches zero.
    /// </summary>
    public static int placeCount = 0;
    /// <summary>
    /// Balls still shrinking into the center after GameOver; ShowRetry runs when it reaches zero.
    /// </summary>
    public static int gameOverCounter = 0;
    public static int score = 0;
    public static int highScore = 0;
    /// <summary>
    /// Points earned since the last placement, which UndoBonus takes back.
    /// </summary>
    public static int tempscore = 0;
    public static int gameCount = 0;

    AudioManager am;
    AdManager adManager;
    ObjectPool oPool;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI highscoreText;
    public TextMeshProUGUI connectionTitle;
    public TextMeshProUGUI scoreTitle;
    public TextMeshProUGUI highScoreTitle;
    public TextMeshProUGUI refundTitle;
    public TextMeshProUGUI rateTitle;
    public TextMeshProUGUI undoTutorial;
    public TextMeshProUGUI plusTutorial;
    public TextMeshProUGUI resetTutorial;
    public TextMeshProUGUI removeadsTutorial;
    public TextMeshProUGUI dontShowTutorial;
    public TextMeshProUGUI soundTutorial;
    public TextMeshProUGUI leaderTutorial;
    public PurchaseManager pManager;
    public Lang langManager;

    string notEnoughNumbers;
    string areyouSure;
    string yes;
    string no;
    string addTitle;
    string undoTitle;
    string restartTitle;
    string removeTitle;
    string restoreTitle;

    public Sprite undoS;
    public Sprite addS;
    public Sprite resetS;
    public Sprite removeAdsS;

    /// <summary>
    /// Bounds for new numbers. Random.Range excludes maxBall, so a new game draws from 1 to 4.
    /// </summary>
    static int minBall;
    static int maxBall;
    public Color[] colors;

    void Awake()
    {
        Input.gyro.enabled = false;
        Input.multiTouchEnabled = false;
        QualitySettings.vSyncCount = 0;
        // Set in Awake, before any Start, because BallControl and the static PlaceTheBall reach
        // the board through it.
        instance = this;
    }

    void Start()
    {
        OfflineInit();
    }

    /// <summary>
    /// With ads enabled it keeps retrying the connection check until one succeeds, and only then
    /// initializes the game. With ads removed it initializes at once.
    /// </summary>
    void RetryInterConnection()
    {
        if (!adsRemoved)
        {
            StartCoroutine(checkInternetConnection((isConnected) =>
            {
                if (isConnected)
                {
                    InitializeGame();
                }
                else
                {
                    RetryInterConnection();
                }

                return;
            }));
        }
        else
        {
            InitializeGame();
        }
    }

    IEnumerator LateStart()
    {
        // The two-second pause keeps the splash on screen before the menu and the first game
        // appear.
        yield return new WaitForSeconds(2);
        Destroy(splash);
        mainMenu.SetActive(true);

        if (tutorialOn)
        {
            tutorial.SetActive(true);
        }
        else
        {
            DestroyTutorial();
        }

        StartNewGame();
    }

    public void OfflineInit()
    {
        am = AudioManager.instance;
        oPool = ObjectPool.instance;
        adManager = AdManager.instance;

        // The score key marks an earlier launch. On the first launch every setting is written with
        // its default, so the reads below always find a value.
        if (PlayerPrefs.HasKey("score"))
        {
            highScore = PlayerPrefs.GetInt("score");
            gameCount = PlayerPrefs.GetInt("count");
        }
        else
        {
            PlayerPrefs.SetInt("score", 0);
            PlayerPrefs.SetInt("sound", 1);
            PlayerPrefs.SetInt("ads", 0);
            PlayerPrefs.SetInt("google", 0);
            PlayerPrefs.SetInt("count", 0);
            PlayerPrefs.SetInt("tutorial", 0);
        }

        // Each saved flag is 0 or 1: tutorial 0 means the tutorial still shows, and a nonzero ads
        // value means ads were removed.
        if (PlayerPrefs.GetInt("tutorial") == 0)
            tutorialOn = true;
        else
            tutorialOn = false;

        if (PlayerPrefs.GetInt("ads") == 0)
            adsRemoved = false;
        else
            adsRemoved = true;

        if (PlayerPrefs.GetInt("sound") == 0)
            AudioManager.audioOn = false;
        else
            AudioManager.audioOn = true;

        if (PlayerPrefs.GetInt("google") == 0)
            google = false;
        else
            google = true;

        SetHighScoreText(highScore);
        currentBalls = new List<Ball>();
        tempBalls = new List<Ball>();
        am.InitAudio();
        
        string language = Application.systemLanguage.ToString();
        langManager = new Lang(language);
        SetTexts();

        // The splash stays up until LateStart destroys it, after the connection check and pool
        // set-up.
        splash.SetActive(true);
        RetryInterConnection();
    }

    /// <summary>
    /// Fills the visible labels and caches the dialog and warning strings that Undo,
    /// AddButtonPressed, ResetGame and the purchase dialogs use later. Any missing key yields an
    /// empty string.
    /// </summary>
    public void SetTexts()
    {
        if (adsRemoved)
            connectionTitle.text = "PREMIUM";
        else
            connectionTitle.text = langManager.getString("connectionTitle");

        scoreTitle.text = langManager.getString("scoreTitle");
        highScoreTitle.text = langManager.getString("highScoreTitle");
        rateTitle.text = langManager.getString("rateTitle");
        dontShowTutorial.text = langManager.getString("dontShowTutorial");
        undoTutorial.text = langManager.getString("undoTutorial");
        plusTutorial.text = langManager.getString("plusTutorial");
        resetTutorial.text = langManager.getString("resetTutorial");
        removeadsTutorial.text = langManager.getString("removeadsTutorial");
        soundTutorial.text = langManager.getString("soundTutorial");
        leaderTutorial.text = langManager.getString("leaderTutorial");
        notEnoughNumbers = langManager.getString("notEnoughNumbers");
        areyouSure = langManager.getString("areyouSure");
        yes = langManager.getString("yes");
        no = langManager.getString("no");
        undoTitle = langManager.getString("undoTitle");
        addTitle = langManager.getString("addTitle");
        restartTitle = langManager.getString("restartTitle");
        removeTitle = langManager.getString("removeTitle");
        restoreTitle = langManager.getString("restoreTitle");
}

    public void InitializeGame()
    {
        if (google)
            adManager.StartSocialElements();

        if (!adsRemoved)
        {
            adManager.InitializeAds();
            removeAds.SetActive(true);
            pManager.Init();
        }
        else
        {
            removeAds.SetActive(false);
            restoreAds.SetActive(false);
        }

        // The pool has to be ready before LateStart, because StartNewGame takes the first ball
        // from it.
        oPool.Initialize();
        StartCoroutine(LateStart());
    }

    public void DestroyTutorial()
    {
        Destroy(tutorial);
    }

    static int pageNum = 0;
    /// <summary>
    /// The first call turns to page two and sets pageNum to 1. pageNum is static and stays 1, so
    /// every later call destroys the tutorial.
    /// </summary>
    public void ChangePage()
    {
        if (pageNum == 0)
        {
            pageNum++;
            pageOne.SetActive(false);
            pageTwo.SetActive(true);
        }
        else
        {
            DestroyTutorial();
        }
    }


    public void DontShowTutorial()
    {
        // Only saved here; tutorialOn reads this key at the next launch.
        PlayerPrefs.SetInt("tutorial", 1);
    }

    /// <summary>
    /// Clears all per-game state. Setting minBall to 1 and maxBall to 5 makes the first spawns draw
    /// from 1 to 4. The undo and add buttons come back, which allows one use of each per game.
    /// </summary>
    public void StartNewGame()
    {
        ballCount = 0;
        minBall = 1;
        maxBall = minBall + 4;
        addBallCounter = 0;
        gameOverCounter = 0;
        score = 0;
        combo = 0;
        currentBalls.Clear();
        tempBalls.Clear();
        AddScore(0);
        SpawnABall();
        undoButton.SetActive(true);
        addButton.SetActive(true);
        disablerObj.SetActive(false);
    }

    public void SpawnABall()
    {
        // A spawn ends the merge chain, so combo starts again from zero.
        combo = 0;

        // Spawning with more than 12 balls already placed ends the game instead. At exactly 12 the
        // player gets a warning and the ball still spawns.
        if (currentBalls.Count > 12)
        {
            GameOver();
            return;
        }
        else if (currentBalls.Count == 12)
        {
            WarnMessage("LAST SLOT!");
        }

        bool numberBall;

        // Example with more than two balls placed: three numbered spawns raise the counter to 3,
        // and the fourth spawn sees 3 > 2 and makes a plus ball.
        if (addBallCounter > 2)
        {
            numberBall = false;
            addBallCounter = 0;
        }
        else
        {
            numberBall = true;

            if (currentBalls.Count > 2)
                addBallCounter += 1;
        }

        // With more than three balls placed, new numbers come from the range of positive numbers
        // on the ring: a ring of 2, 5 and 7 gives draws from 2 to 6. When min and max are equal,
        // Range returns that value.
        if (currentBalls.Count > 3)
        {
            List<int> numbers = new List<int>();

            for (int i = 0; i < currentBalls.Count; i++)
            {
                if (currentBalls[i].number > 0)
                {
                    numbers.Add(currentBalls[i].number);
                }
            }

            numbers.Sort();
            minBall = numbers[0];
            maxBall = numbers[numbers.Count - 1];
        }

        if (!numberBall)
        {
            // A plus ball has number -1. It shows "+" and later takes the value of the pair it
            // absorbs.
            var num = -1;
            var go = oPool.GetObjectForTypeInt(Type.board, true);
            var ballCtrl = go.GetComponent<BallControl>();
            // The new ball waits at the center as the selectable ball and joins currentBalls only
            // through PlaceTheBall.
            ballCtrl.transform.SetParent(transform);
            ballCtrl.transform.position = Vector3.zero;
            Ball ball = new Ball(num, 0, true, false, 0, ballCtrl);
            ball.controller.thisBall = ball;

            ball.controller.selectable = true;
            ball.controller.Initialize();
        }
        else
        {
            var num = UnityEngine.Random.Range(minBall, maxBall);
            var go = oPool.GetObjectForTypeInt(Type.board, true);
            var ballCtrl = go.GetComponent<BallControl>();
            ballCtrl.transform.SetParent(transform);
            ballCtrl.transform.position = Vector3.zero;
            Ball ball = new Ball(num, 0, false, false, 0, ballCtrl);
            ball.controller.thisBall = ball;

            ball.controller.selectable = true;
            ball.controller.Initialize();
        }

        // A spawn ends the turn, so the input blocker raised in PlaceTheBall comes down here.
        disablerObj.SetActive(false);
        am.PlaySpawnSound();
    }

    public static void PlaceTheBall(BallControl ballControl, Vector3 pos)
    {
        instance.disablerObj.SetActive(true);
        // tempscore and tempBall restart for each placement, so an undo takes back only this
        // turn's points and ball.
        tempscore = 0;
        instance.tempBall = new Ball(ballControl.thisBall.number, 0, ballControl.thisBall.plus);
        var angle = VectorToAngle(pos);

        ballControl.selectable = false;
        ballControl.transform.position = pos;
        ballControl.thisBall.currentAngle = angle;
        // Undo için 
        tempBalls = CloneList(currentBalls);
        currentBalls.Add(ballControl.thisBall);
        // Sorting follows Ball's own ordering, and PlaceBalls then lays the balls out in this list
        // order.
        currentBalls.Sort();
        // Toplama için
        for (int i = 0; i < currentBalls.Count; i++)
        {
            // Clearing ifChecked and sumCount lets CheckSum examine every plus ball afresh for
            // this placement.
            currentBalls[i].ifChecked = false;
            currentBalls[i].sumCount = 0;
        }
        instance.PlaceBalls();
        AudioManager.instance.PlayDropSound();

    }

    /// <summary>
    /// Does the same insertion as PlaceTheBall but without the undo snapshot, the input blocker or
    /// the merge chain; UndoBonus uses it to rebuild the ring.
    /// </summary>
    public static void PlaceTempBalls(BallControl ballControl, Vector3 pos)
    {
        var angle = VectorToAngle(pos);

        ballControl.selectable = false;
        ballControl.transform.position = pos;
        ballControl.thisBall.currentAngle = angle;
        currentBalls.Add(ballControl.thisBall);
        currentBalls.Sort();

        for (int i = 0; i < currentBalls.Count; i++)
        {
            currentBalls[i].ifChecked = false;
            currentBalls[i].sumCount = 0;
        }
    }

    public void PlaceBalls()
    {
        ballCount = currentBalls.Count;

        // With no placed balls there is nothing to move, so the next ball spawns at once.
        if (ballCount < 1)
        {
            SpawnABall();
            return;
        }

        // placeCount is set before the loop because MoveTheBall may call back immediately for a
        // ball already in place. Counting first stops CheckSum from running before every ball has
        // moved.
        placeCount = ballCount;
        // Four balls get 0, 90, 180 and 270 degrees, and each one moves the shorter way round from
        // its previous angle.
        float angleGap = 360f / ballCount;
        float curAng = 0;

        for (int i = 0; i < ballCount; i++)
        {
            var tempAngle = currentBalls[i].currentAngle;
            currentBalls[i].currentAngle = curAng;
            currentBalls[i].controller.MoveTheBall(AngleToVector(currentBalls[i].currentAngle), LeftOrRight(tempAngle, currentBalls[i].currentAngle), PlaceBallsCallback);
            curAng += angleGap;
        }
    }

    public void CheckSum()
    {
        // Each call resolves one plus ball. The loop leaves sumIndex on the last unchecked plus
        // ball and sets checkcount to how many unchecked plus balls remain.
        var sumIndex = 0;
        var checkcount = 0;
        ballCount = currentBalls.Count;

        for (int i = 0; i < ballCount; i++)
        {
            if (currentBalls[i].plus && !currentBalls[i].ifChecked)
            {
                sumIndex = i;
                checkcount += 1;
            }
        }

        if (checkcount == 0)
        {
            SpawnABall();
            return;
        }

        // Neighbours wrap around the ring: with 5 balls, index 0 has prev 4 and next 1.
        int nextIndex = (sumIndex + 1) % ballCount; 
        int prevIndex = sumIndex - 1 < 0 ? ballCount - 1 : sumIndex - 1;
        int nextNum = currentBalls[nextIndex].number;
        int prevNum = currentBalls[prevIndex].number;
        Ball prevBall = currentBalls[prevIndex];
        Ball nextBall = currentBalls[nextIndex];

        // A merge needs two distinct neighbours with equal numbers that are not unresolved plus
        // balls. In a two-ball ring both neighbours are the same ball, so no merge happens.
        if (nextNum == prevNum && nextIndex != prevIndex && nextNum != -1)
        {
            // Both neighbours slide into the plus ball's slot. Only the second callback carries
            // on, updating the list once its animation ends.
            DestroyBall(nextIndex, currentBalls[nextIndex].currentAngle, currentBalls[sumIndex].currentAngle, () => { });
            DestroyBall(prevIndex, currentBalls[prevIndex].currentAngle, currentBalls[sumIndex].currentAngle, () =>
            {
                currentBalls[nextIndex].currentAngle = currentBalls[sumIndex].currentAngle;
                currentBalls[prevIndex].currentAngle = currentBalls[sumIndex].currentAngle;

                // An unresolved plus ball takes the pair's value, and one that has already merged
                // keeps the larger value. Each merge adds 1 to sumCount, which is applied later.
                if (currentBalls[sumIndex].number < 0)
                {
                    currentBalls[sumIndex].number = prevNum;
                    currentBalls[sumIndex].sumCount += 1;
                }
                else
                {
                    if (prevNum > currentBalls[sumIndex].number)
                    {
                        currentBalls[sumIndex].number = prevNum;
                    }

                    currentBalls[sumIndex].sumCount += 1;
                }
                
                combo += 1;
                // Points are the pair's number × 36 × combo, so a pair of 5s scores 180 as the
                // first merge since the last spawn and 360 as the second.
                AddScore(currentBalls[prevIndex].number * 36 * combo, AngleToVector(currentBalls[sumIndex].currentAngle));
                tempscore += currentBalls[prevIndex].number * 36 * combo;
                am.PlayCombineSound();
                // Both balls are removed by reference because the indices shift after the first
                // removal. PlaceBalls then respaces the ring and runs CheckSum again.
                currentBalls.Remove(prevBall);
                currentBalls.Remove(nextBall);
                currentBalls.Sort();

                PlaceBalls();
            });
        }
        else if (currentBalls[sumIndex].number > 0)
        {
            // With no pair but a value, the merge count is added and the ball stops being a plus
            // ball. A "+" that absorbs two 3s (3, sumCount 1) and then two 5s (5, sumCount 2) ends
            // as 7.
            currentBalls[sumIndex].number += currentBalls[sumIndex].sumCount;
            currentBalls[sumIndex].plus = false;
            currentBalls[sumIndex].controller.Initialize();
            PlaceBalls();
        }
        else
        {
            // A plus ball with no matching pair is marked checked, so the next call moves on to
            // another plus ball. If it was the last one, it is redrawn and the ring re-placed,
            // after which CheckSum finds nothing and spawns.
            currentBalls[sumIndex].ifChecked = true;

            if (checkcount > 1)
            {
                CheckSum();
            }
            else if (checkcount == 1)
            {
                currentBalls[sumIndex].controller.Initialize();
                PlaceBalls();
            }
            else
            {
                SpawnABall();
            }
        }
    }

    public void DestroyBall(int index, float currentAngle, float targetAngle, Action callback)
    {
        // Sends the ball at index toward the ring point at targetAngle the shorter way round; the
        // ball is pooled after the callback.
        currentBalls[index].controller.DestroyTheBall(AngleToVector(targetAngle), LeftOrRight(currentAngle, targetAngle), callback);
    }

    public bool LeftOrRight(float currentAngle, float targetAngle)
    {
        // Returns true when the shorter way from currentAngle to targetAngle is counterclockwise.
        // Going from 350 to 10 gives true (through 0), and going from 10 to 350 gives false.
        var valueR = false;

        if (Mathf.Abs(currentAngle - targetAngle) < 180)
        {
            if (currentAngle - targetAngle < 0)
            {
                valueR = true;
            }
        }
        else
        {
            if (currentAngle - targetAngle > 0)
            {
                valueR = true;
            }
        }

        return valueR;
    }

    public void PlaceBallsCallback()
    {
        // Each finished move counts down, and CheckSum runs when the last one arrives.
        if (placeCount > 0)
        {
            placeCount--;
        }

        if (placeCount <= 0)
            CheckSum();
    }

    public void GameOver()
    {
        // The game count is saved here; the high score is saved later in ShowRetry.
        gameCount += 1;
        PlayerPrefs.SetInt("count", gameCount);

        if (google)
            adManager.ReportMasterAchievement();

        // Every placed ball shrinks into the center, and ShowRetry follows the last
        // GameOverCallback. A waiting ball not yet placed is not in currentBalls.
        gameOverCounter = currentBalls.Count;

        for (int i = 0; i < currentBalls.Count; i++)
        {
            currentBalls[i].controller.GameOverDestroy(GameOverCallback);
        }
    }

    public void GameOverCallback()
    {
        if (gameOverCounter > 0)
        {
            gameOverCounter--;
        }

        if (gameOverCounter <= 0)
            ShowRetry();
    }

    public void ShowRetry()
    {
        // Only a better score is saved and reported. A new game then starts at once.
        if (score > highScore)
        {
            highScore = score;
            PlayerPrefs.SetInt("score", highScore);
            
            if (google)
                adManager.ReportScore();
        }

        highscoreText.text = highScore.ToString();

        if (!adsRemoved)
            adManager.ShowInter();

        StartNewGame();
    }

    public void RateTheGame()
    {
        Application.OpenURL("market://details?id=com.lanbevex.combinum");
    }

    public void AddScore(int amount)
    {
        score += amount;
        scoreText.text = score.ToString();
    }

    public void AddScore(int amount, Vector3 pos)
    {
        // Works like AddScore(int) and also shows a floating "+amount" label at pos.
        score += amount;
        scoreText.text = score.ToString();
        var prefab = Instantiate(scorePrefab, pos, Quaternion.identity).GetComponent<ScorePrefab>();
        prefab.score = "+" + amount.ToString();
        prefab.gameObject.SetActive(true);
    }

    public void WarnMessage(string message)
    {
        // Reuses the score popup prefab to show text at the board center.
        var prefab = Instantiate(scorePrefab, Vector3.zero, Quaternion.identity).GetComponent<ScorePrefab>();
        prefab.score = message;
        prefab.gameObject.SetActive(true);
    }

    public void SetHighScoreText(int score)
    {
        highscoreText.text = score.ToString();
    }

    public void Undo()
    {
        // Undo needs more than one placed ball, and confirming the dialog runs UndoBonus.
        if (currentBalls.Count > 1)
        {
            ModalPanel.Instance().Choice(areyouSure, yes, no, undoTitle, undoS, UndoBonus);
        }
        else
        {
            WarnMessage(notEnoughNumbers);
        }
    }

    void UndoBonus()
    {
        // The button stays hidden until StartNewGame, so undo works once per game.
        undoButton.SetActive(false);
        am.PlayUndoSound();
        // Every visible ball, placed or waiting, is pooled. Pooled balls have their sprite
        // disabled, so they are skipped.
        BallControl[] bc = FindObjectsOfType<BallControl>();

        for (int i = 0; i < bc.Length; i++)
        {
            if (bc[i].sr.enabled)
            {
                bc[i].PoolObject();
            }
        }

        // The ball placed last comes back as the selectable ball at the center.
        var num = tempBall.number;
        var go = oPool.GetObjectForTypeInt(Type.board, true);
        var ballCtrl = go.GetComponent<BallControl>();
        ballCtrl.transform.SetParent(transform);
        ballCtrl.transform.position = Vector3.zero;
        Ball ball = new Ball(num, 0, tempBall.plus, false, 0, ballCtrl);
        ballCtrl.thisBall = ball;
        ball.controller.selectable = true;
        ball.controller.Initialize();
        currentBalls.Clear();

        // temp dan balls a dön
        for (int i = 0; i < tempBalls.Count; i++)
        {
            // Each saved ball is rebuilt at its saved angle without starting the merge chain.
            var savedNum = tempBalls[i].number;
            var savedGo = oPool.GetObjectForTypeInt(Type.board, true);
            var savedCtrl = savedGo.GetComponent<BallControl>();
            savedCtrl.transform.SetParent(transform);
            savedCtrl.transform.position = Vector3.zero;
            Ball savedBall = new Ball(savedNum, 0, tempBalls[i].plus, false, tempBalls[i].currentAngle, savedCtrl);
            savedCtrl.thisBall = savedBall;
            savedCtrl.Initialize();
            PlaceTempBalls(savedCtrl, AngleToVector(tempBalls[i].currentAngle));
        }

        // Subtracts the points gained in the undone turn.
        AddScore(-tempscore, Vector3.zero);

        if (!adsRemoved)
            adManager.ShowInter();
    }

    public void AddButtonPressed()
    {
        // Checks ballCount, the count recorded by the last PlaceBalls or CheckSum, not the list
        // itself.
        if (ballCount > 1)
        {
            ModalPanel.Instance().Choice(areyouSure, yes, no, addTitle, addS, AddBonus);
        }
        else
        {
            WarnMessage(notEnoughNumbers);
        }
    }

    void AddBonus()
    {
        addButton.SetActive(false);
        am.PlayAddSound();
        BallControl[] bc = FindObjectsOfType<BallControl>();

        for (int i = 0; i < bc.Length; i++)
        {
            // Only the waiting center ball is selectable, and it is replaced by a plus ball.
            if (bc[i].selectable)
            {
                bc[i].PoolObject();
            }
        }

        var num = -1;
        var go = oPool.GetObjectForTypeInt(Type.board, true);
        var ballCtrl = go.GetComponent<BallControl>();
        ballCtrl.transform.SetParent(transform);
        ballCtrl.transform.position = Vector3.zero;
        Ball ball = new Ball(num, 0, true, false, 0, ballCtrl);
        ball.controller.thisBall = ball;

        ball.controller.selectable = true;
        ball.controller.Initialize();

        if (!adsRemoved)
            adManager.ShowInter();
    }

    public void ResetGame()
    {
        if (currentBalls.Count > 1)
        {
            ModalPanel.Instance().Choice(areyouSure, yes, no, restartTitle, resetS, ResetBonus);
        }
        else
        {
            WarnMessage(notEnoughNumbers);
        }
    }

    void ResetBonus()
    {
        // The blocker stays up until the first spawn of the next game lowers it.
        disablerObj.SetActive(true);
        GameOver();
        // GameOver animates only placed balls, so the waiting center ball is pooled here.
        BallControl[] bc = FindObjectsOfType<BallControl>();

        for (int i = 0; i < bc.Length; i++)
        {
            if (bc[i].selectable)
            {
                bc[i].PoolObject();
            }
        }
    }

    public void BuyRemoveAds()
    {
        ModalPanel.Instance().Choice(areyouSure, yes, no, removeTitle, removeAdsS, pManager.BuyNonConsumable);
    }

    public void RestorePurchase()
    {
        ModalPanel.Instance().Choice(areyouSure, yes, no, restoreTitle, removeAdsS, pManager.RestorePurchases);
    }

    static Vector3 AngleToVector(float currentAngle)
    {
        // Returns the ring point at radius 2, so 90 degrees gives (0, 2, 0).
        return new Vector3(2 * Mathf.Cos(currentAngle * Mathf.Deg2Rad), 2 * Mathf.Sin(currentAngle * Mathf.Deg2Rad), 0);
    }

    static float VectorToAngle(Vector3 pos)
    {
        // The angle comes out in degrees from 0 up to 360: (0, -2) gives -90, which is stored as
        // 270.
        var angle = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg;

        if (angle < 0)
        {
            angle += 360;
        }

        return angle;
    }

    public static List<T> CloneList<T>(List<T> oldList)
    {
        // Makes a deep copy through binary serialization, so the undo snapshot holds separate Ball
        // objects that later merges don't change.
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        formatter.Serialize(stream, oldList);
        stream.Position = 0;
        return (List<T>)formatter.Deserialize(stream);
    }

    IEnumerator checkInternetConnection(Action<bool> action)
    {
        // Reports true at once when ads are removed; otherwise it reports true only if the request
        // finished without error.
        if (adsRemoved)
        {
            action(true);
        }
        else
        {
            WWW www = new WWW("https://google.com");
            yield return www;

            if (www.error != null)
            {
                action(false);
            }
            else
            {
                action(true);
            }

            www.Dispose();
        }
    }
}
