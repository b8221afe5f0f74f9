/*
 * Runs a stage as a coroutine that instantiates its wave prefabs in list order, optionally
 * shuffled and with one random boss wave appended. Each TimedWave holds the stage for its
 * duration; a wave without a TimedWave is treated as a boss and holds it until its bossKilled flag
 * is set. After the last wave it waits until no live enemies remain, then reports to StageManager.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

using System;
using System.Linq;

public class Stage : MonoBehaviour
{
    
    public bool randomizeWaves;
    public bool hasBoss;
    [ShowIf("hasBoss", true)]
    public List<GameObject> bossWaveList;
    
    
    private int m_waveCount;
    private GameObject m_currentWavePrefab;
    private TimedWave m_currentWave;
    private Boss m_currentBoss;
    private Coroutine stageRoutine;
    
    private int m_index;
    public List<GameObject> waveList = new List<GameObject>();

    void OnPlayerStart()
    {
        // With an empty or missing list no coroutine starts, so OnLastWaveDone is not called.
        if (waveList == null || waveList.Count == 0)
        {
            return;
        }
        
        if (randomizeWaves) Utils.List.Shuffle(waveList);
        // The boss is added after the shuffle, so it comes last in the list.
        if (hasBoss) waveList.Add(bossWaveList[UnityEngine.Random.Range(0, bossWaveList.Count)]);
        
        
        UpdateCurrentWave();

        // Stops a run already in progress before restarting from wave zero.
        if (stageRoutine != null)
        {
            try{
                StopCoroutine(stageRoutine);
            }catch(Exception ex){
                Debug.Log(ex.Message);
            }
            stageRoutine = null;

        }
        
        m_waveCount = 0;
        stageRoutine = StartCoroutine(UpdateStage());
    }
    
    void ActivateWave()
    {
        GameObject wave = Instantiate(m_currentWavePrefab, Vector3.zero, Quaternion.identity, this.transform);
        m_currentWave = wave.GetComponent<TimedWave>();
        if (m_currentWave == null) m_currentBoss = wave.GetComponent<Boss>();
        wave.SetActive(true);
    }

    void UpdateCurrentWave()
    {
        if (m_waveCount < waveList.Count)
            m_currentWavePrefab = waveList[m_waveCount];
    }

    IEnumerator UpdateStage()
    {
        while (m_waveCount < waveList.Count)
        {
            ActivateWave();

            if (m_currentWave != null)
            {
                yield return new WaitForSeconds(m_currentWave.duration);
            }
            else
            {
                yield return new WaitUntil(() => m_currentBoss.bossKilled);
            }

            m_waveCount++;
            UpdateCurrentWave();
        }

        // Enemies from the last waves may still be alive, so completion waits for
        // Enemy.liveEnemies to empty.
        yield return new WaitUntil(() => Enemy.liveEnemies.Count == 0);
        
        StageManager.SharedInstance.OnLastWaveDone();
        
        stageRoutine = null;
    }
    
    
}
