/*
 * A gear command that carries no data: its type alone asks gear and drivers to pull out a
 * throwable.
 */
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable
{
  public class GearCommandPullOutThrowable : GearCommandBase<GearCommandPullOutThrowable> {}

}
