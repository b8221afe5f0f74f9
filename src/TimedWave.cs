/*
 * Spawns a wave whose enemies are placed as children in the editor, using each child's height
 * above the top of the screen as its spawn time. OnEnable hides the children and turns heights
 * into times; Start begins the clock after delay; Update then activates each child whose time has
 * come, moves it to just above the screen and drops it from the pending list.
 */
using System.Collections.Generic;
using UnityEngine;


public class TimedWave : MonoBehaviour
{
    public static float TimeStep = 2f;
    
    public EnemyObjects objects;
    public float delay;
    public float endDelay;

    private float lastTime = 0f;
    

    private Vector3 m_basePoint;
    private float m_startTime;
    private bool m_isPlaying;
    
    
    private List<TimeObject> m_waveObjects = new List<TimeObject>();
    
    private int m_counter;
    private bool toRemove;
    private TimeObject m_current;

    public float duration
    {
        // Stage waits this long before the next wave: the time of the highest child plus endDelay.
        get { return lastTime + endDelay; }
    }
    

    
    void OnEnable()
    {
        m_basePoint = Camera.main.ViewportToWorldPoint(Vector3.one);
        
        foreach (Transform t in transform)
        {
            t.gameObject.SetActive(false);
            // With the screen top at y=6 and TimeStep 2, a child at y=14 gets a time of 4 seconds.
            lastTime = Mathf.Max(lastTime, (t.position.y - m_basePoint.y) / TimeStep);

            m_waveObjects.Add(new TimeObject(t.gameObject, (t.position.y - m_basePoint.y) / TimeStep));
        }
    }

    
    void Start()
    {
        m_startTime = Time.time + delay;
        m_isPlaying = true;
    }

    
    void Update()
    {
        if (!m_isPlaying) return;
        toRemove = false;
        
        for (m_counter = 0; m_counter < m_waveObjects.Count; m_counter++)
        {
            m_current = m_waveObjects[m_counter];

            // Children spawn one second before their computed time.
            if (Time.time - m_startTime >= m_current.time - 1f)
            {
                m_current.activated = true;
                
                    m_current.waveObject.transform.position =
                        new Vector3(m_current.waveObject.transform.position.x, m_basePoint.y + TimeStep, m_current.waveObject.transform.position.z);
                
                m_current.waveObject.GetComponent<Enemy>().Init();
                m_current.waveObject.SetActive(true);
                
                toRemove = true;
            }
        }

        if (toRemove)
        {
            // Removal happens after the loop so indices stay valid while iterating.
            m_waveObjects.RemoveAll(to => to.activated == true);
        }
    }
    private class TimeObject
    {
        public float time;
        public GameObject waveObject;
        public bool activated;

        public TimeObject(GameObject obj, float inTime)
        {
            time = inTime;
            waveObject = obj;
        }
    }
}
