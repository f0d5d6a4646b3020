/*
 * Per-layer animator settings: an index limited to 1..8, a target weight clamped to 0..1, and
 * smooth times for rising and falling weights.
 */
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{

  [Serializable]
  public class SingleLayerProps
  {
    private float layerTargetWeight;

    public float LayerTargetWeight
    {
      set
      {
        this.layerTargetWeight = Mathf.Clamp01(value);
      }
      get
      {
        return this.layerTargetWeight;
      }
    }




    [SerializeField]
    [Range(1, 15)]
    private ushort layerIndex;
    public ushort LayerIndex
    {
      set
      {
        // Clamps to 1..CONTROLLEDLAYERCOUNT, so 0 becomes 1 and 12 becomes 8. Inspector edits
        // write the field directly and skip this clamp.
        this.layerIndex = (ushort)Mathf.Clamp(value, 1, AnimLayerProps.CONTROLLEDLAYERCOUNT);
      }
      get
      {
        return this.layerIndex;
      }
    }




    public float layerEnableSpeed = 0.1f;

    public float layerDisableSpeed = 0.1f;


    public SingleLayerProps(ushort _layerIndex)
    {
      this.LayerIndex = _layerIndex;
    }
  }

}
