/*
 * Holds the tunable values for the cover search in CoverManager: the ring of wall rays, the
 * downward ground ray and its slope limit, the crouch-height ray ladder, the physics layer mask,
 * and the overlap spheres that a wall hit must satisfy. SphereOverlap describes one sphere probe
 * placed around a candidate. SphereTester pairs a candidate's ground hit and levelled wall normal
 * with its own copies of those probes. GetClone makes a separate asset, so a caller can change the
 * copy without touching the shared one, as CheckNextCover does with RayCount360.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover
{
    [System.Serializable]
    public class CoverCheckProps : LayeredManagerPropsScriptableObject
    {
        /// <summary>
        /// Number of evenly spaced horizontal rays cast around the check position; 10 gives one
        /// every 36 degrees. Zero casts nothing, so no cover is ever reported.
        /// </summary>
        [SerializeField]
        private int rayCount360 = 10;

        [SerializeField]
        private float rayUpDistFromCheckPos = 0.4f;

        [SerializeField]
        private float rayMaxDistance = 1.5f;
        /// <summary>
        /// How far out from the wall hit, along the levelled normal, the downward ground ray
        /// starts.
        /// </summary>
        [SerializeField]
        private float afterHitBackDist = 0.04f;

        [SerializeField]
        private float maxAllowedGroundNormalAngle = 25f;

        [Header("Crouch Stand Check")]
        [SerializeField]
        private float characterHeight = 1.8f;

        /// <summary>
        /// Rays in the crouch ladder, spread from crouchCheckStartHeight up toward characterHeight.
        /// </summary>
        [SerializeField]
        private int crouchRayCheckCount = 10;

        [SerializeField]
        private float crouchCheckStartHeight = 1.2f;

        [SerializeField]
        private float rayMaxDistanceHeightCheck = 0.3f;

        [SerializeField]
        private LayerMask rayMask;

        [SerializeField]
        private List<SphereOverlap> overlapSpheres;

        public float CharacterHeight => characterHeight;
        public int CrouchRayCheckCount => crouchRayCheckCount;
        public float CrouchCheckStartHeight => crouchCheckStartHeight;
        public float RayMaxDistanceHeightCheck => rayMaxDistanceHeightCheck;
        public LayerMask RayMask => rayMask;
        /// <summary>
        /// Settable so a cloned asset can be narrowed to a single ray.
        /// </summary>
        public int RayCount360 { get => rayCount360; set => rayCount360 = value; }
        public float RayUpDistFromCheckPos => rayUpDistFromCheckPos;
        public float RayMaxDistance => rayMaxDistance;
        public float AfterHitBackDist => afterHitBackDist;
        public float MaxAllowedGroundNormalAngle => maxAllowedGroundNormalAngle;

        /// <summary>
        /// Read-only view over the serialized list; the search copies the entries instead of
        /// changing them.
        /// </summary>
        public ReadOnlyCollection<SphereOverlap> OverlapSpheres => overlapSpheres.AsReadOnly();

        public CoverCheckProps GetClone()
        {
            CoverCheckProps fCPROps = this;
            CoverCheckProps sCPROps = Instantiate(this);
            sCPROps.rayMask = fCPROps.RayMask;
            sCPROps.rayCount360 = fCPROps.RayCount360;
            sCPROps.rayUpDistFromCheckPos = fCPROps.RayUpDistFromCheckPos;
            sCPROps.rayMaxDistance = fCPROps.RayMaxDistance;
            sCPROps.afterHitBackDist = fCPROps.AfterHitBackDist;
            sCPROps.maxAllowedGroundNormalAngle = fCPROps.MaxAllowedGroundNormalAngle;
            // Each sphere entry is copied into a new list, so the clone and the source share no
            // SphereOverlap objects.
            sCPROps.overlapSpheres = new List<SphereOverlap>();
            foreach (SphereOverlap item in fCPROps.OverlapSpheres)
            {
                sCPROps.overlapSpheres.Add(new SphereOverlap(item));
            }
            return sCPROps;
        }
    }

    [System.Serializable]
    public class SphereOverlap
    {
        public float sphereCenterDistFromWall = 0.2f;
        public float angleAroundWallHit = 45;
        public float sphereCastRadius = 0.1f;
        public float height = 0.5f;
        public bool shouldHit = true;

        /// <summary>
        /// Copy constructor, used by clones and for the per-candidate copies made during a search.
        /// </summary>
        public SphereOverlap(SphereOverlap so)
        {
            sphereCenterDistFromWall = so.sphereCenterDistFromWall;
            angleAroundWallHit = so.angleAroundWallHit;
            sphereCastRadius = so.sphereCastRadius;
            height = so.height;
            shouldHit = so.shouldHit;
        }
    }

    public class SphereTester
    {
        public List<SphereOverlap> overlapChecks;
        public RaycastHit groundHit;
        public Vector3 normalXDirection;

        public SphereTester()
        {
            overlapChecks = new List<SphereOverlap>();
        }
    }
}
