/*
 * Keeps a pool of inactive bullet copies under poolHolder, filled at Start and grown on demand.
 * ShootBullet reuses the first inactive copy, or instantiates one more when none is free, then
 * initialises it with the given settings and activates it. The shared temp field carries the new
 * object out of AddToPool back into ShootBullet.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class BulletsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach the pool from their Start onward.
    /// </summary>
    public static BulletsManager SharedInstance;

    [BoxGroup("Pool Settings")]
    public int basePoolAmount = 10;
    [BoxGroup("Pool Settings")]
    public Transform poolHolder;

    [BoxGroup("Pool Objects")]
    public GameObject bulletShot;
    
    private List<GameObject> poolShot = new List<GameObject>();

    
    private GameObject temp;
    
    private void Start()
    {
        InitPools();
    }
    
    private void InitPools()
    {
        for (int i = 0; i < basePoolAmount; i++)
        {
            AddToPool(bulletShot, poolShot);
        }
    }

    private void AddToPool(GameObject obj, List<GameObject> pool)
    {
        
        // Each copy is created at the origin as a child of poolHolder, which must be assigned.
        temp = Instantiate(obj, Vector3.zero, Quaternion.identity, poolHolder.transform);
        temp.SetActive(false);
        pool.Add(temp);
    }

    public void ClearBullets()
    {
        for (int i = 0; i < poolShot.Count; i++)
        {
            if (poolShot[i].activeInHierarchy)
            {
                // Only bullets currently active in the hierarchy have their Bullet OnDestroy
                // method called.
                poolShot[i].GetComponent<Bullet>().OnDestroy();
            }
        }
    }

    public GameObject ShootBullet(BulletSettings settings)
    {
        temp = null;

        List<GameObject> listToUse;

        // Every bullet type currently resolves to poolShot.
        switch (settings.type)
        {
            case BulletType.Shot:
                listToUse = poolShot;
                break;
            
            default:
                listToUse = poolShot;
                break;
        }

        
        for (int i = 0; i < listToUse.Count; i++)
        {
            if (!listToUse[i].activeInHierarchy)
            {
                temp = listToUse[i];
                break;
            }
        }

        
        
        // Reached only when every pooled bullet is active; AddToPool stores the new instance in
        // temp, so the lines below use it and the pool grows by one.
        if (temp == null)
        {
            
            switch (settings.type)
            {
                case BulletType.Shot:
                    AddToPool(bulletShot, listToUse);
                    break;
                
                default:
                    AddToPool(bulletShot, listToUse);
                    break;
            }
        }

        temp.GetComponent<Bullet>().Init(settings);
        temp.SetActive(true);

        return temp;
    }
    
    private void Awake()
    {
        SharedInstance = this;
    }
}
