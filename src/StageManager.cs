/*
 * Runs the game's single persistent controller: it starts ads, analytics and social sign-in, loads
 * the menu and stage scenes, and moves the game between menu, loading, ready, play, pause, death
 * and stage-cleared states. Scene changes run as coroutines that show the Loading route, load a
 * scene by build index, pad the wait to a minimum loading time and then switch UI routes, while
 * m_loadingInProgress keeps a second transition from starting meanwhile. A stage begins only once
 * StartStage finds m_canStartStage, which OnPlayerStageStartCompleted sets. While play is enabled,
 * pressing and releasing the touch tweens Time.timeScale and swaps audio mixer snapshots, and
 * currentGameState carries level, score and continues from stage to stage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Monetization;
using UnityEngine.SceneManagement;

public class StageManager : MonoBehaviour
{
    /// <summary>
    /// The one live instance; Awake sets it and destroys any later copies.
    /// </summary>
    public static StageManager SharedInstance;
    
    /// <summary>
    /// Stage prefabs in play order; ConfigureStage picks one by level number.
    /// </summary>
    public List<GameObject> stageObjects = new List<GameObject>();
    private bool isInMainMenu = true;

    public bool isOnPreload;
    [HideInInspector] public bool isPlayerDead;

    private int m_mainMenu, m_stage;
    
    [HideInInspector]
    public bool isSocialLoggedIn;

    /// <summary>
    /// Null outside a run: NewGame creates it and ExitGame clears it, so level and score build up
    /// only between those calls.
    /// </summary>
    private GameState currentGameState;
    public class GameState
    {
        public int level;
        public int score;
        public int lastHealth;
        /// <summary>
        /// Continues left; ContinueGame spends one per use and refuses at zero.
        /// </summary>
        public int continues = 3;
    }

    [InfoBox("Number of stages from the beginning which won't be repeated after finishing the list", InfoMessageType.Info)]
    public int doNotRepeatCount = 1;

    private string gameId = "YOUR_UNITY_ADS_GAME_ID";
    [BoxGroup("Ads")] public string basicPlacementId = "video";
    [BoxGroup("Ads")] public string rewardedPlacementId = "rewardedVideo";

    private bool isInPlay;

    private AudioMixerSnapshot am_mainMenu;
    private AudioMixerSnapshot am_play;
    private AudioMixerSnapshot am_fingerOff;

    [HideInInspector] private bool m_isPlayEnabled = false;

    /// <summary>
    /// Guards against overlapping transitions: it is set when a scene change or stage start begins
    /// and cleared when it ends, and the guarded public methods do nothing while it is set.
    /// </summary>
    private bool m_loadingInProgress;

    private static string iosBoard = "YOUR_LEADERBOARD_ID";
    private static string androidBoard = "YOUR_LEADERBOARD_ID";

    private static string board = androidBoard;

    private void Awake()
    {
        // A second copy, for example from reloading the scene that holds this object, destroys
        // itself so SharedInstance keeps the first.
        if (SharedInstance != null)
        {
            Destroy(gameObject);
            return;
        }
        
        Application.targetFrameRate = 60;
        SharedInstance = this;
        
        // The Single-mode scene loads below would otherwise destroy this object along with its
        // scene.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        Initialize();
        
        Monetization.Initialize(gameId, DataManager.SharedInstance.DEBUG_MODE);
        Debug.Log(Monetization.isInitialized);

        UnityEngine.Analytics.Analytics.CustomEvent("AdsInitialized");
        
        bool debug = DataManager.SharedInstance.DEBUG_MODE;
        
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = debug;
        GooglePlayGames.PlayGamesPlatform.Activate();
      
        // The preload scene waits for sign-in to finish, whatever its result, before loading the
        // main menu, so isSocialLoggedIn is already set when the menu appears.
        Social.localUser.Authenticate(success =>
        {
            isSocialLoggedIn = success;

            if (isOnPreload)
            {
                StartCoroutine(HandlePreload());
            }
        });
        
        // Started directly in a stage scene with no preload and no UI, so play begins at once
        // without the menu or the Ready flow.
        if (!isOnPreload && UIManager.SharedInstance == null)
        {
            PlayerMovement.SharedInstance.SendMessage("OnPlayerStart");
            playEnabled = true;
            isInMainMenu = false;
            isInPlay = true;
        }
    }

    private void SetToPlay()
    {
        isInMainMenu = false;
        isInPlay = true;
        
        // Restores the standard mixer snapshot and post-processing so a stage starts as if the
        // finger were down.
        OnFingerDown();
        
        if (PostProcessManager.SharedInstance != null)
        {
            PostProcessManager.SharedInstance.SetFingerDown(true);
        }
    }
    
    private void OnFingerUp()
    {
        if (PostProcessManager.SharedInstance != null)
        {
            PostProcessManager.SharedInstance.SetFingerUp(false);
        }

        // Snapshots are looked up on first use and cached; am_play and am_mainMenu follow the same
        // pattern.
        if (am_fingerOff == null)
        {
            am_fingerOff = SoundManager.SharedInstance.MasterGroup.audioMixer.FindSnapshot("FingerUp");
        }

        // The fade scales with the time slow-down, e.g. a factor of 0.5 and a slow-down of 2 s
        // give a 1 s transition.
        am_fingerOff.TransitionTo(DataManager.SharedInstance.AudioSnapshotTransitionDuration *
                              DataManager.SharedInstance.fingerUpSlowDownDuration);
    }

    private void OnFingerDown(bool instant = false)
    {
        if (PostProcessManager.SharedInstance != null)
        {
            PostProcessManager.SharedInstance.SetFingerDown(false);
        }

        if (am_play == null)
        {
            am_play = SoundManager.SharedInstance.MasterGroup.audioMixer.FindSnapshot("Standard");
        }

        // The instant switch is used on death and when opening settings, so the audio changes with
        // no fade.
        if (instant)
        {
            am_play.TransitionTo(0f);
        }
        else
        {
            am_play.TransitionTo(DataManager.SharedInstance.AudioSnapshotTransitionDuration);
        }
    }
    
    private void SetToMainMenu()
    {
        isInMainMenu = true;
        isInPlay = false;
        
        // The menu runs at normal speed even if play ended slowed or frozen.
        ForceTimescaleTo(1f);
        if (am_mainMenu == null)
        {
            am_mainMenu = SoundManager.SharedInstance.MasterGroup.audioMixer.FindSnapshot("MainMenu");
        }
        am_mainMenu.TransitionTo(0f);
    }

    private void Initialize()
    {
        // Build indices passed to SceneManager.LoadSceneAsync.
        m_mainMenu = 1;
        m_stage = 2;

        playEnabled = false;
        
        if (!DataManager.SharedInstance.DEBUG_MODE)
        {
            // Outside debug mode all Debug.Log output, including the progress logging below, is
            // switched off.
            UnityEngine.Debug.unityLogger.logEnabled = false;
        }
    }
    
    /// <summary>
    /// Gates the touch handling in Update; while it is false, any running time-scale tween is
    /// killed.
    /// </summary>
    public bool playEnabled 
    { 
        get => m_isPlayEnabled; 
        set => m_isPlayEnabled = value;
    }

    /// <summary>
    /// Replaces the preload scene with the main menu.
    /// </summary>
    private IEnumerator HandlePreload()
    {
        var mainLoading = SceneManager.LoadSceneAsync(m_mainMenu, LoadSceneMode.Single);
        while (!mainLoading.isDone)
        {
            Debug.Log(mainLoading.progress);
            yield return null;
        }
    }

    public void SaveLastHealth(int health)
    {
        // Needs a run in progress; currentGameState is null before NewGame and after ExitGame.
        currentGameState.lastHealth = health;
    }

    private GameObject m_currentStage;
    private float m_loadingTimeStart;

    private bool m_fromDeath, m_fromStageStart;
    /// <summary>
    /// Set by OnPlayerStageStartCompleted and cleared after each stage-start message; StartStage
    /// waits on it.
    /// </summary>
    private bool m_canStartStage;
    
    /// <summary>
    /// Levels below doNotRepeatCount map straight to their index, and later levels cycle through
    /// the remaining prefabs. With doNotRepeatCount 1 and 4 prefabs, levels 0 to 5 pick indices
    /// 0,1,2,3,1,2, since level 4 gives ((4-1)%3)+1 = 1.
    /// </summary>
    private void ConfigureStage(int stageNumber)
    {
        if (stageNumber < doNotRepeatCount)
        {
            // An index past the list falls back to the last prefab.
            if (stageNumber >= stageObjects.Count)
            {
                m_currentStage = stageObjects.LastOrDefault();
            }
            else
            {
                m_currentStage = stageObjects[stageNumber];
            }
        }
        else
        {
            // No prefabs are left to cycle through, so every later level reuses the last one; this
            // also keeps the modulus below from dividing by zero.
            if (doNotRepeatCount >= stageObjects.Count)
            {
                m_currentStage = stageObjects.LastOrDefault();
            }
            else
            {
                m_currentStage = stageObjects[((stageNumber - doNotRepeatCount) % (stageObjects.Count - doNotRepeatCount)) + doNotRepeatCount];
            }
        }
    }
    
    /// <summary>
    /// Spawns the chosen prefab at the origin; it must run after the stage scene has loaded, or the
    /// Single-mode load would destroy it.
    /// </summary>
    private void InstantiateStage() {
        Instantiate(m_currentStage, Vector3.zero, Quaternion.identity);
    }

    public void ExitGame()
    {
        if (!m_loadingInProgress)
        {
            // Runs before the state is cleared below, because CheckHighscore reads its score.
            CheckHighscore();
            m_loadingInProgress = true;
            currentGameState = null;
            StartCoroutine(HandleExitGame());
        }
    }

    private IEnumerator HandleExitGame()
    {
        // The Loading route is shown and given a 1 s real-time pause before the load starts;
        // real-time waits keep running even when the time scale is 0.
        yield return UIManager.GoToRoute("Loading", true);
        yield return new WaitForSecondsRealtime(1.0f);
        
        m_loadingTimeStart = Time.unscaledTime;
        var menuLoading = SceneManager.LoadSceneAsync(m_mainMenu, LoadSceneMode.Single);
        
        while (!menuLoading.isDone)
        {
            yield return null;
        }

        // Pads loading to FakeLoadingTime: if the load took 0.4 s and FakeLoadingTime is 2, this
        // waits 1.6 s more, while longer loads add no wait.
        if (Time.unscaledTime - m_loadingTimeStart < DataManager.SharedInstance.FakeLoadingTime)
        {
            yield return new WaitForSecondsRealtime(DataManager.SharedInstance.FakeLoadingTime - (Time.unscaledTime - m_loadingTimeStart));
        }
        
        UIManager.UICanvas.UpdateCanvasCamera(false);

        SetToMainMenu();
        yield return UIManager.GoToRoute("MainMenu");
        
        // Cleared only after the menu route is shown, so the guarded methods ignore input until
        // then.
        m_loadingInProgress = false;
    }

    /// <summary>
    /// Saves any new highscore from the current run and resets the player before NewGame replaces
    /// the state; NewGame does nothing if a transition is already running.
    /// </summary>
    public void RestartGame()
    {
        CheckHighscore();

        PlayerMovement.SharedInstance.SendMessage("OnPlayerPrepareContinue", SendMessageOptions.DontRequireReceiver);
        NewGame();
        
        Firebase.Analytics.FirebaseAnalytics.LogEvent("restart");
    }
    
    public void NewGame()
    {
        if (!m_loadingInProgress)
        {
            m_loadingInProgress = true;
            currentGameState = new GameState();
            currentGameState.level = 0;
            currentGameState.continues = 3;
            currentGameState.lastHealth = 0;

            isPlayerDead = false;
            // Marks the coming StartStage as a stage start, so it sends OnPlayerStart rather than
            // a continue or an unpause.
            m_fromStageStart = true;
            m_fromDeath = false;

            ConfigureStage(currentGameState.level);
            StartCoroutine(HandleNewGame());
            
            SoundManager.SharedInstance.PlaySFX("Engage");
            
            Firebase.Analytics.FirebaseAnalytics.LogEvent("new_game");
        }
    }

    /// <summary>
    /// Ends a stage: clears bullets, stops touch control at normal speed, shows StageCleared and
    /// sends OnPlayerStageEnd to the player; OnPlayerStageEndCompleted then moves to the next
    /// level.
    /// </summary>
    public void OnLastWaveDone()
    {
        BulletsManager.SharedInstance.ClearBullets();
        playEnabled = false;
        ForceTimescaleTo(1f);
        OnFingerDown();
        
        UIManager.GoToRoute("StageCleared", true);
        PlayerMovement.SharedInstance.SendMessage("OnPlayerStageEnd");

        CheckHighscore();
    }

    public void OnPlayerStageEndCompleted()
    {
        // Set here with no check, so the guarded methods ignore input until HandleNextStage
        // finishes.
        m_loadingInProgress = true;
        
        currentGameState.level++;
        
        m_fromStageStart = true;
        m_fromDeath = false;
        
        ConfigureStage(currentGameState.level);
        StartCoroutine(HandleNextStage());
    }

    /// <summary>
    /// Lets a pending or later StartStage go ahead.
    /// </summary>
    public void OnPlayerStageStartCompleted()
    {
        m_canStartStage = true;
    }

    /// <summary>
    /// Follows the HandleExitGame loading sequence but into the stage scene: it spawns the stage
    /// prefab, enters play, sends OnPlayerStageStart to the player and shows the Ready route.
    /// </summary>
    private IEnumerator HandleNewGame()
    {
        yield return UIManager.GoToRoute("Loading", true);
        yield return new WaitForSecondsRealtime(1.0f);
            
        m_loadingTimeStart = Time.unscaledTime;
        var playLoading = SceneManager.LoadSceneAsync(m_stage, LoadSceneMode.Single);
        while (!playLoading.isDone)
        {
            Debug.Log(playLoading.progress);
            yield return null;
        }

        InstantiateStage();
        
        if (Time.unscaledTime - m_loadingTimeStart < DataManager.SharedInstance.FakeLoadingTime)
        {
            yield return new WaitForSecondsRealtime(DataManager.SharedInstance.FakeLoadingTime - (Time.unscaledTime - m_loadingTimeStart));
        }

        // Clears any slow-down or freeze left from the previous run; HandleNextStage has no such
        // reset, and on that path OnLastWaveDone has already set the scale to 1.
        ForceTimescaleTo(1f);   
        UIManager.UICanvas.UpdateCanvasCamera();

        SetToPlay();
        yield return UIManager.GoToRoute("Play");
        UpdateScoreCounter();
        
        PlayerMovement.SharedInstance.SendMessage("OnPlayerStageStart", SendMessageOptions.DontRequireReceiver);
        // Cleared after sending, so StartStage waits until OnPlayerStageStartCompleted reports
        // that this entry has finished.
        m_canStartStage = false;
        
        UIManager.GoToRoute("Ready", true);
        m_loadingInProgress = false;
    }
    
    /// <summary>
    /// Same sequence as HandleNewGame without the time-scale reset and the score refresh.
    /// </summary>
    private IEnumerator HandleNextStage()
    {
        yield return UIManager.GoToRoute("Loading", true);
        yield return new WaitForSecondsRealtime(1.0f);
        
        m_loadingTimeStart = Time.unscaledTime;
        var playLoading = SceneManager.LoadSceneAsync(m_stage, LoadSceneMode.Single);
        
        while (!playLoading.isDone)
        {
            Debug.Log(playLoading.progress);
            yield return null;
        }

        InstantiateStage();
        
        if (Time.unscaledTime - m_loadingTimeStart < DataManager.SharedInstance.FakeLoadingTime)
        {
            yield return new WaitForSecondsRealtime(DataManager.SharedInstance.FakeLoadingTime - (Time.unscaledTime - m_loadingTimeStart));
        }

        UIManager.UICanvas.UpdateCanvasCamera();

        SetToPlay();
        yield return UIManager.GoToRoute("Play");
        
        PlayerMovement.SharedInstance.SendMessage("OnPlayerStageStart", SendMessageOptions.DontRequireReceiver);
        m_canStartStage = false;
       
        UIManager.GoToRoute("Ready", true);
        m_loadingInProgress = false;
    }
    
    /// <summary>
    /// Acts only on scores above the stored highscore: it saves the score locally, posts it to the
    /// leaderboard and logs a Firebase post-score event; it needs currentGameState to be set.
    /// </summary>
    private void CheckHighscore()
    {
        if (DataManager.SharedInstance.GetHighscore() < currentGameState.score)
        {
            DataManager.SharedInstance.SaveHighscore(currentGameState.score);
            Social.ReportScore(currentGameState.score, board, success =>
            {
                Debug.Log(success);
            });
            Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventPostScore, Firebase.Analytics.FirebaseAnalytics.ParameterScore, currentGameState.score);
        }
        
    }

    /// <summary>
    /// If not signed in, signs in first; a failed sign-in shows nothing and leaves isSocialLoggedIn
    /// false.
    /// </summary>
    public void OpenLeaderboard()
    {
        if (isSocialLoggedIn)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Social.localUser.Authenticate(success =>
            {
                isSocialLoggedIn = success;
                if (success)
                {
                    Social.ShowLeaderboardUI();
                }
            });
        }
    }

    /// <summary>
    /// Checks every frame until OnPlayerStageStartCompleted sets the flag, then calls StartStage
    /// again.
    /// </summary>
    private IEnumerator WaitToStartStage()
    {
        yield return new WaitUntil(() => m_canStartStage);
        StartStage();
    }

    /// <summary>
    /// Starts or resumes play from the Ready route, and defers itself if the player's entry has not
    /// finished. The flags pick the branch: a stage start sends OnPlayerStart, a continue after
    /// death sends OnPlayerContinue, and anything else is a resume from settings with
    /// OnPlayerUnPause.
    /// </summary>
    public void StartStage()
    {
        if (!m_canStartStage)
        {
            StartCoroutine(WaitToStartStage());
            return;
        }

        
        if (!m_loadingInProgress)
        {
            m_loadingInProgress = true;
            
            OnFingerDown();
            
            if (m_fromStageStart)
            {
                m_fromStageStart = false;
                Debug.Log("PlayerStart");
                PlayerMovement.SharedInstance.SendMessage("OnPlayerStart");
                // Expects an object tagged StageObject in the scene, such as the one spawned by
                // InstantiateStage.
                GameObject.FindGameObjectWithTag("StageObject").SendMessage("OnPlayerStart");
            }
            else if (m_fromDeath)
            {
                m_fromDeath = false;
                PlayerMovement.SharedInstance.SendMessage("OnPlayerContinue");
                Debug.Log("Continue");

            }
            else
            {
                PlayerMovement.SharedInstance.SendMessage("OnPlayerUnPause");
                Debug.Log("Unpause");
            }

            ForceTimescaleTo(1f);
            playEnabled = true;
            
            UIManager.GoToRoute("Play");
            UpdateScoreCounter();
            m_loadingInProgress = false;
        }
    }

    /// <summary>
    /// On death, audio jumps to the standard snapshot, the time scale tweens to 0 over the player's
    /// slow-down duration and touch control stops; the Death route appears once the death animation
    /// is done.
    /// </summary>
    public void PlayerDeath()
    {
        OnFingerDown(true);
        // TimescaleTo uses SetUpdate(true), so the tween runs on unscaled time and keeps advancing
        // as the time scale nears 0.
        StartCoroutine(TimescaleTo(0.0f, PlayerGraphics.SharedInstance.slowDownDuration));
        playEnabled = false;
        isPlayerDead = true;
        PlayerMovement.SharedInstance.SendMessage("OnPlayerDeath");

        StartCoroutine(PlayerDied());
        Firebase.Analytics.FirebaseAnalytics.LogEvent("death");
    }

    private IEnumerator PlayerDied()
    {
        yield return new WaitUntil(() => PlayerGraphics.SharedInstance.DeathAnimationDone);
        UIManager.GoToRoute("Death", true);
    }

    /// <summary>
    /// Spending a continue clears bullets and live enemies, shows Ready and tells the player to
    /// prepare; m_fromDeath makes the next StartStage send OnPlayerContinue.
    /// </summary>
    public void ContinueGame()
    {
        if (currentGameState.continues > 0)
        {
            isPlayerDead = false;
            m_fromDeath = true;
            
            BulletsManager.SharedInstance.ClearBullets();
            // Walks backwards so the loop still works if TriggerClear removes the enemy from
            // liveEnemies.
            for (int i = Enemy.liveEnemies.Count - 1; i >= 0; i--)
            {
                Enemy.liveEnemies[i].TriggerClear();
            }

            UIManager.GoToRoute("Ready", true);
            currentGameState.continues--;
            PlayerMovement.SharedInstance.SendMessage("OnPlayerPrepareContinue", SendMessageOptions.DontRequireReceiver);
            SoundManager.SharedInstance.PlaySFX("Continue");
            
            Firebase.Analytics.FirebaseAnalytics.LogEvent("continue");
        }
        else
        {
            Debug.LogError("No more continues");
        }
    }

    /// <summary>
    /// Pausing freezes time and disables touch control; the way back goes through Ready, where
    /// StartStage finds neither flag set and unpauses.
    /// </summary>
    public void GoToSettingsOnPlay()
    {
        if (!m_loadingInProgress)
        {
            OnFingerDown(true);
            ForceTimescaleTo(0.0f);
            PlayerMovement.SharedInstance.SendMessage("OnPlayerPause");
            playEnabled = false;
            UIManager.GoToRoute("Settings", true);
        }
    }
    
    public void GoToPlayOnSetttings()
    {
        if (!m_loadingInProgress)
        {
            UIManager.GoToRoute("Ready", true);
        }
    }

    /// <summary>
    /// Score grows only while a run exists, but the counter refresh is attempted either way.
    /// </summary>
    public void AddScore(int amount)
    {
        if (currentGameState != null)
        {
            currentGameState.score += amount;
        }
        
        UpdateScoreCounter();
    }

    public void UpdateScoreCounter()
    {
        if (currentGameState != null && UIManager.SharedInstance != null)
        {
            // Sent to the current route's object; a route with no UpdateScore method ignores it.
            UIManager.CurrentRoute.SendMessage("UpdateScore", currentGameState.score, SendMessageOptions.DontRequireReceiver);
        }
    }

    private Tween m_timescale;
    /// <summary>
    /// While play is enabled, a press tweens time back to 1 and a release slows it to
    /// fingerUpSlowDownTimeValue, each after its own delay. Each new tween kills the one before, so
    /// only one drives Time.timeScale at a time.
    /// </summary>
    private void Update()
    {
        if (playEnabled)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (m_timescale != null)
                {
                    m_timescale.Kill();
                }

                // SetUpdate(true) runs the tween on unscaled time, so it can speed the game back
                // up even from a near-zero time scale.
                m_timescale = DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1.0f, DataManager.SharedInstance.fingerUpSpeedUpDuration).SetUpdate(true).SetDelay(DataManager.SharedInstance.fingerUpSpeedUpDelay).OnComplete(() =>
                {
                    m_timescale = null;
                });

                OnFingerDown();
            }
            if (Input.GetMouseButtonUp(0))
            {
                if (m_timescale != null)
                {
                    m_timescale.Kill();
                }
                
                m_timescale = DOTween.To(() => Time.timeScale, x => Time.timeScale = x, DataManager.SharedInstance.fingerUpSlowDownTimeValue, DataManager.SharedInstance.fingerUpSlowDownDuration).SetDelay(DataManager.SharedInstance.fingerUpSlowDownDelay).SetUpdate(true).OnComplete(() =>
                {
                    m_timescale = null;
                });

                OnFingerUp();
            }
        }
        else
        {
            // Stops any touch tween while play is disabled, so it cannot override the time scale
            // set by pause or death.
            if (m_timescale != null)
            {
                m_timescale.Kill();
            }
        }
    }

    private IEnumerator TimescaleTo(float n, float t)
    {
        yield return DOTween.To(() => Time.timeScale, x => Time.timeScale = x, n, t).SetUpdate(true).WaitForCompletion();
    }
    
    /// <summary>
    /// Sets the scale at once with no tween; a running m_timescale tween can still change it while
    /// play is enabled.
    /// </summary>
    private void ForceTimescaleTo(float t)
    {
        Time.timeScale = t;   
    }

    /// <summary>
    /// Non-null while an ad request is pending; ShowAd ignores new requests until it is cleared.
    /// </summary>
    private Coroutine waitingForAd;
    public void ShowAd(System.Action adFinished)
    {
        if (waitingForAd == null)
        {
            waitingForAd = StartCoroutine(ShowAdWhenReady(adFinished));
            Firebase.Analytics.FirebaseAnalytics.LogEvent("ad_request");
        }
    }
    
    /// <summary>
    /// Checks the rewarded placement every 0.25 s of real time; after 3 s without it, the callback
    /// runs anyway and the request ends. Otherwise the ad is shown with sound muted, and
    /// HandleShowResult finishes the request.
    /// </summary>
    private IEnumerator ShowAdWhenReady(System.Action adFinished)
    {
        UnityEngine.Analytics.Analytics.CustomEvent("ContinuePressed");
        onAdFinished = adFinished;
        float startTime = Time.unscaledTime;
        Debug.Log(Monetization.isInitialized);
        Debug.Log(Monetization.IsReady(rewardedPlacementId));
        while (!Monetization.IsReady(rewardedPlacementId))
        {
            if (Time.unscaledTime - startTime < 3)
            {
                yield return new WaitForSecondsRealtime(0.25f);
            }
            else
            {
                onAdFinished.Invoke();
                waitingForAd = null;
                Firebase.Analytics.FirebaseAnalytics.LogEvent("ad_failed");
                yield break;
            }
        }

        ShowAdCallbacks showAdCallbacks = new ShowAdCallbacks();
        showAdCallbacks.finishCallback = HandleShowResult;
        ShowAdPlacementContent ad = Monetization.GetPlacementContent(rewardedPlacementId) as ShowAdPlacementContent;

        if (ad != null)
        {
            SoundManager.SharedInstance.MuteAll();
            ad.Show(showAdCallbacks);
            Firebase.Analytics.FirebaseAnalytics.LogEvent("ad_show");
        }
    }
    
    System.Action onAdFinished;
    
    /// <summary>
    /// Unmutes, then hands control back through the stored callback for a finished, skipped or
    /// failed result, and allows new ad requests.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        SoundManager.SharedInstance.UnMuteAll();
        if (result == ShowResult.Finished) {
            onAdFinished.Invoke();
        } else if (result == ShowResult.Skipped) {
            onAdFinished.Invoke();
        } else if (result == ShowResult.Failed) {
            onAdFinished.Invoke();
        }

        waitingForAd = null;
    }

    public GameState GetCurrentGameState()
    {
        return currentGameState;
    }
}
