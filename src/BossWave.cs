/*
 * Runs a boss's waves, each one a child transform of this object. SpawnWave initialises and tracks
 * that child's Enemy objects, then activates the wave. Each RegisterDeath drops one enemy from the
 * list, and once the list is empty the parent Boss gets OnWaveComplete.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossWave : MonoBehaviour
{
    public List<float> waveHeights = new List<float>();

    private List<GameObject> m_currentWave = new List<GameObject>();

    public void SpawnWave(int index)
    {
        Transform wave = transform.GetChild(index);
        m_currentWave.Clear();

        foreach (Transform t in wave)
        {
            Enemy enemy = t.GetComponent<Enemy>();
            if (enemy != null)
            {
                enemy.Init();
                m_currentWave.Add(t.gameObject);
            }
        }

        wave.gameObject.SetActive(true);
    }

    public void SendMessageToWave(string message)
    {
        // Iterates over a copy, so the loop keeps working if the list changes while the messages
        // are handled.
        foreach (GameObject enemy in m_currentWave.ToArray())
        {
            enemy.SendMessage(message);
        }
    }

    public void RegisterDeath(GameObject enemy)
    {
        m_currentWave.Remove(enemy);
        CheckDeath();
    }

    public void CheckDeath()
    {
        if (m_currentWave.Count == 0)
        {
            GetComponentInParent<Boss>().SendMessage("OnWaveComplete");
        }
    }
}
