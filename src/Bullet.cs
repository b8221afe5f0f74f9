/*
 * Drives a pooled 2D projectile. Init stores the BulletSettings and picks the physics layer by
 * owner, and OnEnable then places the body, recolours the trail and sets its velocity. Each
 * FixedUpdate steers rockets toward a target and tracks the screen bounds. A bullet that has
 * entered the screen and then left it is deactivated after half a second unless it comes back.
 * Collisions call OnHit on an Enemy or PlayerMovement, and every ending path goes through
 * OnDestroy, which only deactivates the object so it can be reused. Init must run before the
 * object is enabled, because OnEnable reads m_settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour
{
	/// <summary>
	/// Supplied by Init and read by almost every method, so it must be set before OnEnable or
	/// FixedUpdate runs.
	/// </summary>
	protected BulletSettings m_settings;
    /// <summary>
    /// ClearSettings picks one of these four gradients by owner and by whether the type is Rocket.
    /// </summary>
    public Gradient playerColor;
    public Gradient playerRocketColor;
    public Gradient enemyColor;
    public Gradient enemyRocketColor;

    private Rigidbody2D m_rBody;

    /// <summary>
    /// Becomes true the first time the body is inside the screen bounds, so a bullet spawned off
    /// screen is not removed before it has entered once.
    /// </summary>
    private bool m_passedBounds;
    private Bounds m_screenBounds;

    //Rocket stuff
    private int m_counter;
    /// <summary>
    /// Sentinel for the nearest-enemy search; FindEnemyTarget resets it on every call.
    /// </summary>
    private float m_minDistance = 10000f;
    /// <summary>
    /// m_target is the chosen enemy; m_rocketTarget is the transform actually steered toward, which
    /// is the player's transform for enemy rockets.
    /// </summary>
    private Enemy m_target;
    private Enemy m_enemy;
    private float m_distance;
    private Transform m_rocketTarget;
    private Vector2 m_diffVector;

    /// <summary>
    /// Non-null while a bounds-based removal is pending, which stops a second one from starting.
    /// </summary>
    private Coroutine destroyRoutine;
    
    //Evil way to get values that change during a die
    private float m_speed;
    /// <summary>
    /// Copied from the settings in OnEnable, so UpdateRocket reads these values rather than the
    /// settings.
    /// </summary>
    private float m_turnSpeed;
    private Vector2 m_direction;

    //Object Pooling way => initialize bullet instead of instantiate
    public void Init(BulletSettings settings)
	{
		m_settings = settings;
        // Pooled objects keep their field values between uses, so the bounds flag, targets and
        // pending-removal handle are reset here.
        m_passedBounds = false;
        m_target = null;
        m_rocketTarget = null;
        m_enemy = null;
        destroyRoutine = null;

        if (m_settings.isPlayers)
		{
			gameObject.layer = LayerMask.NameToLayer("PlayerBullets");
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("EnemyBullets");
		}
	}

    void ClearSettings()
    {
        // Clearing removes the segments left from the previous use, so a recycled bullet does not
        // draw a streak from its old position.
        TrailRenderer trail = GetComponent<TrailRenderer>();
        if (trail != null) {
            trail.Clear();
            if (m_settings.isPlayers)
            {
                if (m_settings.type==BulletType.Rocket)
                {
                    trail.colorGradient = playerRocketColor;
                }else
                {
                    trail.colorGradient = playerColor;
                }
            }else
            {
                if (m_settings.type == BulletType.Rocket)
                {
                    trail.colorGradient = enemyRocketColor;
                }
                else
                {
                    trail.colorGradient = enemyColor;
                }
            }
        }
    }

	private void Awake()
	{
		InitComponents();
	}

	void InitComponents()
	{
        m_rBody = GetComponent<Rigidbody2D>();
    }

    bool IsInBounds()
    {
        return m_screenBounds.Contains(m_rBody.position);
    }

    void FixedUpdate()
    {
        if(m_settings.type == BulletType.Rocket)
        {
            UpdateRocket();
        }
        // The bounds are rebuilt every step from DataManager, so a change in screen bounds is
        // picked up at once.
        m_screenBounds.SetMinMax(DataManager.SharedInstance.GetMinScreenBound(), DataManager.SharedInstance.GetMaxScreenBound());
        if (!m_passedBounds && IsInBounds())
        {
            m_passedBounds = true;
        }
        // Called on every step while outside, but DestroyAfter ignores calls while a removal is
        // already pending.
        if (m_passedBounds && !IsInBounds())
        {
            DestroyAfter(0.5f);
        }
    }

    void FindTarget()
    {
        // With no target, player rockets search the enemies. Enemy rockets lock onto the player
        // once and keep that target.
        if (m_rocketTarget == null)
        {
            if (m_settings.isPlayers)
            {
                FindEnemyTarget();
            }else
            {
                m_rocketTarget = PlayerMovement.SharedInstance.transform;
            }
        }else
        {
            if (m_settings.isPlayers)
            {
                // Unity's == makes a destroyed Enemy equal null, so a killed target drops its
                // transform. The search still runs each step and may switch to a closer enemy.
                if (m_target == null) { m_rocketTarget = null; }
                FindEnemyTarget();
            }
        }
    }

    void FindEnemyTarget()
    {
        // If no in-bounds enemy is closer than this, m_target keeps its previous value.
        m_minDistance = 10000f;
        for (m_counter = 0; m_counter < Enemy.liveEnemies.Count; m_counter++)
        {
            m_enemy = Enemy.liveEnemies[m_counter];
            if (m_enemy.IsInBounds())
            {
                m_distance = (m_enemy.transform.position - transform.position).magnitude;
                if (m_distance < m_minDistance)
                {
                    m_minDistance = m_distance;
                    m_target = m_enemy;
                }
            }
        }
        if (m_target != null) { m_rocketTarget = m_target.transform; }
    }

    void UpdateRocket()
    {
        FindTarget();
        if (m_rocketTarget == null) {
            // With no target the rocket keeps its heading at m_speed; a zero velocity stays zero,
            // because normalizing a zero vector gives zero.
            m_rBody.velocity = m_rBody.velocity.normalized * m_speed;
        }else
        {
            m_diffVector = (Vector2)m_rocketTarget.position - m_rBody.position;
            // Example: velocity (0,5), offset (4,0), fixedDeltaTime 0.02, turnSpeed 10 adds
            // (0.8,0), giving (0.8,5), which rescales to about (0.79,4.94). Speed stays constant,
            // and a farther target pulls harder.
            m_rBody.velocity = (m_rBody.velocity+ m_diffVector*Time.fixedDeltaTime*m_turnSpeed).normalized * m_speed;
        }
    }

    void DestroyAfter(float time)
    {
        if (destroyRoutine == null)
        {
            destroyRoutine = StartCoroutine(_DestroyAfter(time));
        }
    }

    IEnumerator _DestroyAfter(float time)
    {
        yield return new WaitForSeconds(time);
        // If the bullet came back on screen during the wait, the handle is cleared so that a later
        // exit can schedule removal again.
        if (IsInBounds()) { destroyRoutine = null;  yield break; }
        OnDestroy();
    }

    IEnumerator ForceDestroyAfter(float time)
    {
        // Runs unconditionally, so player rockets end after rocketShotLifetime even when on
        // screen.
        yield return new WaitForSeconds(time);
        OnDestroy();
    }

    private void OnEnable()
    {
        // Both the transform and the rigidbody are set so that the body starts at initPosition
        // straight away.
        transform.position = m_settings.initPosition;
        ClearSettings();
        m_rBody.position = m_settings.initPosition;

        // A zero direction falls back to up for the player and down for enemies. Any other
        // direction is normalized, so speed alone sets the magnitude.
        if (m_settings.direction != Vector2.zero)
        {
            m_direction = m_settings.direction.normalized;
        }
        

        if (m_settings.isPlayers)
        {
            if (m_settings.direction == Vector2.zero) { m_direction = Vector2.up; }
        }else
        {
            if (m_settings.direction == Vector2.zero) { m_direction = Vector2.down; }
        }

        m_speed = m_settings.speed;
        m_turnSpeed = m_settings.turnSpeed;
        

        // Shot and Rocket start the same way; other types keep their previous velocity.
        if (m_settings.type == BulletType.Shot)
        {
            m_rBody.velocity = m_direction * m_speed;
        }

        if (m_settings.type == BulletType.Rocket)
        {
            m_rBody.velocity = m_direction * m_speed;
            if (m_settings.isPlayers)
            {
                // This coroutine is not stored in destroyRoutine, so it runs alongside any
                // bounds-based removal.
                StartCoroutine(ForceDestroyAfter(DataManager.SharedInstance.rocketShotLifetime));
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // The bullet ends on any collision, even when the other object has neither component.
        if (m_settings.isPlayers)
        {
            Enemy enemy = other.gameObject.GetComponent<Enemy>();

            if (enemy != null)
            {
                enemy.OnHit(m_settings);
            }

        }else
        {
            PlayerMovement player = other.gameObject.GetComponent<PlayerMovement>();

            if (player != null)
            {
                player.OnHit(m_settings);
            }

        }
        OnDestroy();
    }

    public void OnDestroy()
    {
        // Unity stops a GameObject's coroutines when it is deactivated, so clearing the handle
        // lets DestroyAfter schedule again on the next use.
        gameObject.SetActive(false);
        destroyRoutine = null;
    }
}
