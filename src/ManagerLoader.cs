/*
 * Keeps the first instance alive across scene loads and destroys every later copy, using a static
 * flag.
 */
using UnityEngine;

public class ManagerLoader : MonoBehaviour
{
    private static bool isCloned;

    void Awake()
    {
        if (!isCloned)
        {
            isCloned = true;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
