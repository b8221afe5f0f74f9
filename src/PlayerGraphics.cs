/*
 * Shows the player's death and return. The OnPlayerDeath message hides the sprite, spawns the
 * death effect and sets DeathAnimationDone once slowDownDuration seconds have passed.
 * OnPlayerPrepareContinue clears that flag and shows the sprite again.
 */
using System.Collections;
using UnityEngine;

public class PlayerGraphics : MonoBehaviour
{
    public static PlayerGraphics SharedInstance;

    public float slowDownDuration = 1f;
    [HideInInspector] public bool DeathAnimationDone;

    private SpriteRenderer m_renderer;

    private void Awake()
    {
        SharedInstance = this;
        m_renderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void OnPlayerDeath()
    {
        m_renderer.enabled = false;
        Instantiate(DataManager.SharedInstance.defaultDeathEffectPrefab, transform.position, Quaternion.identity);
        StartCoroutine(DeathAnimation());
    }

    private IEnumerator DeathAnimation()
    {
        // Waits in real time, so the wait still ends when the time scale is slowed or set to zero.
        yield return new WaitForSecondsRealtime(slowDownDuration);
        DeathAnimationDone = true;
    }

    private void OnPlayerPrepareContinue()
    {
        DeathAnimationDone = false;
        m_renderer.enabled = true;
    }
}
