/*
 * Drives the player ship. While control is on, a held mouse button moves the ship by the pointer's
 * change each frame, clamped to the screen bounds, and shots and rockets fire on their own at
 * DataManager's rates. Each hit outside the invincibility window takes away its damage, the new
 * health is copied into StageManager's game state, and reaching zero calls PlayerDeath. Stage flow
 * arrives as OnPlayer messages that switch control on or off. OnPlayerStageStart and
 * OnPlayerStageEnd fly the ship in from below and out above with tweens, then report back to
 * StageManager.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PlayerMovement : MonoBehaviour
{
    public static PlayerMovement SharedInstance;

    #region Private
    private Rigidbody2D m_rBody;
    /// <summary>
    /// Where the scene placed the ship at Awake; the fly-in ends here and takes its x and z from
    /// this value.
    /// </summary>
    private Vector3 m_stagePosition;
    private float m_flyDuration = 1f;

    private int m_health;
    private bool m_controlEnabled;
    /// <summary>
    /// A Time.time value; OnHit ignores hits until Time.time reaches it.
    /// </summary>
    private float m_invincibleUntil;

    private bool m_fingerHeld;
    /// <summary>
    /// Pointer position of the previous frame, in screen pixels; movement follows the change in
    /// this value, not the absolute pointer position.
    /// </summary>
    private Vector2 m_lastFingerPosition;
    private Vector2 m_position;

    /// <summary>
    /// Seconds gathered toward the next shot; Shoot carries the remainder forward, so uneven frames
    /// lose no time.
    /// </summary>
    private float m_shotTimer;
    private float m_rocketTimer;
    private BulletSettings m_shotSettings;
    private BulletSettings m_rocketSettings;
    /// <summary>
    /// Damage of one, taken when an enemy body rams the ship.
    /// </summary>
    private BulletSettings m_bodyHit;
    #endregion

    #region Unity Functions
    private void Awake()
    {
        SharedInstance = this;
        m_rBody = GetComponent<Rigidbody2D>();
        m_stagePosition = transform.position;
    }

    private void Start()
    {
        m_health = DataManager.SharedInstance.startHealth;

        m_shotSettings = CreateBulletSettings(BulletType.Shot, DataManager.SharedInstance.PlayerBulletSpeed);
        m_rocketSettings = CreateBulletSettings(BulletType.Rocket, DataManager.SharedInstance.PlayerRocketSpeed);
        // Only rockets get a turn speed; shots keep 0.
        m_rocketSettings.turnSpeed = DataManager.SharedInstance.PlayerRocketTurnSpeed;

        m_bodyHit = new BulletSettings();
        m_bodyHit.damage = 1;
    }

    private void Update()
    {
        if (!m_controlEnabled || !StageManager.SharedInstance.playEnabled)
        {
            // Clearing the held flag means the first press after control returns only records the
            // pointer, so the ship does not jump by the distance moved in the meantime. The firing
            // timers also stop while control is off.
            m_fingerHeld = false;
            return;
        }

        if (Input.GetMouseButton(0))
        {
            if (m_fingerHeld)
            {
                // Example: last frame at (500, 900) and now at (520, 880) moves the ship by the
                // world size of (20, -20) pixels.
                Move((Vector2)Input.mousePosition - m_lastFingerPosition);
            }
            m_lastFingerPosition = Input.mousePosition;
        }
        m_fingerHeld = Input.GetMouseButton(0);

        m_shotTimer = Shoot(m_shotSettings, m_shotTimer + Time.deltaTime, DataManager.SharedInstance.basicShotPerSecond);
        m_rocketTimer = Shoot(m_rocketSettings, m_rocketTimer + Time.deltaTime, DataManager.SharedInstance.rocketShotPerSecond);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // The enemy takes its own hit, and the ship takes one damage through OnHit, which still
        // checks the invincibility window.
        Enemy enemy = other.gameObject.GetComponent<Enemy>();
        if (enemy != null)
        {
            enemy.OnHit();
            OnHit(m_bodyHit);
        }
    }
    #endregion

    #region Public
    public Vector2 GetRBodyPosition()
    {
        return m_rBody.position;
    }

    public void OnHit(BulletSettings settings)
    {
        // Hits count only while control is on, so none land during the fly-in, a pause or death,
        // and none land before the invincibility window ends.
        if (!m_controlEnabled || Time.time < m_invincibleUntil) { return; }

        m_invincibleUntil = Time.time + DataManager.SharedInstance.invincibiltyTime;
        SetHealth(m_health - settings.damage);
        CameraManager.SharedInstance.Shake(0.5f);

        if (m_health <= 0)
        {
            StageManager.SharedInstance.PlayerDeath();
        }
    }

    public void Heal(int amount)
    {
        // Example: health 2 with a maximum of 3 healed by 1 gives 3; health already at 3 stays at
        // 3.
        SetHealth(Mathf.Min(m_health + amount, DataManager.SharedInstance.maxHealth));
    }
    #endregion

    #region Messages
    private void OnPlayerStageStart()
    {
        StageManager.GameState state = StageManager.SharedInstance.GetCurrentGameState();
        // Resumes the saved health when the current game has a positive value; otherwise health
        // starts from startHealth.
        SetHealth(state != null && state.lastHealth > 0 ? state.lastHealth : DataManager.SharedInstance.startHealth);
        SetControl(false);

        // Starts 2 units below the bottom screen bound, then tweens to the stage position over
        // m_flyDuration with control off. StageManager is told when the ship arrives.
        transform.position = new Vector3(m_stagePosition.x, DataManager.SharedInstance.GetMinScreenBound().y - 2f, m_stagePosition.z);
        transform.DOMove(m_stagePosition, m_flyDuration).OnComplete(() =>
        {
            StageManager.SharedInstance.OnPlayerStageStartCompleted();
        });
    }

    private void OnPlayerPrepareContinue()
    {
        SetHealth(DataManager.SharedInstance.continueStartHealth);
    }

    private void OnPlayerStart()
    {
        SetControl(true);
    }

    private void OnPlayerContinue()
    {
        SetControl(true);
        // A continue grants a fresh invincibility window, counted from now.
        m_invincibleUntil = Time.time + DataManager.SharedInstance.invincibiltyTime;
    }

    private void OnPlayerUnPause()
    {
        SetControl(true);
    }

    private void OnPlayerPause()
    {
        SetControl(false);
    }

    private void OnPlayerDeath()
    {
        SetControl(false);
    }

    private void OnPlayerStageEnd()
    {
        SetControl(false);
        CameraManager.SharedInstance.StageEndShake();

        transform.DOMove(new Vector3(transform.position.x, DataManager.SharedInstance.GetMaxScreenBound().y + 2f, transform.position.z), m_flyDuration).OnComplete(() =>
        {
            CameraManager.SharedInstance.StageEndShakeStop();
            StageManager.SharedInstance.OnPlayerStageEndCompleted();
        });
    }
    #endregion

    #region Private
    private void SetControl(bool isOn)
    {
        m_controlEnabled = isOn;
        // Velocity is zeroed both when control is turned on and when it is turned off, so no drift
        // carries over.
        m_rBody.velocity = Vector2.zero;
    }

    private void SetHealth(int health)
    {
        m_health = health;
        // Health is saved only while a game state exists.
        if (StageManager.SharedInstance.GetCurrentGameState() != null)
        {
            StageManager.SharedInstance.SaveLastHealth(m_health);
        }
    }

    private void Move(Vector2 fingerDelta)
    {
        // The pixel delta is turned into a world delta and added to the body position, then each
        // axis is clamped to the screen bounds, so the ship cannot leave them.
        m_position = m_rBody.position + DataManager.SharedInstance.GetWorldFromScreenPoint(fingerDelta);
        m_position.x = Mathf.Clamp(m_position.x, DataManager.SharedInstance.GetMinScreenBound().x, DataManager.SharedInstance.GetMaxScreenBound().x);
        m_position.y = Mathf.Clamp(m_position.y, DataManager.SharedInstance.GetMinScreenBound().y, DataManager.SharedInstance.GetMaxScreenBound().y);
        m_rBody.position = m_position;
    }

    private BulletSettings CreateBulletSettings(BulletType type, float speed)
    {
        BulletSettings settings = new BulletSettings();
        settings.isPlayers = true;
        settings.type = type;
        settings.damage = 1;
        settings.speed = speed;
        settings.direction = Vector2.up;
        return settings;
    }

    // Fires every 1/perSecond s of the timer; returns what is left of it.
    private float Shoot(BulletSettings settings, float timer, float perSecond)
    {
        // Example at 10 per second: a carried 0.05 plus a 0.06 s frame gives 0.11, which fires one
        // shot and carries 0.01 forward. A long frame fires several shots, all from the same
        // position. The one settings object is reused, with its initPosition overwritten before
        // each shot.
        for (; timer >= 1f / perSecond; timer -= 1f / perSecond)
        {
            settings.initPosition = m_rBody.position;
            BulletsManager.SharedInstance.ShootBullet(settings);
        }
        return timer;
    }
    #endregion
}
