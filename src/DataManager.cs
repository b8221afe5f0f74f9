/*
 * Scene-persistent singleton that holds the inspector-tuned settings other scripts read through
 * SharedInstance, keeps the camera's world-space screen bounds, and stores highscore and volume
 * values in PlayerPrefs. The bounds stay zero vectors until UpdateBounds reads them from
 * CameraManager's camera. GetMinScreenBound, GetMaxScreenBound, GetWorldFromScreenPoint,
 * GetRatioScale and GetScaledStartPosition all rely on UpdateBounds having run first. The save and
 * load methods call PlayerPrefs directly with no caching.
 */
using System.Diagnostics;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake. PostProcessManager reads settings through it in Start, so
    /// this object must have woken by then.
    /// </summary>
    public static DataManager SharedInstance;

    public bool DEBUG_MODE;
    
    #region Public Members

    [BoxGroup("ApplicationSettings")]
    public float FakeLoadingTime = 3f;
    [BoxGroup("ApplicationSettings")]
    public float AudioSnapshotTransitionDuration = 1f;

    [BoxGroup("PlaySettings")]
    public float fingerUpSlowDownDelay = 1f;
    [BoxGroup("PlaySettings")]
    public float fingerUpSlowDownTimeValue = 0.3f;
    [BoxGroup("PlaySettings")]    
    public float fingerUpSlowDownDuration = 0.5f;
    [BoxGroup("PlaySettings")]
    public float fingerUpSpeedUpDelay = 1f;
    [BoxGroup("PlaySettings")]
    public float fingerUpSpeedUpDuration = 0.5f;

    [Space(10)]
    [BoxGroup("PlaySettings")]
    public float fingerUpPPDelay = 1f;
    [BoxGroup("PlaySettings")]    
    public float fingerUpPPDuration = 1f;
    [BoxGroup("PlaySettings")]    
    public Ease fingerUpPPEase = DOTween.defaultEaseType;
    [BoxGroup("PlaySettings")]
    public float fingerDownPPDelay = 1f;
    [BoxGroup("PlaySettings")]    
    public float fingerDownPPDuration = 1f;
    [BoxGroup("PlaySettings")]    
    public Ease fingerDownPPEase = DOTween.defaultEaseType;

    [Space(10)]
    [BoxGroup("PlaySettings")]
    public float ScoreJumpAmplitude = 15f;
    [BoxGroup("PlaySettings")]
    public float ScoreJumpDecayTime = 0.1f;
    [BoxGroup("PlaySettings")]
    [PropertyRange(0.01f, 1f)]
    public float ScoreCountSpeed = 0.2f;

    [Space(10)]
    [BoxGroup("PlaySettings")]
    public float CameraShakeSpeed = 15f;
    [BoxGroup("PlaySettings")]
    public float CameraShakeAmplitude = 2f;
    [BoxGroup("PlaySettings")]
    public float CameraShakeFalloffTime = 1.3f;
    
    [Space(10)]
    [BoxGroup("PlaySettings")]
    public float PostProcessShakeFalloffTime = 1.3f;
    [BoxGroup("PlaySettings")]
    [InfoBox("If true uses stress value squared for weight, otherwise is linear", InfoMessageType.Info)]
    public bool PostProcessShakeQuadratic = true;
    
    [Space(10)]
    [BoxGroup("EnemySettings")]
    public GameObject defaultDeathEffectPrefab;
    [BoxGroup("EnemySettings")] 
    public GameObject enemyScoreObject;
    
    [BoxGroup("PickupSettings")]
    public float pickupLifetime = 5f;
    /// <summary>
    /// MinMaxSlider keeps the lower speed in x and the upper in y, each within 1–20.
    /// </summary>
    [BoxGroup("PickupSettings")]
    [MinMaxSlider(1, 20, true)]
    public Vector2 pickupSpeed = new Vector2(2f, 8f);

    [BoxGroup("EnemySettings")]
    public Color enemyHitColor = Color.white;
    [BoxGroup("EnemySettings")]
    public int damageFromPlayerBodyHit = 5;

    [BoxGroup("PlayerSettings")]
    public float basicShotPerSecond = 4f;
    [BoxGroup("PlayerSettings")]
    public float rocketShotPerSecond = 1.5f;
    [BoxGroup("PlayerSettings")]
    public float rocketShotLifetime = 5f;
    [BoxGroup("PlayerSettings")]
    public float invincibiltyTime = 0.5f;
    [BoxGroup("PlayerSettings")]
    public int startHealth = 4;
    [BoxGroup("PlayerSettings")]
    public int continueStartHealth = 2;
    [BoxGroup("PlayerSettings")] 
    public int maxHealth = 4;
    
    [BoxGroup("BulletSettings")]
    public float PlayerBulletSpeed = 10;

    [BoxGroup("BulletSettings")]
    public float PlayerRocketSpeed = 6;
    
    [BoxGroup("BulletSettings")]
    public float PlayerRocketTurnSpeed = 4f;
    
    /// <summary>
    /// D11 left-pads an integer to 11 digits, so 4250 shows as 00000004250. The argument must be an
    /// integer type, because the D format throws FormatException for floating-point values.
    /// </summary>
    [BoxGroup("UISettings")]
    public string scoreTextFormat = "<mspace=2.7em>{0:D11}</mspace>";
    [BoxGroup("UISettings")]  
    public string floatingScoreTextFormat = "<mspace=2.7em>{0}</mspace>";
    
    #endregion

    /// <summary>
    /// A second instance destroys its own GameObject and returns before touching SharedInstance, so
    /// the first one wins and survives scene loads.
    /// </summary>
    void Awake()
    {
        
        if(SharedInstance != null){
			Destroy(gameObject);
			return;
		}

		SharedInstance = this;
		DontDestroyOnLoad(gameObject);
    }
    
    #region Bouds Functions
    
    private static Vector3 m_baseMinBound = new Vector3(-6.746853f, -12f, 0);
    private static Vector3 m_baseMaxBound = new Vector3(6.746853f, -12f, 0);
    
    private Vector3 m_minBound;
    private Vector3 m_maxBound;
    
    public void UpdateBounds()
    {
	    // Viewport (0,0) is the camera's bottom-left and (1,1) its top-right, so these become the
	    // world-space corners of the visible area. Call this again after the camera or screen
	    // changes.
	    m_minBound = CameraManager.SharedInstance.Camera.ViewportToWorldPoint(Vector3.zero);
	    m_maxBound = CameraManager.SharedInstance.Camera.ViewportToWorldPoint(Vector3.one);
	    // z is zeroed so the bounds lie on the z = 0 plane, whatever depth the conversion
	    // produced.
	    m_minBound.z = m_maxBound.z = 0f;
    }

    public Vector3 GetMinScreenBound()
    {
        return m_minBound;
    }

    public Vector3 GetMaxScreenBound()
    {
        return m_maxBound;
    }

    private Vector2 viewportPoint;
    private Vector2 diffBound;

    /// <summary>
    /// Scales the viewport fraction by the bounds' size, so the result is measured from the
    /// bottom-left bound and is not an absolute position. With bounds (-5,-10) to (5,10), a
    /// screen-centre point (viewport 0.5, 0.5) gives (5,10).
    /// </summary>
    public Vector2 GetWorldFromScreenPoint(Vector2 point)
    {
	    
	    viewportPoint = CameraManager.SharedInstance.Camera.ScreenToViewportPoint(point);
	    diffBound = m_maxBound - m_minBound;
	    
	    return new Vector2(diffBound.x * viewportPoint.x, diffBound.y * viewportPoint.y);
    }
    
    #endregion

    #region Keys

    /// <summary>
    /// Renaming a key leaves previously saved values under the old name unread.
    /// </summary>
    private string highscoreKey = "highscore",
        musicVolumeKey = "musicVolume",
        SFXVolumeKey = "SFXVolume";

    #endregion

    #region Serialziation

    /// <summary>
    /// Gets highscore from playerpref
    /// </summary>
    /// <returns>highscore</returns>
    public int GetHighscore()
    {
        // Returns 0 when no highscore has been saved.
        return PlayerPrefs.GetInt(highscoreKey, 0);
    }
    
    /// <summary>
    /// Sets highscore
    /// </summary>
    /// <param name="amount">highscore amount</param>
    public void SaveHighscore(int amount)
    {
        PlayerPrefs.SetInt(highscoreKey, amount);
    }

    /// <summary>
    /// Gets music volume
    /// </summary>
    public float GetMusicVolume()
    {
        // Defaults to 10 until a value has been saved; GetSFXVolume uses the same default.
        return PlayerPrefs.GetFloat(musicVolumeKey, 10);
    }
	
    /// <summary>
    /// Sets music volume
    /// </summary>
    /// <param name="amount"></param>
    public void SaveMusicVolume(float amount)
    {
        PlayerPrefs.SetFloat(musicVolumeKey, amount);
    }

    /// <summary>
    /// Gets sfx volume
    /// </summary>
    public float GetSFXVolume()
    {
        return PlayerPrefs.GetFloat(SFXVolumeKey, 10);
    }
	
    /// <summary>
    /// Sets sfx volume
    /// </summary>
    /// <param name="amount"></param>
    public void SaveSFXVolume(float amount)
    {
        PlayerPrefs.SetFloat(SFXVolumeKey, amount);
    }
    

    #endregion
    
    #region Utility

    /// <summary>
    /// Gets a ratio difference from basic screen to calulate where to spawn objects
    /// </summary>
    public float GetRatioScale()
    {
        // Only x is compared. If m_maxBound.x is about 8.10, the ratio is about 1.2. Before
        // UpdateBounds has run, the ratio is 0.
        return m_maxBound.x / m_baseMaxBound.x;
    }

    /// <summary>
    /// Starting position for enemies that scales with ratio
    /// </summary>
    /// <param name="startPosition"></param>
    public Vector2 GetScaledStartPosition(Vector2 startPosition)
    {
        // Only x is scaled and y passes through, so with a ratio of 1.2, (3, 7) becomes (3.6, 7).
        // The argument is a struct copy, so the caller's value is unchanged.
        startPosition.x = GetRatioScale() * startPosition.x;

        return startPosition;
    }

    /// <summary>
    /// Returns true if camera aspect is wider than 0.65
    /// </summary>
    public bool IsRectangularScreen()
    {
        // aspect is width divided by height. A 9:16 portrait screen (0.5625) returns false, and a
        // 3:4 one (0.75) returns true.
        return CameraManager.SharedInstance.Camera.aspect > 0.650f;
    }
    
    #endregion
}
