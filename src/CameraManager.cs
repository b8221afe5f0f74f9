/*
 * Shakes the camera around the position it had at Awake, driven by a stress value in 0..1 that
 * Shake raises and Update decays using unscaled time. Shake also forwards each request to
 * PostProcessManager, and Start loads speed, amplitude and falloff from DataManager.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class CameraManager : MonoBehaviour
{
    public static CameraManager SharedInstance;
	
	private float m_shakeSpeed = 10f;
	private float m_shakeAmplitude = 10f;
	private float m_shakeFalloffTime = 1f;
	
	private Vector3 m_shakeVector = Vector3.zero;

	
	private Camera m_camera;

	public Camera Camera
	{
		get { return m_camera; }
	}

    private bool stageEndShake;

    public void StageEndShake()
    {
        stageEndShake = true;
    }
    
    public void StageEndShakeStop()
    {
        stageEndShake = false;
    }
    
    private float m_stress;

    public void Shake(float stress)
    {
        // Stress adds up across calls but is capped at 1.
        m_stress = Mathf.Clamp01(m_stress + stress);
        
        PostProcessManager.SharedInstance.Shake(stress);
    }

    private Vector3 m_zeroPosition;

    private void ShakeCamera()
    {
        // Perlin noise in 0..1 is shifted to roughly -amplitude/2..amplitude/2 and scaled by
        // stress squared; with amplitude 10 and stress 0.5 the offset stays within about 1.25
        // either way.
        m_shakeVector.x = (Mathf.PerlinNoise(0, m_shakeSpeed * Time.unscaledTime)
                                    * m_shakeAmplitude - m_shakeAmplitude / 2f) * Mathf.Pow(m_stress, 2);
        m_shakeVector.y = (Mathf.PerlinNoise( m_shakeSpeed * Time.unscaledTime,0)
                                     * m_shakeAmplitude - m_shakeAmplitude / 2f) * Mathf.Pow(m_stress, 2);
    }
    
	private void Update()
	{

        if (stageEndShake)
        {
            // Holds stress at 0.5 every frame until StageEndShakeStop is called.
            m_stress = 0.5f;
        }
		if (m_stress > 0)
		{	
			
			ShakeCamera();
			
			// From stress 1 the shake reaches zero after m_shakeFalloffTime seconds, unaffected by
			// time scale.
			m_stress -= 1 / m_shakeFalloffTime * Time.unscaledDeltaTime;
		}
		else
		{
			m_shakeVector = Vector3.zero;
			
			m_stress = 0f;
		}
		
		transform.position = m_zeroPosition + m_shakeVector;
        
    }

	void Awake()
	{
		SharedInstance = this;
		
		m_zeroPosition = transform.position;

		InitComponents();
	}

	void InitComponents()
	{
		m_camera = GetComponent<Camera>();
	}

	void Start()
	{
		DataManager.SharedInstance.UpdateBounds();

		//Shake for camera
		m_shakeSpeed = DataManager.SharedInstance.CameraShakeSpeed;
			
		m_shakeAmplitude = DataManager.SharedInstance.CameraShakeAmplitude;
			
		m_shakeFalloffTime = DataManager.SharedInstance.CameraShakeFalloffTime;
	}
}
