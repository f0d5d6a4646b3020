/*
 * Singleton that exposes its cached transform through the static _Transform. Awake caches it
 * without calling the base Awake, and OnDestroy is overridden to do nothing.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;

public class TemporaryObjects : GenSingleton<TemporaryObjects>
{
    public static Transform _Transform
    {
        get
        {
            return Instance._transform;
        }
    }

    private Transform _transform;

    // Monobehaviour methods
    // ----------------------------------------------------------------------------
    protected override void Awake()
    {
        _transform = transform;
    }

    protected override void OnDestroy()
    {
    }
}
