/*
 * Serializable per-enemy configuration edited through Odin Inspector, covering movement, shooting,
 * scoring and death behaviour, with attributes that hide fields irrelevant to the chosen
 * EnemyType, bullet type or toggles, and inline buttons that snap direction vectors to a single
 * axis.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[Serializable]
public class EnemySettings
{
    public EnemyType type;

    /// <summary>
    /// BossTurret enemies hide this and the movement fields; only the inspector display changes,
    /// and the values stay serialized.
    /// </summary>
    [HideIf("type", EnemyType.BossTurret)]
    public bool invincible;
    /// <summary>
    /// Hidden once invincible is ticked, so an invincible enemy keeps whatever health value was
    /// last entered.
    /// </summary>
    [HideIf("invincible")]
    public int health;
    public BulletType bulletType;
    [HideIf("bulletType", BulletType.None)]
    public float shotsPerSecond;
    [HideIf("bulletType", BulletType.None)]
    public int bulletDamage;
    /// <summary>
    /// Stacked HideIf attributes hide the fixed shooting direction both when shots track the player
    /// and when the enemy has no bullets; each L/D/R/U button calls the matching ShootDirection
    /// method below.
    /// </summary>
    [HideIf("shotTrackPlayer")]
    [HideIf("bulletType", BulletType.None)] [InlineButton("ShootDirectionLeft", "L")][InlineButton("ShootDirectionDown", "D")][InlineButton("ShootDirectionRight", "R")][InlineButton("ShootDirectionUp", "U")]
    public Vector2 shootDirection = Vector2.down;
    [HideIf("bulletType", BulletType.None)]
    public float bulletSpeed = 6f;
    [ShowIf("bulletType", BulletType.Rocket)]
    public float rocketTurnSpeed = 3f;
    [HideIf("bulletType", BulletType.None)]
    public bool shotTrackPlayer;

    [Space(10)]
    [HideIf("type", EnemyType.BossTurret)]
    public float speed = 20f;
    [HideIf("type", EnemyType.BossTurret)]
    public bool overrideStartPosition;
    [ShowIf("overrideStartPosition")]
    [HideIf("type", EnemyType.BossTurret)]
    public Vector2 startPosition = Vector2.zero;
    [HideIf("type", EnemyType.BossTurret)]
    [Tooltip("Rotate enemy so it will face the direction of movement")]
    public bool rotateToDirection;

    /// <summary>
    /// Shown only for EnemyType.Move; the buttons set it to a unit vector along one axis.
    /// </summary>
    [ShowIf("type", EnemyType.Move )] [InlineButton("DirectionLeft", "L")][InlineButton("DirectionDown", "D")][InlineButton("DirectionRight", "R")][InlineButton("DirectionUp", "U")]
    public Vector2 direction = Vector2.down;

    [ShowIf("type", EnemyType.Turret)]
    public Vector2 targetPosition;

    [ShowIf("type", EnemyType.Follow)]
    public Vector2 playerDistance;

    public bool useCustomShotPositions;
    [ShowIf("useCustomShotPositions")]
    public List<Vector3> customShotPositions;


    [Tooltip("Score amount is multiplied with health value")]
    public int scoreAmount = 100;
    public float pickupChance = 0.1f;
    [Tooltip("Will use default set in DataManager if null")]
    public GameObject deathEffectPrefab;
    [Tooltip("Last stand is an effect triggered on death")]
    public bool hasLastStand;
    [ShowIf("hasLastStand")]
    public LastStandType lastStand;
    [ShowIf("lastStand", LastStandType.BulletExplosion)]
    public int lastStandBulletAmount = 10;
    [ShowIf("lastStand", LastStandType.BulletExplosion)]
    public float lastStandBulletSpeed = 4f;


    /// <summary>
    /// Targets of the inline buttons on direction; Odin finds them by the method name given in each
    /// attribute, so renaming one breaks its button.
    /// </summary>
    void DirectionUp()
    {
        this.direction = Vector2.up;
    }
    void DirectionLeft()
    {
        this.direction = Vector2.left;
    }
    void DirectionRight()
    {
        this.direction = Vector2.right;
    }
    void DirectionDown()
    {
        this.direction = Vector2.down;
    }

    void ShootDirectionUp()
    {
        this.shootDirection = Vector2.up;
    }
    void ShootDirectionLeft()
    {
        this.shootDirection = Vector2.left;
    }
    void ShootDirectionRight()
    {
        this.shootDirection = Vector2.right;
    }
    void ShootDirectionDown()
    {
        this.shootDirection = Vector2.down;
    }
}

/// <summary>
/// These values drive the ShowIf and HideIf conditions above, for example BossTurret hides speed
/// and start position, while Turret shows targetPosition.
/// </summary>
public enum EnemyType
{
    Move,
    Turret,
    Follow,
    BossTurret
}

/// <summary>
/// BulletExplosion shows the last-stand bullet amount and speed fields; ClearScreen shows neither.
/// </summary>
public enum LastStandType
{
    BulletExplosion,
    ClearScreen
}
