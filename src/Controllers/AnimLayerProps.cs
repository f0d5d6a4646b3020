/*
 * Serializable, ID-tagged list of per-layer settings for animator layers 1 through
 * CONTROLLEDLAYERCOUNT, looked up by layer index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{

  [Serializable]
  public class AnimLayerProps
  {
    public static readonly ushort CONTROLLEDLAYERCOUNT = 8;

    [SerializeField]
    private string iD;

    public string ID
    {
      get
      {
        return iD;
      }
    }

    public List<SingleLayerProps> layerProps;

    public bool ContainsLayer(int layerIndex)
    {
      foreach(SingleLayerProps prop in layerProps)
      {
        if (prop.LayerIndex == layerIndex)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Linear scan that returns the first entry whose LayerIndex matches, or null when none does.
    /// If two entries share an index, the later one is never returned.
    /// </summary>
    public SingleLayerProps GetLayerProps(int layerIndex)
    {
      foreach (SingleLayerProps prop in layerProps)
      {
        if (prop.LayerIndex == layerIndex)
        {
          return prop;
        }
      }
      return null;
    }

    /// <summary>
    /// Creates one entry per controlled layer, indexes 1 to 8. Layer 0 gets no entry here.
    /// </summary>
    public AnimLayerProps()
    {
      this.layerProps = new List<SingleLayerProps>();

      for(ushort i = 1; i < AnimLayerProps.CONTROLLEDLAYERCOUNT + 1; i++)
      {
        SingleLayerProps prop = new SingleLayerProps(i);
        this.layerProps.Add(prop);
      }
    }
  }

}
