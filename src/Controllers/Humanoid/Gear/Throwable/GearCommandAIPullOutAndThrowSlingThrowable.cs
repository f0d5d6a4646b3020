/*
 * Holds an AI memory record of a sling-throwable throw position as a gear command. The record is
 * set once in the constructor and can only be read afterwards.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable
{
  public class GearCommandAIPullOutAndThrowSlingThrowable : GearCommandBase<GearCommandAIPullOutAndThrowSlingThrowable>
  {
    public AIMemInfoSlingThrowableThrowPosition Info { get; private set; }

    public GearCommandAIPullOutAndThrowSlingThrowable(AIMemInfoSlingThrowableThrowPosition _info)
    {
      this.Info = _info;
    }
  }
}
