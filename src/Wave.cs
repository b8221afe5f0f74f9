/*
 * Plays a wave as a timed sequence of phases, each a group of objects switched on after a delay.
 * Enabling the Wave hides every phase object and rewinds to the first phase. It then restarts a
 * coroutine that waits each phase's startDelay, activates the phase, and waits its duration before
 * moving on. These waits use scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;


[System.Serializable]
public class WavePhase
{
    public float startDelay;

    public float duration;

    [OnValueChanged("UpdatePhaseObjects")]
    public GameObject phaseParentObject;
    /// <summary>
    /// Rebuilds phaseObjects from the direct children of phaseParentObject, in hierarchy order,
    /// when the field changes or the button is pressed. Clearing the field empties the list.
    /// </summary>
    [Sirenix.OdinInspector.Button]
    void UpdatePhaseObjects()
    {
        if (phaseParentObject != null)
        {
            phaseObjects.Clear();
         
            foreach (Transform go in phaseParentObject.transform)
            {
                phaseObjects.Add(go.gameObject);
            }
        }

        if (phaseParentObject == null)
        {
            phaseObjects.Clear();
        }
    }

    [HideInInspector]
    public bool isActive;
    
    public List<GameObject> phaseObjects = new List<GameObject>();

}

public class Wave : MonoBehaviour
{

    

    public List<WavePhase> wavePhases = new List<WavePhase>();
    
    public float duration
    {
        get
        {
            // Phases (1, 4) and (0.5, 3) give 8.5 seconds, and an empty list gives 0.
            return wavePhases.Sum(p => p.startDelay + p.duration);
        }
    }
    
    
    
    private WavePhase m_currentPhase;
    private int m_index;
    private Coroutine waveRoutine;
    
    private int m_counter;
    private GameObject m_phaseObject;
    private Enemy m_phaseEnemy;

    private void ClearPhases()
    {
        foreach (WavePhase phase in wavePhases)
        {
            foreach (GameObject go in phase.phaseObjects)
            {
                go.SetActive(false);
            }
            phase.isActive = false;
        }
    }
    void OnEnable()
    {
        // With no phases, nothing is hidden and no coroutine starts.
        if (wavePhases == null || wavePhases.Count == 0)
        {
            return;
        }
        
        ClearPhases();
        
        
        m_index = 0;
        UpdateCurrentPhase(m_index);

        if (waveRoutine != null)
        {
            try{
                StopCoroutine(waveRoutine);
            }catch(System.Exception ex){
                Debug.Log(ex.Message);
            }
            waveRoutine = null;
        }
        
        waveRoutine = StartCoroutine(UpdateWave());
    }

    void ActivatePhase(WavePhase phase)
    {
        for (m_counter = 0; m_counter < phase.phaseObjects.Count; m_counter++)
        {
            m_phaseObject = phase.phaseObjects[m_counter];
            m_phaseEnemy = m_phaseObject.GetComponent<Enemy>();
            
            // Objects without an Enemy component are just activated.
            if (m_phaseEnemy != null)
            {
                m_phaseEnemy.Init();
            }
            m_phaseObject.SetActive(true);
        }
        
        // The loop fields are cleared so they keep no reference to the last object.
        m_phaseObject = null;
        m_phaseEnemy = null;

        phase.isActive = true;
    }
    
    void UpdateCurrentPhase(int index)
    {
        if (index < wavePhases.Count)
            m_currentPhase = wavePhases[index];
        else m_currentPhase = null;
    }

    IEnumerator UpdateWave()
    {
        while (m_index < wavePhases.Count)
        {
            // ClearPhases resets every flag on enable, so each phase waits its startDelay. A phase
            // that is already active goes straight to its duration.
            if (!m_currentPhase.isActive)
            {
                yield return new WaitForSeconds(m_currentPhase.startDelay);

                ActivatePhase(m_currentPhase);
            }

            yield return new WaitForSeconds(m_currentPhase.duration);

            m_index++;
            UpdateCurrentPhase(m_index);
        }
        
        waveRoutine = null;
    }
    
    
    
    
    
}
