/*
 * Empty command type that SlingThrowable accepts as its request to throw.
 */
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables
{
    public class GearCommandThrowSlingThrowable : GearCommandBase<GearCommandThrowSlingThrowable>
    {

    }
}
