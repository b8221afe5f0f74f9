/*
 * Shows the score on the play screen, counting the displayed number up toward the latest score and
 * pulsing the score's parent element on each change. UpdateScore sets the target and the stress
 * value; Update turns stress into a scale offset, lets it fade and advances the count every frame.
 * Escape opens the settings while play is enabled.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PlayPanel : MonoBehaviour
{
	#region Variables
	#region Public

	public TextMeshProUGUI scoreText;
	
	#endregion
	#region Private

	private RectTransform m_scoreTransform;
	private Vector3 m_scoreScale;
	private int m_lastAmount;
	private int m_currentAmount;
	private int m_targetAmount;
	// 0 - 1
	private float m_stress;
	#endregion
	#endregion
	#region Unity Functions

	private void Awake()
	{
		m_scoreTransform = scoreText.transform.parent.GetComponent<RectTransform>();
		m_scoreScale = m_scoreTransform.localScale;
	}

	private void OnEnable()
	{
		m_stress = 0f;
		m_lastAmount = 0;
		m_currentAmount = 0;
		UpdateScore(0);
	}

	#endregion
	#region Methods
	#region Public
	public void OnSettingsButton()
	{
		SoundManager.SharedInstance.PlaySFX("UIBeep");
		StageManager.SharedInstance.GoToSettingsOnPlay();
	}

	/// <summary>
	/// A nonzero amount only sets the target and restarts the pulse, and Update counts toward it.
	/// Zero is written at once and resets the counters, because Update only counts upward.
	/// </summary>
	public void UpdateScore(int amount)
	{
		m_targetAmount = amount;
		
		if (amount != 0)
		{
			m_stress = 1f;
		}
		else
		{
			scoreText.text = String.Format(DataManager.SharedInstance.scoreTextFormat ,m_targetAmount);
			m_currentAmount = amount;
			m_lastAmount = amount;
		}
	}
	#endregion
	#region Private

	private void Update()
	{
		m_scoreTransform.localScale = m_scoreScale + Vector3.one * m_stress * DataManager.SharedInstance.ScoreJumpAmplitude;
		// Stress falls linearly in unscaled time: with ScoreJumpDecayTime 0.5 it drops by 2 per
		// second, from 1 to 0 in half a second.
		m_stress -= 1f / DataManager.SharedInstance.ScoreJumpDecayTime * Time.unscaledDeltaTime;
		m_stress = Mathf.Clamp01(m_stress);

		if (m_currentAmount < m_targetAmount)
		{
			// Closes a fraction of the gap each frame, rounded up so the count keeps moving: speed
			// 0.1 from 0 toward 50 gives 5, then ceil(4.5)=5 for 10, then 4 for 14.
			m_currentAmount += Mathf.CeilToInt((m_targetAmount - m_currentAmount) * DataManager.SharedInstance.ScoreCountSpeed);
		}

		if (m_lastAmount != m_currentAmount)
		{
			scoreText.text = String.Format(DataManager.SharedInstance.scoreTextFormat ,m_currentAmount);
		}

		m_lastAmount = m_currentAmount;

		if (StageManager.SharedInstance.playEnabled)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnSettingsButton();
			}
		}
	}
	#endregion
	#endregion
}
