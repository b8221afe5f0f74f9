/*
 * Exposes a power-up prefab through a static instance set in Awake.
 */
using UnityEngine;

public class PickupManager : MonoBehaviour
{
    public static PickupManager SharedInstance;

    public GameObject powerUp;
    
    void Awake()
    {
        SharedInstance = this;
    }
}
