/*
 * Tracks one agent's knowledge of one enemy: a sense level that rises with vision and hearing and
 * may decay without them, last seen positions, dead state and a collider to aim at.
 * UpdateSenseLevel drives each step and hands off to NoSenseDown when nothing is sensed. One
 * SenseDummyMono is spawned per enemy vision check and moved to where that part was seen; their
 * Visibility decides whether decay may start early. Update and the copy constructor move sense
 * state between instances.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.AI.Other;
using Assets.IntenseTPS.Scripts.Common;
using System.Linq;

namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    /// <summary>
    /// Pairs a spawned dummy with the vision check it mirrors; Visibility is assigned outside this
    /// class.
    /// </summary>
    public class SenseDummyInfo
    {
        public AIVisionCheck MatchingVisionCheck { get; private set; }
        public SenseDummyMono SenseDummyMono{ get; private set; }
        public float Visibility { get; set; }

        public SenseDummyInfo(SenseDummyMono sdm, AIVisionCheck matchingVisionCheck)
        {
            SenseDummyMono = sdm;
            MatchingVisionCheck = matchingVisionCheck;
        }
    }

    /// <summary>
    /// A small object that represents an enemy agent that has registered to the AIBrain via the AIEnemyManagerSensor
    /// </summary>
    public class AIMemInfoEnemy : AIMemInfo
    {
        /// <summary>
        /// New infos start at this level and validity needs strictly more, so a fresh info is
        /// invalid until it has been sensed once.
        /// </summary>
        public readonly static float _lostSenseEpsilon = 0.001f;
        public Transform Transform { get; private set; }
        public AgentHealth AgentHealth { get; private set; }
        public float SenseLevel { get; private set; }
        private bool _possibleTargetSenseReached = false;
        public Vector3 LastVisualPosition { get; private set; }

        public override bool IsValid
        {
            get
            {
                return base.IsValid && Transform && AgentHealth && !SeenAsDead && SenseLevel > _lostSenseEpsilon;
            }
        }
        public bool IsPossibleTarget { get { return IsValid && _possibleTargetSenseReached && !SeenAsDead; } }

        public bool SeenAsDead { get; private set; }
        public bool OnceSensed { get; private set; }
        public Vector3 LastSensedPosition { get; private set; }
        public float LastSensedUpdateTime { get; private set; }
        public float CurrentVisibility { get; private set; }
        public Collider MainCollider { get; private set; }
        /// <summary>
        /// Collider of the best-seen vision check from the last vision update, used as the aim
        /// point.
        /// </summary>
        private Collider lastSelecedFireToCol;
        private AIMemInfoVisualStimuliAlive visionInfo;
        private bool _lookedAtLastSensePos;
        public List<SenseDummyInfo> SenseDummyInfos { get; private set; }

        public AIMemInfoEnemy(AgentHealth _health, SenseDummyMono _sensePrefab)
        {
            AgentHealth = _health;
            SenseLevel = _lostSenseEpsilon;
            if(AgentHealth)
            {
                Transform = AgentHealth.transform;
                MainCollider = AgentHealth.GetComponent<Collider>();
            }

            CreateSenseDummy(_sensePrefab, AgentHealth);
        }

        /// <summary>
        /// Spawns new dummies from the source's first dummy rather than sharing them; the aim
        /// collider and the look-at flag are not copied.
        /// </summary>
        public AIMemInfoEnemy(AIMemInfoEnemy memInfo)
        {
            Transform = memInfo.Transform;
            AgentHealth = memInfo.AgentHealth;
            SenseLevel = memInfo.SenseLevel;
            MainCollider = memInfo.MainCollider;
            SeenAsDead = memInfo.SeenAsDead;
            OnceSensed = memInfo.OnceSensed;
            _possibleTargetSenseReached = memInfo._possibleTargetSenseReached;
            LastVisualPosition = memInfo.LastVisualPosition;
            CurrentVisibility = memInfo.CurrentVisibility;
            LastSensedPosition = memInfo.LastSensedPosition;
            LastSensedUpdateTime = memInfo.LastSensedUpdateTime;
            visionInfo = memInfo.visionInfo;

            SenseDummyInfo senseDummyInfo = memInfo.SenseDummyInfos.FirstOrDefault();
            CreateSenseDummy(senseDummyInfo != null ? senseDummyInfo.SenseDummyMono : null, AgentHealth);
        }

        private void CreateSenseDummy(SenseDummyMono _dummy, AgentHealth _agentHealth)
        {
            SenseDummyInfos = new List<SenseDummyInfo>();
            if (_dummy != null)
            {
                foreach (AIVisionCheck _vChk in _agentHealth.AiVisionChecks)
                {
                    // One dummy per enemy vision check, parented under TemporaryObjects and linked
                    // back to its info.
                    SenseDummyMono tempDummy = MonoBehaviour.Instantiate<SenseDummyMono>(_dummy, TemporaryObjects._Transform);
                    tempDummy.matchingSenseDummyInfo = new SenseDummyInfo(tempDummy, _vChk);
                    SenseDummyInfos.Add(tempDummy.matchingSenseDummyInfo);
                }
            }
        }

        /// <summary>
        /// Update this object 
        /// </summary>
        public void Update(AIMemInfoEnemy memInfo)
        {
            // Copies only sense state; identity, vision info, aim collider and dummies stay as
            // they are.
            SeenAsDead = memInfo.SeenAsDead;
            OnceSensed = memInfo.OnceSensed;
            SenseLevel = memInfo.SenseLevel;
            _possibleTargetSenseReached = memInfo._possibleTargetSenseReached;
            LastVisualPosition = memInfo.LastVisualPosition;
            CurrentVisibility = memInfo.CurrentVisibility;
            LastSensedPosition = memInfo.LastSensedPosition;
            LastSensedUpdateTime = memInfo.LastSensedUpdateTime;
        }

        /// <summary>
        /// Get Enemy best seen bone pos
        /// </summary>
        /// <returns></returns>
        public Vector3 GetVisibleBonePos()
        {
            // Without an aim collider, aims 1.5 units above the last sensed position, e.g. (2,0,5)
            // gives (2,1.5,5).
            if (!lastSelecedFireToCol)
            {
                return LastSensedPosition + Vector3.up * 1.5f;
            }

            // The bounds point nearest a spot 5 units above the collider's pivot, which is on the
            // top face when that spot lies over the bounds.
            return lastSelecedFireToCol.ClosestPointOnBounds(lastSelecedFireToCol.transform.position + Vector3.up * 5f);
        }

        public Vector3 GetCoverMainColliderCheckPosition()
        {
            // Falls back to the last visual position if the collider or transform is missing or
            // destroyed.
            if (!MainCollider || !Transform)
                return LastVisualPosition;

            return MainCollider.ClosestPointOnBounds(Transform.position + Vector3.up * 5f);
        }

        public void SetAsSeenAsDead()
        {
            SeenAsDead = true;
        }

        public void SetAsSeenAsAlive()
        {
            SeenAsDead = false;
        }

        public void UpdateSenseLevel(AISensorEnemyManager _enemyManagerSensor, AIMemInfoVisualStimuliAlive _vision, float hearingConfidence)
        {
            // seen as dead
            if (OnceSensed)
            {
                if(AgentHealth && AgentHealth.Health <= 0)
                {
                    if(!SeenAsDead)
                    {
                        SetAsSeenAsDead();
                    }
                }
                else if(SeenAsDead)
                {
                    SetAsSeenAsAlive();
                }
            }

            // default visual update
            visionInfo = _vision;
            float visionConfidence = (_vision != null ? _vision.Confidence : 0f);
            CurrentVisibility = visionConfidence;
            // Below ClampHearingUntilSense, hearing is capped by vision, e.g. vision 0.2 and
            // hearing 0.8 use 0.2. In both branches non-positive vision ends in NoSenseDown, so
            // hearing only adds to a rise that vision has started.
            if (SenseLevel < _enemyManagerSensor.ClampHearingUntilSense)
            {
                hearingConfidence = visionConfidence < hearingConfidence ? visionConfidence : hearingConfidence;
                if (hearingConfidence <= 0f && visionConfidence <= 0f)
                {
                    NoSenseDown(_enemyManagerSensor, visionConfidence, hearingConfidence);
                    return;
                }
            }
            else if (visionConfidence <= 0f)
            {
                NoSenseDown(_enemyManagerSensor, visionConfidence, hearingConfidence);
                return;
            }

            // Weighted blend, e.g. ratio 0.7, vision 0.5 and hearing 0.2 add 0.35 + 0.06 = 0.41
            // times DeltaTime times SenseUpSpeed, then the result is capped at 1.
            SenseLevel += (visionConfidence * _enemyManagerSensor.VisionHearingSpeedRatio + hearingConfidence * (1f - _enemyManagerSensor.VisionHearingSpeedRatio)) * _enemyManagerSensor.DeltaTime * _enemyManagerSensor.SenseUpSpeed;
            UpdateTime = Time.time;

            SenseLevel = Mathf.Min(SenseLevel, 1f);

            if (_vision != null)
            {
                LastVisualPosition = _vision.Position;
                if (_vision.VisibilityBoneInfos.Count > 0)
                {
                    // Aims at the vision check with the largest Vol.
                    lastSelecedFireToCol = _vision.VisibilityBoneInfos.OrderByDescending(x => x.visionCheckMatching.Vol).FirstOrDefault().visionCheckMatching.Collider;
                }
            }

            _lookedAtLastSensePos = false;

            // OnceSensed latches true the first time the level passes PossibleTargetAtSense.
            _possibleTargetSenseReached = (SenseLevel > _enemyManagerSensor.PossibleTargetAtSense);
            OnceSensed = (_possibleTargetSenseReached ? true : OnceSensed);

            LastSensedPosition = _vision != null ? _vision.Position : LastSensedPosition;
            LastSensedUpdateTime = Time.time;

            // Positive vision is needed to get here, so _vision is non-null; each dummy moves to
            // where its vision check was seen.
            if(OnceSensed && SenseDummyInfos != null)
            {
                foreach (SenseDummyInfo sdi in SenseDummyInfos)
                {
                    foreach (AIVisionVisibilityBone vb in _vision.VisibilityBoneInfos)
                    {
                        if(sdi.MatchingVisionCheck == vb.visionCheckMatching)
                        {
                            sdi.SenseDummyMono.transform.position = vb.SeenAtPosition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decays only when combined confidence is below 0.001 and one of these holds:
        /// OnceSensedSenseLifeTime has passed since the last sense, the last spot was looked at, or
        /// a dummy is visible. Otherwise the level holds. E.g. with lifetime 5 and a sense at t=10,
        /// nothing changes at t=12 with no visible dummy, while at t=16 the level drops by
        /// DeltaTime times NoSenseDownSpeed, floored at 0.
        /// </summary>
        private void NoSenseDown(AISensorEnemyManager _enemyManagerSensor, float _visionConfidence, float _hearingConfidence)
        {
            if (_visionConfidence + _hearingConfidence < 0.001f)
            {
                if (Time.time - LastSensedUpdateTime > _enemyManagerSensor.OnceSensedSenseLifeTime || _lookedAtLastSensePos || IsLookingAtLastSPos(_enemyManagerSensor))
                {
                    SenseLevel -= _enemyManagerSensor.DeltaTime * _enemyManagerSensor.NoSenseDownSpeed;
                    SenseLevel = Mathf.Max(SenseLevel, 0);
                    _possibleTargetSenseReached = (SenseLevel > _enemyManagerSensor.PossibleTargetAtSense);
                }
            }
        }

        private bool IsLookingAtLastSPos(AISensorEnemyManager mgr)
        {
            // True when any dummy's Visibility exceeds LostSenseVisibility.
            return SenseDummyInfos.FirstOrDefault(x => x.Visibility > mgr.LostSenseVisibility) != null;
        }

        public override string ToString()
        {
            return "Is valid " + IsValid + string.Format("Enemy | {0:0.00} | SenseLevel = {1:0.00} | PssblTgt = {2} | LastSensedPos: = {3}", AgentHealth ? AgentHealth.gameObject.name : "noName", SenseLevel, IsPossibleTarget, LastSensedPosition);
        }
    }
}
