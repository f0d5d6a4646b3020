/*
 * Holds one requested set of animator layer props and lets callers change the target weights of
 * its layers by index. AnimatorLayerWeightManager reads these targets when this controller is
 * active in its override stack.
 */
namespace Assets.IntenseTPS.Scripts.Controllers
{

  public class AnimLayerController
  {

    public AnimLayerProps RequestedAnimLayerProps
    {
      get;
      private set;
    }


    public AnimLayerController(AnimLayerProps _layerProps)
    {
      RequestedAnimLayerProps = _layerProps;
    }


    public void SetLayerTargetWeight(int layerIndex, float layerWeight)
    {
      SetLayerTargetWeights(
        new int[] { layerIndex },
        new float[] { layerWeight }
      );
    }


    /// <summary>
    /// Pairs indexes and weights by position. Indexes beyond the length of the weights array are
    /// skipped, and indexes with no matching layer entry are ignored. Each stored weight is clamped
    /// to 0..1 by SingleLayerProps.
    /// </summary>
    public void SetLayerTargetWeights(int[] layerIndexes, float[] layerWeights)
    {
      if (RequestedAnimLayerProps != null && layerIndexes != null && layerWeights != null)
      {
        for (int i = 0; i < layerIndexes.Length; i++)
        {
          if(i < layerWeights.Length)
          {
            SingleLayerProps prop = RequestedAnimLayerProps.GetLayerProps(layerIndexes[i]);

            if (prop != null)
            {
              prop.LayerTargetWeight = layerWeights[i];
            }
          }
        }
      }
    }
  }

}
