/*
 * Drives the death screen. When its route loads, it refreshes the score counter and highscore. It
 * then shows the continue block with the remaining continues, or the game-over block when none are
 * left. Buttons call into StageManager, SoundManager and UIManager. The continue button needs
 * remaining continues and a one-shot flag, and that flag stays set until the next route load.
 */
using System;
using DG.Tweening;
using UnityEngine;
using TMPro;

public class DeathPanel : MonoBehaviour
{
	#region Variables
	#region Public
	// UI
	public TextMeshProUGUI currentScoreText;
	public TextMeshProUGUI highscoreText;
	public TextMeshProUGUI continueNumberText;
	[Space(10)]
	public GameObject continueObject;
	public GameObject gameOverObject;
		
	#endregion
	#region Private

	/// <summary>
	/// Set on the first accepted continue tap and cleared only in OnRouteLoad, so further taps
	/// before the panel loads again do nothing.
	/// </summary>
	private bool onContinueClick;
	
	#endregion
	#endregion
	#region Methods
	#region Public

	public void OnLeaderboard()
	{
		SoundManager.SharedInstance.PlaySFX("UIBeep");
		StageManager.SharedInstance.OpenLeaderboard();
	}
	
	#endregion
	#region Private
	/// <summary>
	/// Named to match the message Route.Load sends through SendMessage; each load resets the
	/// continue guard before the display is refreshed.
	/// </summary>
	private void OnRouteLoad()
	{
		StageManager.SharedInstance.UpdateScoreCounter();
		onContinueClick = false;
		UpdateContinueNumber();
		UpdateHighscore();
	}

	private void UpdateContinueNumber()
	{
		// At zero continues the game-over object replaces the continue object; with 2 continues
		// the continue block shows and its text reads "2".
		if (StageManager.SharedInstance.GetCurrentGameState().continues > 0)
		{
			continueObject.SetActive(true);
			gameOverObject.SetActive(false);
			
			continueNumberText.text = StageManager.SharedInstance.GetCurrentGameState().continues.ToString();
		}
		else
		{
			continueObject.SetActive(false);
			gameOverObject.SetActive(true);
		}
	}

	public void OnSettings()
	{
		SoundManager.SharedInstance.PlaySFX("UIBeep");
		UIManager.GoToRoute("Settings", true);
	}

	public void OnContinue()
	{
		if (StageManager.SharedInstance.GetCurrentGameState().continues > 0 && !onContinueClick)
		{
			onContinueClick = true;
			// ContinueGame runs only from the ad callback passed to ShowAd, not directly from the
			// tap.
			StageManager.SharedInstance.ShowAd(() =>
			{
				StageManager.SharedInstance.ContinueGame();
			});
		}
		
	}

	public void OnRestart()
	{
		StageManager.SharedInstance.RestartGame();
	}

	public void UpdateScore(int amount)
	{
		// The shared format string from DataManager must hold a {0} placeholder for amount.
		currentScoreText.text = String.Format(DataManager.SharedInstance.scoreTextFormat ,amount);
	}

	public void OnExitButton()
	{
		SoundManager.SharedInstance.PlaySFX("UIBeep");
		StageManager.SharedInstance.ExitGame();
	}

	private void UpdateHighscore()
	{
		highscoreText.text = String.Format(DataManager.SharedInstance.scoreTextFormat, DataManager.SharedInstance.GetHighscore());
	}
	#endregion
	#endregion
}
