/*
 * Layers optional sine and cosine oscillation onto a Rigidbody2D's velocity without overwriting
 * velocity set elsewhere, with the phase counted from the moment the component was enabled.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class EnemyExtraMovement : MonoBehaviour
{
    [BoxGroup("Sin movement")]
    public bool verticalSinMovement;
    [BoxGroup("Sin movement")][ShowIf("verticalSinMovement")]
    public float verticalAmplitude;
    [BoxGroup("Sin movement")][ShowIf("verticalSinMovement")]
    public float verticalPeriod = 1f;

    [BoxGroup("Sin movement")][Space(10)]
    public bool horizontalSinMovement;
    [BoxGroup("Sin movement")][ShowIf("horizontalSinMovement")]
    public float horizontalAmplitude;
    [BoxGroup("Sin movement")][ShowIf("horizontalSinMovement")]
    public float horizontalPeriod = 1f;

    /// <summary>
    /// The offset added on the previous step; subtracting it before adding the new one keeps only
    /// the current offset in the body's velocity.
    /// </summary>
    private Vector2 prevSinusoidal = Vector2.zero;
    private Vector2 sinusoidal = Vector2.zero;

    private Rigidbody2D m_rBody;

    private float m_startTime;

    private void Awake()
    {
        InitComponents();
    }

    void InitComponents()
    {
        m_rBody = GetComponent<Rigidbody2D>();
    }

    private void OnEnable()
    {
        m_startTime = Time.fixedTime;
    }

    void AfterFixedUpdate()
    {
        if (enabled) { 
            sinusoidal = Vector2.zero;
            if (horizontalSinMovement)
            {
                // Scaling by 1/fixedDeltaTime turns the amplitude into a per-step displacement:
                // amplitude 0.1 at fixedDeltaTime 0.02 gives a peak offset of 5 units per second.
                // Horizontal uses cosine, so it starts at full offset while vertical starts at
                // zero.
                sinusoidal.x = Mathf.Cos(Mathf.PI * 2 * horizontalPeriod * (Time.fixedTime - m_startTime)) * horizontalAmplitude * (1 / Time.fixedDeltaTime);
            }
            if (verticalSinMovement)
            {
                sinusoidal.y = Mathf.Sin(Mathf.PI * 2 * verticalPeriod * (Time.fixedTime - m_startTime)) * verticalAmplitude * (1 / Time.fixedDeltaTime);
            }


            m_rBody.velocity += (sinusoidal - prevSinusoidal);
            prevSinusoidal = sinusoidal;
        }
        
    }
}
