/*
 * Waits on the ready screen for a tap or a three-second realtime timeout, whichever comes first,
 * then asks StageManager to start the stage. Taps count only after minTimeToExit seconds since
 * enable. StartStage clears the tap flag and stops the timer, so the tap path and the timer path
 * do not both fire.
 */
using System.Collections;
using UnityEngine;

public class ReadyPanel : MonoBehaviour
{
	#region Variables
	#region Public

	public float minTimeToExit = 1f;
	
	#endregion

	#region Private

	private float m_startTime;
	private bool checkForTap;
	
	private Coroutine m_timer;
	
	#endregion
	#endregion
	#region Methods
	#region Unity Functions

	private void OnEnable()
	{
		// Stopping any earlier timer keeps a re-enable from leaving two timers running.
		if (m_timer != null)
		{
			StopCoroutine(m_timer);
			m_timer = null;
		}
		
		m_timer = StartCoroutine(Timer());
		m_startTime = Time.unscaledTime;
		checkForTap = true;
	}

	private void Update()
	{
		if (checkForTap)
		{
			// GetMouseButton also accepts a press held since before the panel appeared, once the
			// delay has passed.
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
			{
				if (Time.unscaledTime > m_startTime + minTimeToExit)
				{
					StartStage();
				}
			}
		}
	}

	#endregion
	
	#region Public

	public void StartStage()
	{
		checkForTap = false;
		
		if (m_timer != null)
		{
			StopCoroutine(m_timer);
			m_timer = null;
		}
		
		StageManager.SharedInstance.StartStage();
	}
	
	#endregion

	#region Coroutines

	private IEnumerator Timer()
	{
		yield return new WaitForSecondsRealtime(3f);
		
		StartStage();

	}
	
	#endregion
	#endregion
}
