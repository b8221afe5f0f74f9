/*
 * A falling pickup. Each time it is enabled it gets a downward speed drawn from DataManager's
 * pickupSpeed range (x to y) and a timer that destroys it after pickupLifetime seconds. Touching
 * the player heals them by one and removes the pickup.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Pickup : MonoBehaviour
{
    private Rigidbody2D m_rBody;

    private void Awake()
    {
        m_rBody = GetComponent<Rigidbody2D>();
    }

    private void OnEnable()
    {
        m_rBody.velocity = Vector2.down * Random.Range(DataManager.SharedInstance.pickupSpeed.x, DataManager.SharedInstance.pickupSpeed.y);
        StartCoroutine(DestroyAfter(DataManager.SharedInstance.pickupLifetime));
    }

    private IEnumerator DestroyAfter(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        PlayerMovement player = other.gameObject.GetComponent<PlayerMovement>();
        if (player != null)
        {
            player.Heal(1);
            Destroy(gameObject);
        }
    }
}
