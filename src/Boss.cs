/*
 * Steps a boss through the waves of its child BossWave: each wave is spawned, the boss tweens down
 * by that wave's height, and OnWaveComplete starts the next wave or, after the last, sets
 * bossKilled.
 */
using UnityEngine;
using DG.Tweening;

public class Boss : MonoBehaviour
{
    public bool speedBased;
    public Ease ease = DOTween.defaultEaseType;
    public float duration = 5;

    [HideInInspector] public bool bossKilled;

    private BossWave m_bossWave;
    private Vector3 m_basePoint;

    private int m_waveCount;
    private int m_currentWave;

    void Start()
    {
        // Viewport (1,1,1) maps to the camera's top-right corner; only its y is used, which puts
        // the boss at the top edge of the view.
        m_basePoint = Camera.main.ViewportToWorldPoint(Vector3.one);
        transform.position = new Vector3(transform.position.x, m_basePoint.y, transform.position.z);
        m_bossWave = GetComponentInChildren<BossWave>();
        m_waveCount = m_bossWave.waveHeights.Count;
        Init();
    }

    public void Init()
    {
        InitNextWave();      
    }

    void InitNextWave()
    {
        float step = m_bossWave.waveHeights[m_currentWave];
        m_bossWave.SpawnWave(m_currentWave);
        m_bossWave.SendMessageToWave("OnBossWaveSpawn");
        transform.DOMoveY(-step, duration).SetRelative().SetEase(ease).SetSpeedBased(speedBased).OnComplete(() =>
        {
            m_bossWave.SendMessageToWave("OnBossWaveReady");
            m_bossWave.CheckDeath();
        });
        // The index advances as soon as the tween starts, so OnWaveComplete compares the count of
        // waves already begun against the total.
        m_currentWave++;
    }

    void OnWaveComplete()
    {
        if (m_currentWave < m_waveCount)
        {
            InitNextWave();
        }else
        {
            bossKilled = true;
        }
    }
}
