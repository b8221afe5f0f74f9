/*
 * Sets up the root UI canvas. In Start it picks the scaler match for the screen shape, hands the
 * editor-assigned route list to UIManager and initializes the routes. It then puts the canvas in
 * camera space. Routes are registered in Start rather than Awake, so they are set up after Awake
 * on objects already in the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICanvas : MonoBehaviour
{
    #region Variables
    
    #region Public
    /// <summary> The set of Routes that make up this canvas. Assigned via the editor. </summary>
    public List<UIRoute> routes = new List<UIRoute>();    
    #endregion

    #region Private
    private Canvas m_canvas;
    private CanvasScaler m_scaler;
    #endregion
    #endregion
    
    #region Methods
    #region Unity Functions
    
    private void Awake()
    {
        InitComponents();
    }

    private void InitComponents()
    {
        m_canvas = GetComponent<Canvas>();
        m_scaler = GetComponent<CanvasScaler>();
    }

    private void Start()
    {
        if (DataManager.SharedInstance.IsRectangularScreen())
        {
            // A match of 1 scales the UI by screen height, 0 by screen width.
            m_scaler.matchWidthOrHeight = 1f;
        }
        else
        {
            m_scaler.matchWidthOrHeight = 0f;
        }
        UIManager.UpdateRoutes(routes);
        UIManager.InitializeRoutes();
        
        UpdateCanvasCamera(false);
    }
    
    #endregion
	#region Public
    /// <summary>
    /// For play the canvas draws as an overlay with no camera; otherwise it renders through
    /// Camera.main, which must exist at that point.
    /// </summary>
    public void UpdateCanvasCamera(bool isPlay = false)
    {
        if (!isPlay)
        {
            m_canvas.worldCamera = Camera.main;
            m_canvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
        else
        {
            m_canvas.worldCamera = null;
            m_canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }
    }
	#endregion
    #endregion
}
