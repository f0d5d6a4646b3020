/*
 * Smoothly drives the weights of animator layers 1 to 8 toward the targets of the active
 * AnimLayerController in a layered override stack. Each override or release rebuilds a merged list
 * of eight layer settings. For each index the setting is taken first from the active controller,
 * then from the stacked controllers walked in reverse order, and otherwise from a new default.
 * Update then damps each animator layer weight toward its target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{

  public class AnimatorLayerWeightManager : LayeredManagerBase<AnimLayerController>
  {
    [SerializeField]
    List<AnimLayerProps> PredefinedAnimLayerProps;

    Animator animator;
    List<SingleLayerProps> layerProps;

    /// <summary>
    /// The setter always produces exactly CONTROLLEDLAYERCOUNT entries, ordered by index 1..8, so
    /// Update can read LayerProps[i] for i = 0..7. Example: if value holds only index 3, entry 3
    /// comes from value. The other seven come from stacked controllers or from new defaults whose
    /// target weight is 0.
    /// </summary>
    public List<SingleLayerProps> LayerProps
    {
      set
      {
        layerProps = new List<SingleLayerProps>();

        for (int i = 1; i < AnimLayerProps.CONTROLLEDLAYERCOUNT + 1; i++)
        {
          SingleLayerProps prop = null;


          foreach (SingleLayerProps lprop in value)
          {
            if (lprop.LayerIndex == i)
            {
              prop = lprop;
              layerProps.Add(lprop);
              break;
            }
          }


          if (prop == null)
          {
            foreach (LayersWithDefValue<AnimLayerController>.Layer<AnimLayerController> layer in Enumerable.Reverse(LayersController.Layers))
            {
              foreach (SingleLayerProps llprop in layer.Value.RequestedAnimLayerProps.layerProps)
              {
                if (llprop.LayerIndex == i)
                {
                  prop = llprop;
                  break;
                }
              }

              if (prop != null)
              {
                break;
              }
            }
            if (prop == null)
            {
              prop = new SingleLayerProps((ushort)i);
            }
            layerProps.Add(prop);
          }
        }
      }
      get
      {
        return layerProps;
      }
    }

    /// <summary>
    /// One SmoothDamp velocity per slot, kept between frames; index i matches LayerProps[i].
    /// </summary>
    float[] layerWeightVels = new float[AnimLayerProps.CONTROLLEDLAYERCOUNT];
		/// <summary>
		/// Order matters here. StartUp sets the controller, and the animator must be fetched before
		/// Update runs. OnAfterOverrideOrRelease builds the LayerProps list that Update reads.
		/// </summary>
		private void Awake()
    {
      StartUp(new AnimLayerController(new AnimLayerProps()));
      animator = GetComponent<Animator>();
      OnAfterOverrideOrRelease();
      Update();
    }


    public void Update()
    {
      for (int i = 0; i < AnimLayerProps.CONTROLLEDLAYERCOUNT; i++)
      {
        SingleLayerProps prop = LayerProps[i];

        // Stops at the first index beyond the animator's layer count, since the indexes ascend.
        // The enable speed is used as smooth time when the weight must rise, and the disable speed
        // when it must fall.
        if (prop.LayerIndex < animator.layerCount)
        {
          float weight = animator.GetLayerWeight(prop.LayerIndex);

          float newWeight = Mathf.SmoothDamp(
            weight,
            prop.LayerTargetWeight,
            ref layerWeightVels[i],
            weight<prop.LayerTargetWeight?prop.layerEnableSpeed:prop.layerDisableSpeed
          );

          animator.SetLayerWeight(prop.LayerIndex, newWeight);
        }
        else
        {
          break;
        }
      }
    }


    protected override void OnAfterOverrideOrRelease()
    {
      LayerProps = controller.RequestedAnimLayerProps.layerProps;
    }


    public override AnimLayerController CreateController(string _message = null)
    {
      if (PredefinedAnimLayerProps == null || _message == null)
      {
        return new AnimLayerController(new AnimLayerProps());
      }

      // An unknown ID falls back to a fresh default set instead of null.
      return new AnimLayerController(PredefinedAnimLayerProps.FirstOrDefault(x => x.ID == _message) ?? new AnimLayerProps());
    }
  }

}
