/*
 * Drives screen navigation for a UI built from routes. A persistent singleton keeps the route list
 * in static fields and tracks three routes: the current one, the last one (the route covered by a
 * modal or the one just left) and a pending next one. Callers supply routes with UpdateRoutes,
 * call InitializeRoutes, then navigate by object or by case-insensitive name. The entry points
 * validate the request, set the pending route and the transitioning flag, and start
 * TransitionRoutes, which makes the load, unload and focus calls. A modal covers the current route
 * without unloading it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIManager : MonoBehaviour
{
    public static UIManager SharedInstance;

    /// <summary>
    /// Looks up the component on every access, so SharedInstance must already be set by Awake.
    /// </summary>
    public static UICanvas UICanvas => SharedInstance.GetComponentInChildren<UICanvas>();

    private static UIRoute m_lastRoute;
    private static UIRoute m_currentRoute;
    private static UIRoute m_nextRoute;
    private static List<UIRoute> m_routes;
    /// <summary>
    /// Set while a transition is pending; navigation requests are ignored until TransitionRoutes
    /// clears it.
    /// </summary>
    private static bool m_routeTransitioning;

    private void Awake()
    {
        // A second manager destroys itself, so the first instance and the static state it drives
        // survive scene loads.
        if (SharedInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        SharedInstance = this;
        DontDestroyOnLoad(gameObject);
    }
    
    public static void UpdateRoutes(List<UIRoute> routes)
    {
        m_routes = routes;
    }

    public static UIRoute GetRouteByName(string name)
    {
        // Compares lowercased names, so "Menu" matches "menu". Returns the first match, or null if
        // there is none, which the GoToRoute overloads log as an error.
        return m_routes.FirstOrDefault(r => r.Route.routeName.ToLower() == name.ToLower());
    }

    private static UIRoute GetInitialRoute()
    {
        // Falls back to the first route in the list when none is flagged, and to null when the
        // list is empty.
        var r = m_routes.FirstOrDefault(x => x.Route.isInitialRoute);
        if (r == null)
        {
            r = m_routes.FirstOrDefault();
        }
        return r;
    }

    private IEnumerator TransitionRoutes(bool modal = false)
    {
        if (modal)
        {
            // A modal opened over a modal unloads and replaces the old modal, while m_lastRoute
            // keeps the non-modal route beneath both.
            if (m_currentRoute.loadedAsModal)
            {
                m_currentRoute.Route.WillBeUnLoaded();
                m_currentRoute.Route.UnLoad();
                m_currentRoute = m_nextRoute;
                m_nextRoute.Route.WillBeLoaded();
                m_nextRoute.Route.Load();
                m_nextRoute.loadedAsModal = true;
                m_nextRoute = null;
                m_routeTransitioning = false;
            }
            else
            {
                // On the first modal, the current route only loses focus and stays loaded, and
                // m_lastRoute keeps it for the return.
                m_lastRoute = m_currentRoute;
                m_currentRoute.Route.OnLoseFocus();
                m_currentRoute = m_nextRoute;
                m_nextRoute.Route.WillBeLoaded();
                m_nextRoute.Route.Load();
                m_nextRoute.loadedAsModal = true;
                m_nextRoute = null;
                m_routeTransitioning = false;
            }
        }
        else
        {
            if (m_currentRoute.loadedAsModal)
            {
                // Going back to the route under the modal unloads the modal and restores focus,
                // without calling Load again.
                if (m_nextRoute.Route.routeName.ToLower() == m_lastRoute.Route.routeName.ToLower())
                {
                    m_nextRoute = null;
                    m_currentRoute.Route.WillBeUnLoaded();
                    m_currentRoute.Route.UnLoad();
                    m_currentRoute = m_lastRoute;
                    m_lastRoute.Route.OnGainFocus();
                    m_lastRoute.loadedAsModal = false;
                    m_lastRoute = null;
                    m_routeTransitioning = false;
                }
                else
                {
                    // Going anywhere else unloads both the covered route and the modal before
                    // loading the target.
                    m_lastRoute.Route.WillBeUnLoaded();
                    m_lastRoute.Route.UnLoad();
                    m_lastRoute = null;
                    m_currentRoute.Route.WillBeUnLoaded();
                    m_currentRoute.Route.UnLoad();
                    m_currentRoute = m_nextRoute;
                    m_nextRoute.Route.WillBeLoaded();
                    m_nextRoute.Route.Load();
                    m_nextRoute.loadedAsModal = false;
                    m_nextRoute = null;
                    m_routeTransitioning = false;
                }
            }
            else
            {
                m_lastRoute = m_currentRoute;
                m_currentRoute.Route.WillBeUnLoaded();
                m_currentRoute.Route.UnLoad();
                m_currentRoute = m_nextRoute;
                m_nextRoute.Route.WillBeLoaded();
                m_nextRoute.Route.Load();
                m_nextRoute.loadedAsModal = false;
                m_nextRoute = null;
                m_routeTransitioning = false;
            }
        }

        // Nothing yields before this point, so the whole transition runs inside StartCoroutine and
        // is finished when that call returns.
        yield break;
    }

    public static Route LastRoute
    {
        get
        {
            if (m_lastRoute != null)
            {
                return m_lastRoute.Route;
            }

            return null;
        }
    }

    public static Route CurrentRoute
    {

        get
        {
            if (m_currentRoute != null)
            {
                return m_currentRoute.Route;
            }

            return null;
        }
    }

    public static Coroutine GoToRoute(UIRoute route)
    {
        if (m_routeTransitioning)
        {
            return null;
        }

        if (route != null)
        {
            // Initialize runs on every non-null request, even when the route is already current.
            route.Route.Initialize();
            // The first navigation loads the route at once, without a coroutine, and returns null.
            if (m_currentRoute == null)
            {
                m_currentRoute = route;
                route.Route.WillBeLoaded();
                route.Route.Load();
                return null;
            }

            if (m_currentRoute == route)
            {
                return null;
            }

            m_nextRoute = route;
            m_routeTransitioning = true;
            return SharedInstance.StartCoroutine(SharedInstance.TransitionRoutes());
        }

        Debug.LogError("Route you are trying to access is null!");

        return null;
    }

    public static Coroutine GoToRouteModal(UIRoute route)
    {
        if (m_routeTransitioning)
        {
            return null;
        }

        if (route != null)
        {
            route.Route.Initialize();
            if (m_currentRoute == null)
            {
                // A modal needs an existing route to cover and later return to.
                Debug.LogError("There is no current route, can't load modal!");
                return null;
            }

            if (m_currentRoute == route)
            {
                return null;
            }

            m_nextRoute = route;
            m_routeTransitioning = true;
            return SharedInstance.StartCoroutine(SharedInstance.TransitionRoutes(true));
        }

        Debug.LogError("Route you are trying to access is null!");

        return null;
    }

    public static Coroutine GoToRoute(string route, bool modal = false)
    {
        if (modal)
        {
            // An unknown name resolves to null, and the overloads log it as an error.
            return GoToRouteModal(GetRouteByName(route));
        }
        else
        {
            return GoToRoute(GetRouteByName(route));
        }
    }

    public static void InitializeRoutes()
    {
        foreach (var v in m_routes)
        {
            // Every route's object is hidden first, so only routes loaded afterwards are shown.
            v.routeObject.SetActive(false);
        }

        // When no route is current yet, GoToRoute loads this initial route directly, and the route
        // also stays in m_lastRoute.
        m_lastRoute = GetInitialRoute();
        UIManager.GoToRoute(m_lastRoute);
    }
}
