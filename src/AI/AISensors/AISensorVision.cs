/*
 * Polling sensor that scores how visible colliders around an eye transform are, then writes the
 * result into agent memory or onto dummy objects. OnAIStart must run first, since it finds the eye
 * that OnUpdate and the scoring methods read. Each update first drops visual-stimulus memories
 * that have gone unrefreshed too long. It then sends every collider near the eye through
 * GetVisionPercentage and finally zeroes alive stimuli left unrefreshed. Scores combine linecast
 * occlusion with GetVisibilityPercentage, which checks a close ellipse around the eye, then near
 * and far view cones.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.AI.Other;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public class AISensorVision : AISensorPolling
    {
        // ellipse
        [SerializeField]
        string eyeTransformName = "VisionSensorEye";
        /// <summary>
        /// A full angle in degrees: IsTargetInsideEllipse sets the semi-minor axis to a·tan(W/2),
        /// so it must stay at or below 90 for the focus offset to be real.
        /// </summary>
        [SerializeField]
        float highSenseEllipseW = 54f;
        [SerializeField]
        float highSenseEllipseH = 15f;

        // cone
        [SerializeField]
        float farViewDistance = 50f;
        [SerializeField]
        float nearViewDistance = 19f;
        [SerializeField]
        float fBehindDistance = 2f; // ellipse

        /// <summary>
        /// Half of it bounds the absolute y angle from GetTargetAnglesVH for points outside the
        /// ellipse, and half of innerViewAngle splits that range into inner and outer bands.
        /// </summary>
        [Range(0, 180)]
        [SerializeField]
        float outerViewAngle = 160f;
        [Range(0, 180)]
        [SerializeField]
        float innerViewAngle = 100f;
        /// <summary>
        /// Half of it bounds the absolute x angle from GetTargetAnglesVH, both inside and outside
        /// the ellipse.
        /// </summary>
        [Range(0, 180)]
        [SerializeField]
        float verticalViewAngle = 145f;

        [SerializeField]
        float iLevel_a = 100f; //ileri ellipse icinde, a
        [SerializeField]
        float iLevel_b = 90f; //arkada ellipse icinde, b
        /// <summary>
        /// The cd, ef, gh and i levels are endpoints of the linear blends in the cone branch of
        /// GetVisibilityPercentage, so changing them reshapes curves rather than setting fixed
        /// scores.
        /// </summary>
        [SerializeField]
        float iLevel_cd = 90f; 
        [SerializeField]
        float iLevel_ef = 35f;
        [SerializeField]
        float iLevel_gh = 5f;
        [SerializeField]
        float iLevel_i = 35f; 

        [Space]
        [SerializeField]
        float dummyPredictSeenAtDistance = 3f;
        [SerializeField]
        float dummyPredictSeenAtPercentage = 50f;
        [SerializeField]
        float deleteAfterLostVisual = 45f;

        /// <summary>
        /// Layers collected by the overlap sphere and hit-tested by the dummy linecasts.
        /// </summary>
        [SerializeField]
        LayerMask detectablesMainMask;
        /// <summary>
        /// Layers for the bone linecasts; any collider on them other than the bone itself blocks
        /// the view.
        /// </summary>
        [SerializeField]
        LayerMask environmentNAliveBones;

        Transform eye;

        #region properties  

        public string EyeTransformName => eyeTransformName;
        public float HighSenseEllipseW => highSenseEllipseW;
        public float HighSenseEllipseH { get => highSenseEllipseH; set => highSenseEllipseH = value; }
        public float FarViewDistance { get => farViewDistance; set => farViewDistance = value; }
        public float NearViewDistance => nearViewDistance;
        public float FBehindDistance => fBehindDistance;
        public float OuterViewAngle => outerViewAngle;
        public float InnerViewAngle { get => innerViewAngle; set => innerViewAngle = value; }
        public float VerticalViewAngle => verticalViewAngle;
        public float ILevel_a => iLevel_a;
        public float ILevel_b => iLevel_b;
        public float ILevel_cd => iLevel_cd;
        public float ILevel_ef => iLevel_ef;
        public float ILevel_gh => iLevel_gh;
        public float ILevel_i => iLevel_i;

        public Vector3 EyeUp => !eye ? Vector3.up : eye.up;
        public Vector3 EyeForward => !eye ? Vector3.forward : eye.forward;
        public Vector3 EyeLeft => !eye ? Vector3.left : -eye.right;

        #endregion

        public override void OnAIStart(AIBrain ai)
        {
            base.OnAIStart(ai);

            eye = ai.Transform.GetComponentsInChildren<Transform>().FirstOrDefault(x => x.name == EyeTransformName);

            if (!eye)
            {
                Debug.Log("Eye transform of vision sensor not found on agent : " + ai.Transform.name);
                return;
            }

            //adding into memory for future
            ai.Memory.Add(new AIMemInfoVisionSensorEyeInfo(this.eye));
        }

        public override bool OnUpdate()
        {
            // The sphere is centred on the eye, so nothing beyond farViewDistance from it is
            // scored this update.
            Collider[] colliders = Physics.OverlapSphere(eye.position, farViewDistance, detectablesMainMask);

            //firstly handle memory nodes
            foreach (AIMemInfoVisualStimuli item in
                ai.Memory.Items.OfType<AIMemInfoVisualStimuli>().ToList())
            {
                if (Time.time - item.UpdateTime > deleteAfterLostVisual)
                {
                    ai.Memory.Remove(item);
                }
            }

            IEnumerable<AIMemInfoVisualStimuli> visionInfos = ai.Memory.Items.OfType<AIMemInfoVisualStimuli>();
            IEnumerable<AIMemInfoVisualStimuliAlive> aliveVisionInfos = visionInfos.OfType<AIMemInfoVisualStimuliAlive>();

            //check for new and update current
            foreach (Collider col in colliders)
            {
                GetVisionPercentage(col, ai.Memory, visionInfos, aliveVisionInfos);
            }

            // An UpdateTime unequal to the current Time.time marks an alive stimulus not refreshed
            // this update; it gets a zero percentage at its last known position.
            foreach (AIMemInfoVisualStimuliAlive item in ai.Memory.Items.OfType<AIMemInfoVisualStimuliAlive>())
            {
                if (item.UpdateTime != Time.time)
                {
                    item.Update(0f, _position: item.Position);
                }
            }

            return true;
        }

        /// <summary>
        /// An AgentHealth component means a living agent whose bones are scored into memory, after
        /// which the method returns. Otherwise the prediction-dummy and sense-dummy checks both run
        /// in turn.
        /// </summary>
        private void GetVisionPercentage(Collider col, AIMemory memory, IEnumerable<AIMemInfoVisualStimuli> visionInfos, IEnumerable<AIMemInfoVisualStimuliAlive> aliveVisionInfos)
        {
            AgentHealth health = col.GetComponent<AgentHealth>();
            
            //AI enemy
            if (health)
            {
                // Each visible bone adds its score divided by the number of checks that have a
                // collider; with four such checks and one bone scoring 80, totalPerc is 20.
                IEnumerable<AIVisionCheck> checks = health.AiVisionChecks.Where(x => x.Collider != null);

                float totalPerc = 0f;

                Vector3 eyePos = eye.position;
                //check first for if same enemy on memory
                AIMemInfoVisualStimuliAlive memItem = aliveVisionInfos.FirstOrDefault(x => x.StimuliGo == col.gameObject);

                if (memItem == null)
                {
                    memory.Add(memItem =  new AIMemInfoVisualStimuliAlive(col.gameObject, health));
                }

                bool havSeenAtleastOne = false;

                List<Vector3> positionsSeen = new List<Vector3>();
                List<float> partialPercList = new List<float>();

                foreach (AIVisionVisibilityBone visBoneInfo in memItem.VisibilityBoneInfos)
                {
                    Vector3 checkWorldPosSeen = visBoneInfo.visionCheckMatching.Collider.transform.TransformPoint(visBoneInfo.visionCheckMatching.CenterPos);
                    float partialPerc = 0f;
                    // A bone counts only when the first hit along the line is its own collider, so
                    // walls or other body parts in front of it block it.
                    if (Physics.Linecast(eyePos, checkWorldPosSeen, out RaycastHit rCastHit, environmentNAliveBones)
                        && rCastHit.collider == visBoneInfo.visionCheckMatching.Collider)
                    {
                        partialPerc = GetVisibilityPercentage(checkWorldPosSeen) / checks.Count();

                        totalPerc += partialPerc;
                        havSeenAtleastOne = havSeenAtleastOne || totalPerc > 0f;
                    }

                    // Both lists are filled for every bone, hit or not, so they stay index-aligned
                    // with VisibilityBoneInfos.
                    positionsSeen.Add(checkWorldPosSeen);
                    partialPercList.Add(partialPerc);
                }

                // Per-bone data is written only when something was seen, so after sight is lost
                // each bone keeps its last visibility and SeenAtPosition.
                if (havSeenAtleastOne)
                {
                    for (int i = 0; i < memItem.VisibilityBoneInfos.Count; i++)
                    {
                        AIVisionVisibilityBone visBoneInfo = memItem.VisibilityBoneInfos.ElementAt(i);
                        visBoneInfo.visibility = partialPercList.ElementAt(i);
                        visBoneInfo.SeenAtPosition = positionsSeen.ElementAt(i);
                    }
                }

                memItem.Update(totalPerc, col.transform.position);
                return;
            }

            //AI predict dummy mono component
            PredictDummyMono predictObj = col.GetComponent<PredictDummyMono>();

            if (predictObj)
            {
                // Tests the point of the collider's bounds nearest a spot 5 units above the dummy.
                Vector3 closestPoint = col.ClosestPointOnBounds(predictObj.transform.position + Vector3.up * 5f);

                // Distance is measured from the agent's transform, the linecast from the eye;
                // HasSeen is only ever set to true here.
                if (Vector3.Distance(ai.Transform.position, closestPoint) < dummyPredictSeenAtDistance
                    && Physics.Linecast(eye.position, closestPoint, out RaycastHit r, detectablesMainMask)
                    && r.collider.gameObject == predictObj.matchingPredictPos.predictDummy.gameObject
                    && GetVisibilityPercentage(closestPoint) > dummyPredictSeenAtPercentage
                    )
                {
                    predictObj.matchingPredictPos.HasSeen = true;
                }
            }

            SenseDummyMono senseObj = col.GetComponent<SenseDummyMono>();

            // Visibility is rewritten on every scan that reaches this dummy: the point's score
            // when the first hit is the dummy's own collider, otherwise zero.
            if (senseObj && senseObj.matchingSenseDummyInfo != null)
            {
                if (Physics.Linecast(eye.position, senseObj.transform.position, out RaycastHit r, detectablesMainMask) && r.collider == senseObj.Col)
                {
                    senseObj.matchingSenseDummyInfo.Visibility = GetVisibilityPercentage(senseObj.transform.position);
                }
                else
                {
                    senseObj.matchingSenseDummyInfo.Visibility = 0f;
                }
            }
        }

        /// <summary>
        /// Uses the two-focus rule: a point is inside when its distances to both foci sum to less
        /// than 2a. The ellipse axis follows eye forward turned to the target's elevation. With
        /// defaults, a = 7.5, b ≈ 3.82 and c ≈ 6.45.
        /// </summary>
        private bool IsTargetInsideEllipse(Vector3 position)
        {
            Vector3 up = EyeUp;
            Vector3 forward = EyeForward;

            Vector3 left = EyeLeft;

            float a = HighSenseEllipseH / 2f;

            float b = a * Mathf.Tan(HighSenseEllipseW / 2f * Mathf.Deg2Rad);
            float c = Mathf.Sqrt(a * a - b * b);

            Vector3 E = eye.position;

            // anglee is the target's elevation: the angle between the direction to it and that
            // direction flattened to the eye's height.
            float anglee = Vector3.Angle(-E + new Vector3(position.x, E.y, position.z), -E + position);
            // The elevation gets its sign from which side of the eye's up the target lies on, and
            // is applied as a turn about the eye's left axis.
            Vector3 targetVector = Quaternion.AngleAxis(Mathf.Sign(Vector3.Dot((position - E).normalized, up)) * anglee, left) * forward;

            Vector3 F1;
            Vector3 F2;

            // The centre sits at a − fBehindDistance along targetVector, so the ellipse spans from
            // fBehindDistance behind the eye to 2a − fBehindDistance ahead; defaults give 2 behind
            // and 13 ahead.
            F1 = E + targetVector * (a - fBehindDistance - c);
            F2 = E + targetVector * (a - fBehindDistance + c);

            if (Vector3.Distance(position, F1) + Vector3.Distance(position, F2) < 2 * a)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scores a point with no occlusion test, which callers do by linecast. Inside the ellipse
        /// and within the x limit, the score is a flat iLevel_a or iLevel_b. Points behind the eye,
        /// past either angle limit or beyond farViewDistance score zero. Any other point averages
        /// an angle score and a distance score, chosen by near or far band and by inner or outer
        /// angle band.
        /// </summary>
        public float GetVisibilityPercentage(Vector3 position)
        {
            float visibility = 0f;

            Vector3 eyePos = this.eye.position;

            bool isBehind = Vector3.Dot((position - eyePos).normalized, EyeForward) < 0f;

            float targetDist = Vector3.Distance(eyePos, position);

            Vector2 targetAngles = LookIKManager.GetTargetAnglesVH(position, eyePos, eye);
            float innerVerticalAngle = Mathf.Abs(targetAngles.y);
            float innerHorizontalAngle = Mathf.Abs(targetAngles.x);

            //check if inside ellipse front (ellipse afterwords)

            if (IsTargetInsideEllipse(position) && innerHorizontalAngle <= this.VerticalViewAngle / 2f)
            {
                if (isBehind)
                {
                    visibility = this.iLevel_b;
                }
                else if (!isBehind)
                {
                    visibility = this.iLevel_a;
                }
            }
            else if (isBehind)
            {
                visibility = 0f;
            }
            else if (innerHorizontalAngle > this.VerticalViewAngle / 2f || innerVerticalAngle > this.outerViewAngle / 2f || targetDist > this.farViewDistance)
            {
                visibility = 0f;
            }
            else if (innerHorizontalAngle <= this.VerticalViewAngle / 2f && (targetDist < this.farViewDistance))
            {
                bool isInsideNearRange = targetDist < this.nearViewDistance;

                bool isInInnerAngleRange = innerVerticalAngle < this.innerViewAngle / 2f;

                float totalPrcDist = isInsideNearRange
                    ? Mathf.Lerp(100, iLevel_ef, Mathf.InverseLerp(0, nearViewDistance, targetDist))
                    : Mathf.Lerp(iLevel_ef, iLevel_gh, Mathf.InverseLerp(nearViewDistance, farViewDistance, targetDist));

                float totalPrcAng = 0f;

                if (isInsideNearRange)
                {
                    if (isInInnerAngleRange)
                    {
                        // With defaults, a point outside the ellipse at distance 9.5 and y angle
                        // 25 gets 95 from both blends, so visibility is 95.
                        totalPrcAng = Mathf.Lerp(100, iLevel_cd, Mathf.InverseLerp(0, innerViewAngle / 2f, innerVerticalAngle));
                        totalPrcDist = Mathf.Lerp(100, iLevel_cd, Mathf.InverseLerp(0, nearViewDistance, targetDist));
                    }
                    else
                    {
                        totalPrcAng = Mathf.Lerp(100, iLevel_ef, Mathf.InverseLerp(innerViewAngle / 2f, outerViewAngle / 2f, innerVerticalAngle));
                        totalPrcDist = Mathf.Lerp(100, iLevel_ef, Mathf.InverseLerp(0, nearViewDistance, targetDist));
                    }
                }
                else
                {
                    if (isInInnerAngleRange)
                    {
                        // With defaults, distance 34.5 gives a distance score of 62.5 and y angle
                        // 0 gives an angle score of 35, so visibility is 48.75.
                        totalPrcAng = Mathf.Lerp(iLevel_i, iLevel_gh, Mathf.InverseLerp(0, innerViewAngle / 2f, innerVerticalAngle));
                        totalPrcDist = Mathf.Lerp(iLevel_cd, iLevel_i, Mathf.InverseLerp(nearViewDistance, farViewDistance, targetDist));
                    }
                    else
                    {
                        // The outer-band angle score falls to 0 at outerViewAngle/2, and the
                        // distance score ends at iLevel_gh at farViewDistance.
                        totalPrcAng = Mathf.Lerp(iLevel_gh, 0f, Mathf.InverseLerp(innerViewAngle / 2f, outerViewAngle / 2f, innerVerticalAngle));
                        totalPrcDist = Mathf.Lerp(iLevel_ef, iLevel_gh, Mathf.InverseLerp(nearViewDistance, farViewDistance, targetDist));
                    }
                }

                visibility = (totalPrcAng + totalPrcDist) / 2f;
            }

            return visibility;
        }
    }
}
