/*
 * Generic singleton base for MonoBehaviours: Instance returns null after quit, otherwise looks up
 * an existing object of type T or creates one on a new GameObject. Each closed type, such as
 * GenSingleton<GameManager>, has its own static fields.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
public abstract class GenSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Set by Awake; subclasses read it to tell a first instance from a later copy.
    /// </summary>
    public static bool loaded=false;
    private static T _instance;

    private static object _lock = new object();

    private static bool applicationIsQuitting = false;

    public static T Instance
	{
        get
        {
            if (applicationIsQuitting && Application.isPlaying)
            {

                Debug.LogWarning("[Singleton] Instance '" + typeof(T) + "' already destroyed on application quit." + " Won't create again - returning null.");
                return default(T);
            }
            lock(_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // With duplicates present an error is logged and whichever one
                    // FindObjectOfType returned is kept and returned.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                                       " - there should never be more than 1 singleton!" +
                                       " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();

                    }
                }

                return _instance;
            }
        }
    }
  
    protected virtual void Awake()
    {
        loaded = true;
       
    }

   

    protected virtual void OnDestroy()
    {
      
    }

    protected virtual void OnApplicationQuit()
    {
        applicationIsQuitting = true;
        print("applicationIsQuitting");
    }
}
}
