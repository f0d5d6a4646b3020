/*
 * Wraps a CapsuleColliderProps and exposes its radius, height and center targets. Each assignment
 * writes the value to the props and then raises OnValueSet. CapsuleColliderManager subscribes to
 * that event while this controller is active, so it can start blending the collider.
 */
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{

  public class CapsuleColliderController
  {
		/// <summary>
		/// Null until a manager subscribes; the setters check for null before invoking it.
		/// </summary>
		public Action OnValueSet;

    public CapsuleColliderProps SerializedProps
    {
      get;
      private set;
    }

    public float RadiusTarget
    {
      get
      {
        return SerializedProps.RadiusTarget;
      }
      set
      {
        SerializedProps.RadiusTarget = value;
        if (OnValueSet != null)
        {
          OnValueSet();
        }
      }
    }

    public float HeightTarget
    {
      get
      {
        return SerializedProps.HeightTarget;
      }
      set
      {
        SerializedProps.HeightTarget = value;
        if (OnValueSet != null)
        {
          OnValueSet();
        }
      }
    }

    public Vector3 CenterTarget
    {
      get
      {
        return SerializedProps.CenterTarget;
      }
      set
      {
        SerializedProps.CenterTarget = value;
        if (OnValueSet != null)
        {
          OnValueSet();
        }
      }
    }


    public CapsuleColliderController(CapsuleColliderProps _props)
    {
      SerializedProps = _props;
    }
  }

}
