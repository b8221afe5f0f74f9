/*
 * Plain data for one shot, with BulletType naming its kind; a shooter fills it in and hands it to
 * BulletsManager.
 */
using UnityEngine;

public class BulletSettings
{
    public bool isPlayers;
    public BulletType type;
    public int damage;
    public float speed;
    public float turnSpeed;
    public Vector2 direction;
    public Vector2 initPosition;
}

public enum BulletType
{
    None,
    Shot,
    Rocket
}
