/*
 * Runs an enemy from its EnemySettings. Init copies the settings into health and a reusable
 * BulletSettings. OnEnable registers the enemy in the static liveEnemies list, starts a
 * self-repeating Shoot coroutine and sets its first velocity. FixedUpdate moves it by type, fades
 * the hit flash that Update draws, and tracks screen bounds the way bullets do. OnHit applies
 * damage and CheckHealth ends the enemy through OnDestroy, which grants score and effects, runs an
 * optional last stand and may spawn a power-up before removing the enemy from liveEnemies and
 * destroying it. OnBossWaveSpawn and OnBossWaveReady pause and resume invincibility and shooting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Shared by all enemies. Player rockets scan it for targets and a ClearScreen last stand walks
    /// it. OnEnable adds entries and OnDestroy removes them.
    /// </summary>
    public static List<Enemy> liveEnemies = new List<Enemy>();

    public EnemySettings m_settings;

    /// <summary>
    /// Built once in Init and changed before each shot: position and direction per volley, and type
    /// and speed for a last stand.
    /// </summary>
    private BulletSettings m_basicBulletSettings;


    private Rigidbody2D m_rBody;
    private SpriteRenderer m_renderer;
    private ParticleSystem m_ps;

    private Color startColor;

    private int m_maxHealth = 1;
    private int m_health = 1;

    private Vector2 m_turretTargetPosition;
    /// <summary>
    /// m_killedByPlayer gates score, effects and the power-up in OnDestroy; m_beingDestroyed lets
    /// the body of OnDestroy run only once.
    /// </summary>
    private bool m_killedByPlayer;
    private bool m_beingDestroyed;

    private Coroutine m_shootRoutine;

    private int m_counter;

    /// <summary>
    /// Set the first time the enemy is inside the screen bounds. Until then hits are ignored and
    /// the enemy is not removed for being off screen.
    /// </summary>
    private bool m_passedBounds;
    private Bounds m_screenBounds;

    //Follow movement
    private Vector2 diff;
    private Vector2 targetFollowPosition;

    /// <summary>
    /// Set by TriggerClear so that a cleared enemy skips its own last stand, which keeps one
    /// ClearScreen from setting off others.
    /// </summary>
    private bool m_triggerCleared;

    private GameObject m_deathEffect;

    //Images stuff
    public float hitFalloff = 10f;

    private float m_angle;

    /// <summary>
    /// Limits particles, sound and flash to once per physics step, while every hit still deals
    /// damage.
    /// </summary>
    private bool hitThisFrame = false;
    /// <summary>
    /// Flash strength from 0 to 1. Each step with a hit adds 1, and FixedUpdate subtracts
    /// hitFalloff per second.
    /// </summary>
    private float hitAmount;
    private BulletSettings m_bodyHit;

    private Coroutine destroyRoutine;

    private void Awake()
    {
        InitComponents();
    }

    void InitComponents()
    {
        m_rBody = GetComponent<Rigidbody2D>();
        m_renderer = GetComponentInChildren<SpriteRenderer>();
        // Captured from the first SpriteRenderer in the children; Update blends away from this
        // colour and back to it.
        startColor = m_renderer.color;
        m_ps = GetComponentInChildren<ParticleSystem>();
    }

    //Fake Start for object pooling :(
    public void Init()
    {
        m_triggerCleared = false;
        m_killedByPlayer = false;
        m_beingDestroyed = false;
        // Health is restored from the settings on every Init, so a reused enemy starts at full
        // health.
        m_health = m_settings.health;
        m_maxHealth = m_settings.health;
        m_basicBulletSettings = new BulletSettings();
        m_basicBulletSettings.type = m_settings.bulletType;
        m_basicBulletSettings.damage = m_settings.bulletDamage;


        m_basicBulletSettings.speed = m_settings.bulletSpeed;
        m_basicBulletSettings.turnSpeed = m_settings.rocketTurnSpeed;

        m_basicBulletSettings.isPlayers = false;
        m_basicBulletSettings.direction = m_settings.shootDirection;
         m_turretTargetPosition = m_settings.targetPosition;

         if (m_settings.overrideStartPosition)
         {
            transform.position = DataManager.SharedInstance.GetScaledStartPosition(m_settings.startPosition);
         }
    }

    void OnBossWaveSpawn()
    {
        // While invincible, CheckHealth ignores zero health but damage still builds up, so the
        // first hit after OnBossWaveReady kills an enemy already at or below zero.
        m_settings.invincible = true;
        if (m_shootRoutine != null)
        {
            StopCoroutine(m_shootRoutine);
            m_shootRoutine = null;
        }
    }

    void OnBossWaveReady()
    {   
        m_settings.invincible = false;
        if (m_settings.bulletType != BulletType.None)
        {
            m_shootRoutine = StartCoroutine(Shoot());
        }
    }

    private void OnEnable()
    {
        // A fresh Shoot cycle starts on every enable; BulletType.None never shoots.
        if (m_settings.bulletType != BulletType.None) {
            m_shootRoutine = StartCoroutine(Shoot());
        }

        // The check avoids duplicate entries when the enemy is enabled again.
        if ( !liveEnemies.Contains(this) ) {
            liveEnemies.Add(this);
        }

        if (m_settings.type == EnemyType.Move)
        {
            m_rBody.velocity = m_settings.speed * m_settings.direction.normalized;
        }

        if (m_settings.type == EnemyType.Turret)
        {
            // The target position itself is used as a direction here; from the first FixedUpdate
            // onward the turret branch replaces this velocity.
            m_rBody.velocity = m_settings.speed * m_settings.targetPosition.normalized;
        }

        if (m_settings.rotateToDirection)
        {
            // SignedAngle gives degrees counterclockwise from down, so a direction of (1,0) turns
            // the body by +90.
            m_rBody.rotation = Vector2.SignedAngle(Vector2.down, m_settings.direction);
        }
    }

    IEnumerator Shoot()
    {
        // Waits one frame at a time until BulletsManager exists.
        while (BulletsManager.SharedInstance == null)
        {
            yield return null;
        }


        // The wait is 1/shotsPerSecond, so 2 gives 0.5 s. Zero logs an error and stops shooting
        // until the next enable.
        if (m_settings.shotsPerSecond != 0)
        {
            yield return new WaitForSeconds(1f/m_settings.shotsPerSecond);
        }else
        {
            Debug.LogError("Shots per second cannot be 0");
            yield break;
        }

        // Off screen the volley is skipped, but the cycle still repeats.
        if (m_screenBounds.Contains(m_rBody.position))
        {

            if (m_settings.useCustomShotPositions)
            {
                if (m_settings.shotTrackPlayer)
                {
                    // Aimed once per volley from this body toward the player, so every custom
                    // position in the volley shares the same direction.
                    m_basicBulletSettings.direction = (PlayerMovement.SharedInstance.GetRBodyPosition() - m_rBody.position).normalized;
                }
                for (m_counter = 0; m_counter < m_settings.customShotPositions.Count ; m_counter++)
                {
                    // Each custom position is used directly as the bullet's start position, with
                    // no offset by the enemy's position.
                    m_basicBulletSettings.initPosition = m_settings.customShotPositions[m_counter];
                    BulletsManager.SharedInstance.ShootBullet(m_basicBulletSettings);
                }
                SoundManager.SharedInstance.PlaySFX("EnemyShoot");
            }
            else
            {
                m_basicBulletSettings.initPosition = transform.position;
                if (m_settings.shotTrackPlayer)
                {
                    m_basicBulletSettings.direction = (PlayerMovement.SharedInstance.GetRBodyPosition() - m_rBody.position).normalized;
                }
                BulletsManager.SharedInstance.ShootBullet(m_basicBulletSettings);
                SoundManager.SharedInstance.PlaySFX("EnemyShoot");
            }
        }



        // Each cycle starts the next one and stores it, so m_shootRoutine always holds the newest
        // live coroutine, which is the one OnDestroy and OnBossWaveSpawn stop.
        m_shootRoutine = StartCoroutine(Shoot());
    }

    void Update()
    {
        if(hitAmount>0f)
        {
            m_renderer.color = Color.Lerp(startColor, DataManager.SharedInstance.enemyHitColor, hitAmount);
        }else
        {
            m_renderer.color = startColor;
        }
    }

    public bool IsInBounds()
    {
        return m_screenBounds.Contains(m_rBody.position);
    }

    void FixedUpdate()
    {
        hitThisFrame = false;
        // Example: fixedDeltaTime 0.02 with the default falloff of 10 removes 0.2 per step, so a
        // full flash is gone after five steps.
        hitAmount -= hitFalloff * Time.fixedDeltaTime;
        hitAmount = Mathf.Clamp01(hitAmount);
        if (m_settings.type == EnemyType.Move)
        {
            m_rBody.velocity = m_settings.speed * m_settings.direction.normalized;
        }

        if (m_settings.type == EnemyType.BossTurret)
        {
            m_rBody.rotation = Vector2.SignedAngle(Vector2.down, PlayerMovement.SharedInstance.GetRBodyPosition() - m_rBody.position);
        }

        if (m_settings.type == EnemyType.Follow)
        {
            // playerDistance is subtracted from the player's position, so (0,-3) keeps the enemy 3
            // units above the player.
            targetFollowPosition = PlayerMovement.SharedInstance.GetRBodyPosition() - m_settings.playerDistance;
            diff = targetFollowPosition - m_rBody.position;
            // Within 0.05 units the enemy snaps onto the point and stops. Otherwise its velocity
            // equals the offset, so it slows as it closes in, capped at speed.
            if (diff.magnitude < 0.05f)
            {
                m_rBody.velocity = Vector2.zero;
                m_rBody.position = targetFollowPosition;
            }
            else
            {
                m_rBody.velocity = targetFollowPosition - m_rBody.position;
            }

            m_rBody.velocity = Vector2.ClampMagnitude(m_rBody.velocity, m_settings.speed);
            
        }


        if (m_settings.type == EnemyType.Turret)
        {
            // Same easing toward the turret point: an offset of 10 with speed 3 moves at 3, and an
            // offset of 1 moves at 1.
            diff = m_turretTargetPosition - m_rBody.position;
            m_rBody.velocity = diff;
            m_rBody.velocity = Vector2.ClampMagnitude(m_rBody.velocity, m_settings.speed);
        }

        // Lets other components on this GameObject act after movement; no receiver is required.
        SendMessage("AfterFixedUpdate", SendMessageOptions.DontRequireReceiver);

        m_screenBounds.SetMinMax(DataManager.SharedInstance.GetMinScreenBound(), DataManager.SharedInstance.GetMaxScreenBound());
        if (!m_passedBounds && IsInBounds())
        {
            m_passedBounds = true;
        }
        if (m_passedBounds && !IsInBounds())
        {
            // Allows one second off screen before removal; _DestroyAfter cancels if the enemy has
            // returned.
            DestroyAfter(1);
        }
    }

    void CheckHealth()
    {
        if (!m_settings.invincible && m_health <= 0)
        {
            m_killedByPlayer = true;
            OnDestroy();
        }
    }

    void TrySpawnPowerup()
    {
        if (m_killedByPlayer)
        {
            // Example: a pickupChance of 0.25 spawns a power-up on roughly one player kill in
            // four.
            float pickup = UnityEngine.Random.Range(0f, 1f);
            if (pickup < m_settings.pickupChance)
            {
                Instantiate(PickupManager.SharedInstance.powerUp, transform.position, Quaternion.identity);
            }
        }
    }

    public void TriggerClear()
    {
        if (!IsInBounds()) { return; }
        // Enemies outside the bounds or under a BossWave are not affected by a screen clear.
        if (GetComponentInParent<BossWave>() != null) { return; }
        m_triggerCleared = true;
        m_killedByPlayer = true;
        OnDestroy();
    }

    void OnDestroy()
    {
        // Destroy(gameObject) makes Unity call OnDestroy again later, and this guard returns early
        // on that call and on any later one.
        if (m_beingDestroyed) { return; }
        if (m_killedByPlayer)
        {
            // Shake and score scale with the starting health from the settings, for example health
            // 30 and scoreAmount 10 give a shake of 2 and a score of 300.
            CameraManager.SharedInstance.Shake(m_settings.health / 15f);
            StageManager.SharedInstance.AddScore(m_settings.scoreAmount*m_settings.health);
            SoundManager.SharedInstance.PlaySFX("Explosion");

            if (m_settings.deathEffectPrefab != null)
            {
                m_deathEffect = m_settings.deathEffectPrefab;
            }
            else
            {
                m_deathEffect = DataManager.SharedInstance.defaultDeathEffectPrefab;
            }

            Instantiate(DataManager.SharedInstance.enemyScoreObject, transform.position, Quaternion.identity).GetComponent<FlickerText>().SetScore(m_settings.scoreAmount * m_settings.health);


            Instantiate(m_deathEffect, transform.position, Quaternion.identity);

            if (m_settings.hasLastStand)
            {
                if (!m_triggerCleared)
                {
                    if (m_settings.lastStand == LastStandType.BulletExplosion)
                    {
                        m_basicBulletSettings.type = BulletType.Shot;
                        m_basicBulletSettings.speed = m_settings.lastStandBulletSpeed;
                        m_basicBulletSettings.initPosition = m_rBody.position;
                        for (m_counter = 0; m_counter < m_settings.lastStandBulletAmount; m_counter++)
                        {
                            // Evenly spaced ring counterclockwise from +x: 8 bullets go out at 0,
                            // π/4, π/2 and so on. An amount of 0 fires nothing.
                            m_angle = 2 * Mathf.PI / m_settings.lastStandBulletAmount * m_counter;
                            m_basicBulletSettings.direction = new Vector2(Mathf.Cos(m_angle), Mathf.Sin(m_angle));
                            BulletsManager.SharedInstance.ShootBullet(m_basicBulletSettings);
                        }
                        
                    }

                    if (m_settings.lastStand == LastStandType.ClearScreen)
                    {
                        BulletsManager.SharedInstance.ClearBullets();
                        // Removed first so that the loop never reaches itself. The loop runs
                        // backward because each TriggerClear that succeeds removes its own enemy
                        // from the list.
                        liveEnemies.Remove(this);
                        for (m_counter = liveEnemies.Count-1; m_counter >= 0 ; m_counter--)
                        {
                            liveEnemies[m_counter].TriggerClear();
                        }
                    }
                }
            }

        }
        if (m_shootRoutine != null)
        {
            StopCoroutine(m_shootRoutine);
        }

        if (m_settings.type == EnemyType.BossTurret)
        {
            // Boss turrets report their death to their parent BossWave whatever ended them.
            BossWave bw = GetComponentInParent<BossWave>();
            if (bw != null)
            {
                bw.RegisterDeath(gameObject);
            }
        }

        if ( liveEnemies.Contains(this) ) {
            liveEnemies.Remove(this);
        }

        // Does nothing unless m_killedByPlayer is set, so enemies removed off screen never drop
        // power-ups.
        TrySpawnPowerup();

        m_beingDestroyed = true;
        Destroy(gameObject);
    }

    public void OnHit(BulletSettings settings)
    {
        // Hits before the enemy has entered the screen are ignored completely, damage included.
        if (!m_passedBounds) { return; }
        m_health -= settings.damage;
        if (!hitThisFrame)
        {
            if(m_ps!=null) m_ps.Play();
            SoundManager.SharedInstance.PlaySFX("EnemyHit");
            hitAmount += 1f;
            hitAmount = Mathf.Clamp01(hitAmount);
        }
        hitThisFrame = true;
        CheckHealth();
    }

    public int OnHit()
    {
        // The returned value is the health before the body-hit damage is applied.
        int oldHealth = m_health;
        //Similar to a bullet hit, except uses a different damage value
        m_bodyHit = new BulletSettings();
        m_bodyHit.damage = DataManager.SharedInstance.damageFromPlayerBodyHit;
        OnHit(m_bodyHit);
        return oldHealth;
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
        if (IsInBounds()) { destroyRoutine = null; yield break; }
        // Reached only while still out of bounds; m_killedByPlayer stays false, so no score or
        // effects are granted.
        OnDestroy();
        destroyRoutine = null;
    }
}
