/*
 * Serializable capsule shape targets plus a blend damping time, defaulting to radius 0.42, height
 * 1.8 and a center 0.9 up.
 */
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{

  [Serializable]
  public class CapsuleColliderProps
  {
    [SerializeField]
    public float radiusTarget = 0.42f;

    [SerializeField]
    public float heightTarget = 1.8f;

    [SerializeField]
    public Vector3 centerTarget = new Vector3(0f, 0.9f, 0f);

    [SerializeField]
    private float dampTime = 0.1f;

    public float RadiusTarget
    {
      set
      {
        this.radiusTarget = value;
      }
      get
      {
        return this.radiusTarget;
      }
    }

    public float HeightTarget
    {
      set
      {
        this.heightTarget = value;
      }
      get
      {
        return this.heightTarget;
      }
    }

    public Vector3 CenterTarget
    {
      set
      {
        this.centerTarget = value;
      }
      get
      {
        return this.centerTarget;
      }
    }

    public float DampTime
    {
      get
      {
        return this.dampTime;
      }
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy. All the fields here are value types, so the clone's
    /// targets change independently of the source.
    /// </summary>
    public CapsuleColliderProps Clone()
    {
      return (CapsuleColliderProps)this.MemberwiseClone();
    }
  }

}
