/*
 * Singleton base whose object also survives scene loads, through DontDestroyOnLoad.
 */
using UnityEngine;

public abstract class PersistentSingletonClass<T> : SingletonClass<T> where T : MonoBehaviour
{
    protected override void Awake()
    {
        DontDestroyOnLoad(gameObject);
        base.Awake();
    }
}
