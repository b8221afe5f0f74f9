/*
 * Serializable inspector entry pairing a route GameObject with its Route component; an Odin hook
 * labels the entry with the route's name.
 */
using System;
using UnityEngine;

[Serializable]
public class UIRoute
{
    [Sirenix.OdinInspector.OnInspectorGUI("GUIBefore", "GUIAfter")]
    public GameObject routeObject;

    [HideInInspector]
    public bool loadedAsModal = false;

    private Route m_route;

    /// <summary>
    /// Fetched from routeObject on first access and cached; null if the object has no Route.
    /// </summary>
    public Route Route
    {
        get
        {
            if (m_route == null)
            {
                m_route = routeObject.GetComponent<Route>();
            }

            return m_route;
        }
    }
    
    private void GUIBefore()
    {

    }

    private void GUIAfter()
    {
        if (routeObject != null && Route != null)
        {
            GUILayout.Label("Route name: " + Route.routeName);
        }
    }
}
