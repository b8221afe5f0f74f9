/*
 * Wraps one UI screen for UIManager. It activates or deactivates its GameObject and forwards
 * lifecycle events through SendMessage, which tolerates missing receivers, to components on the
 * same object. It also forwards them to an optional PanelAnimation. Initialize must run first,
 * because m_panel is fetched only there. If WaitBeforeUnload is set, deactivation waits for that
 * coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class Route : MonoBehaviour
{
    #region Variables
    #region Public
    public string routeName;
    public bool isInitialRoute;
    /// <summary>
    /// When set, UnLoad defers deactivation until this coroutine finishes, and it is cleared
    /// afterwards.
    /// </summary>
    public Coroutine WaitBeforeUnload;
    #endregion
    #region Private
    private bool isInitialized;
    private PanelAnimation m_panel;
    #endregion
	#endregion
    #region Methods
    #region Public
    public void Initialize()
    {
        // The guard makes repeated calls fetch the PanelAnimation only once.
        if (isInitialized) return;

        m_panel = GetComponent<PanelAnimation>();

        isInitialized = true;
    }

    public void WillBeLoaded()
    {
        if (m_panel != null)
        {
            m_panel.OnRouteWillBeLoaded();
        }
    }

    public void Load()
    {
        // Activation comes before OnRouteLoad so receivers see their object already shown.
        gameObject.SetActive(true);

        SendMessage("OnRouteLoad", SendMessageOptions.DontRequireReceiver);
    }

    public void WillBeUnLoaded()
    {
        SendMessage("OnRouteWillBeUnLoaded", SendMessageOptions.DontRequireReceiver);
    }

    public void UnLoad()
    {
        SendMessage("OnRouteUnLoad", SendMessageOptions.DontRequireReceiver);
        if (WaitBeforeUnload != null)
        {
            // The waiting coroutine runs on this still-active object, and deactivation happens
            // inside it after the wait.
            StartCoroutine(UnLoadWithWait());
            return;
        }
        gameObject.SetActive(false);
        if(m_panel != null)
        {
            m_panel.OnRouteUnLoaded();
        }
    }
    #endregion
    #region Private
    IEnumerator UnLoadWithWait()
    {
        // Yielding a Coroutine resumes only after that coroutine completes.
        yield return WaitBeforeUnload;
        WaitBeforeUnload = null;
        gameObject.SetActive(false);
        if(m_panel != null)
        {
            m_panel.OnRouteUnLoaded();
        }
    }

    public void OnGainFocus()
    {
        SendMessage("OnRouteGainFocus", SendMessageOptions.DontRequireReceiver);
    }

    public void OnLoseFocus()
    {
        SendMessage("OnRouteLoseFocus", SendMessageOptions.DontRequireReceiver);
    }
    
    public void GoToRoute(String routeName)
    {
        UIManager.GoToRoute(routeName, false);
    }

    public void GoToRouteModal(String routeName)
    {
        UIManager.GoToRoute(routeName, true);
    }
    #endregion
	#endregion
}
