/*
 * Holds per-requester cover permissions; CanCover starts false, so cover is refused until it is
 * set.
 */
namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover
{
    public class CoverController
    {
        public bool CanCover { get; set; }
        public bool CanEdgePeek { get; set; }

        public CoverController()
        {
            CanCover = false;
            CanEdgePeek = true;
        }
    }
}
