/*
 * Drives two post-processing volumes. The shake volume's weight follows a stress value that Shake
 * raises and Update decays. The override volume is tweened between 0 and 1 by SetFingerUp and
 * SetFingerDown. Tuning values come from DataManager in Start, and all timing uses unscaled time.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

using DG.Tweening;

public class PostProcessManager : MonoBehaviour
{
    public static PostProcessManager SharedInstance;

    public PostProcessVolume m_overrideVolume;
    public PostProcessVolume m_shakeVolume;
    
    private float m_stress;
    private float m_shakeFalloffTime = 1f;

    private bool m_useQuadratic;
    
    private Tween m_weight;
    
    void Awake()
    {
        SharedInstance = this;

        m_overrideVolume.weight = 0f;
        
        
    }

    void Start()
    {
        m_shakeFalloffTime = DataManager.SharedInstance.PostProcessShakeFalloffTime;
        m_useQuadratic = DataManager.SharedInstance.PostProcessShakeQuadratic;
    }
    
    public void Shake(float stress)
    {
        // Hits accumulate, but stress never exceeds 1.
        m_stress = Mathf.Clamp01(m_stress + stress);
    }

    void Update()
    {
        
        if (!StageManager.SharedInstance.playEnabled)
        {
            // While play is disabled, any pending finger tween is stopped and the override weight
            // stays where it was.
            if(m_weight != null)m_weight.Kill();
        }
        
        
        if (m_stress > 0)
        {
            if (m_useQuadratic)
            {
                // Stress 0.5 gives weight 0.25 in quadratic mode and 0.5 in linear mode.
                m_shakeVolume.weight = Mathf.Pow(m_stress, 2);
            }
            else
            {
                m_shakeVolume.weight = m_stress;
            }
            
            // Linear decay: from full stress with a falloff time of 1.3, the shake reaches zero
            // after 1.3 unscaled seconds.
            m_stress -= 1 / m_shakeFalloffTime * Time.unscaledDeltaTime;
        }
        else
        {
            m_shakeVolume.weight = 0f;
            m_stress = 0f;
        }

    }


    public void SetFingerUp(bool instant = false)
    {

        // Only one override tween runs at a time. SetUpdate(true) below makes its delay and
        // duration ignore Time.timeScale.
        if(m_weight != null)m_weight.Kill();

        if (instant)
        {
            m_overrideVolume.weight = 1f;
            return;
        }

        m_weight = DOTween.To(() => m_overrideVolume.weight, x => m_overrideVolume.weight = x, 1f, DataManager.SharedInstance.fingerUpPPDuration).SetDelay(DataManager.SharedInstance.fingerUpPPDelay).SetEase(DataManager.SharedInstance.fingerUpPPEase).SetUpdate(true)
            .OnComplete(() =>
            {
                m_weight = null;
            });
    }

    public void SetFingerDown(bool instant = false)
    {
        
        if(m_weight != null)m_weight.Kill();

        if (instant)
        {
            m_overrideVolume.weight = 0f;
            return;
        }

        m_weight = DOTween.To(() => m_overrideVolume.weight, x => m_overrideVolume.weight = x, 0f, DataManager.SharedInstance.fingerDownPPDuration).SetDelay(DataManager.SharedInstance.fingerDownPPDelay).SetEase(DataManager.SharedInstance.fingerDownPPEase).SetUpdate(true)
            .OnComplete(() =>
            {
                m_weight = null;
            });
    }
}
