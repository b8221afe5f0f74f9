/*
 * Runs the settings screen, which can open from the main menu, from a dead player, or otherwise.
 * OnRouteLoad checks UIManager.LastRoute and StageManager.isPlayerDead to pick the back or
 * continue button and to decide where continue and exit lead. Escape triggers the same action as
 * the continue button. It also refreshes the score and highscore text and opens external policy
 * pages.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

public class SettingsPanel : MonoBehaviour
{
	#region Variables
	#region Public
	// UI
	public TextMeshProUGUI currentScoreText;
	public TextMeshProUGUI highscoreText;
	[Space(10)]
	public GameObject continueButton;
	public GameObject backButton;
		
	#endregion
	#region Private

	/// <summary>
	/// OnRouteLoad sets at most one of these; both false means the screen came from neither the
	/// main menu nor a dead player.
	/// </summary>
	private bool m_fromMainMenu;
	private bool m_fromDeath;
	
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
	private void OnRouteLoad()
	{
		// The score text is reset to 0 before UpdateScoreCounter is asked to refresh the counter.
		UpdateScore(0);
		StageManager.SharedInstance.UpdateScoreCounter();
		UpdateHighscore();
		// The main menu check is tested before the dead-player check, so opening from the menu
		// always returns there.
		if (UIManager.LastRoute.name == "MainMenu")
		{
			m_fromMainMenu = true;
			m_fromDeath = false;
			backButton.SetActive(true);
			continueButton.SetActive(false);
		}
		else if (StageManager.SharedInstance.isPlayerDead)
		{
			m_fromMainMenu = false;
			m_fromDeath = true;
			backButton.SetActive(true);
			continueButton.SetActive(false);
		}
		else
		{
			m_fromDeath = false;
			m_fromMainMenu = false;
			backButton.SetActive(false);
			continueButton.SetActive(true);
		}
	}

	public void OnContinueButton()
	{
		SoundManager.SharedInstance.PlaySFX("UIBeep");
		if (m_fromMainMenu)
		{
			UIManager.GoToRoute("MainMenu", false);
		}
		else if (m_fromDeath)
		{
			// Death is reopened with the modal flag set, matching how DeathPanel routes into
			// Settings.
			UIManager.GoToRoute("Death", true);
		}
		else
		{
			StageManager.SharedInstance.GoToPlayOnSetttings();
		}
	}

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnContinueButton();
		}
	}

	public void UpdateScore(int amount)
	{
		currentScoreText.text = string.Format(DataManager.SharedInstance.scoreTextFormat,amount);
	}

	private void UpdateHighscore()
	{
		highscoreText.text = string.Format(DataManager.SharedInstance.scoreTextFormat, DataManager.SharedInstance.GetHighscore());
	}
	
	public void OnExitButton()
	{
		SoundManager.SharedInstance.PlaySFX("UIBeep");
		// From the main menu, exit only returns to it; otherwise StageManager.ExitGame is called.
		if (m_fromMainMenu)
		{
			UIManager.GoToRoute("MainMenu", false);
			return;
		}
		StageManager.SharedInstance.ExitGame();
	}

	public void OnPrivacy()
	{
		Application.OpenURL("https://gamestudio.example/2042/privacy_policy.html");
	}

	public void OnTos()
	{
		Application.OpenURL("https://gamestudio.example/2042/terms_and_conditions.html");
	}

	#endregion
	#endregion
}
