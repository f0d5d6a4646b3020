/*
 * Turns living visual stimuli of hostile factions into enemy memory entries, and keeps each
 * entry's sense level fed from vision and nearby hearing. It also turns weapon sounds and damage
 * into suspicion entries and passes the newest suspicions on to friends. The base polling class
 * drives it: OnUpdate handles suspicions, GenerateNAddToMemory adds enemies not yet in memory,
 * CheckValidation updates every stored enemy, and OnInfoRemoveFromMemoryShouldRemove cleans up an
 * entry as it leaves memory. Each enemy entry owns spawned SenseDummyMono objects, which are
 * destroyed when the entry is removed or this agent dies.
 */
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.AI.AIMessages;
using Assets.IntenseTPS.Scripts.AI.AISensors;
using Assets.IntenseTPS.Scripts.AI.Other;
using Assets.IntenseTPS.Scripts.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    /// <summary>
    /// This sensor class to fill AIMemInfoEnemy comparing senses inside memory. Always add new enemies to memory if a enemy sensed. AIMemInfoEnemy will be updated everytime main sensor AISensorVision update.
    /// </summary>
    public class AISensorEnemyManager : AISensorPollingWithAutoMemInfoRemove<AIMemInfoEnemy>
    {
        /// <summary> Vision speed up value. </summary>
        public float SenseUpSpeed => senseUpSpeed;
        /// <summary> Normal status sense down speed value. </summary>
        public float NoSenseDownSpeed => noSenseDownSpeed;
        /// <summary> seen human positions on sight to DummySenses. if they closes with distance sense going up. Ratio to clamp vision speed to hearing. </summary>
        public float VisionHearingSpeedRatio => visionHearingSpeedRatio;
        /// <summary> Limit for targeting. </summary>
        public float PossibleTargetAtSense => possibleTargetAtSense;

        /// <summary> sense of enemy clamps to this value to wait until vision sense go up. </summary>
        public float ClampHearingUntilSense => clampHearingUntilSense;
        public float OnceSensedSenseLifeTime => onceSensedSenseLifeTime;
        public float MixAudioWithSuspicionAtDistance => mixAudioWithSuspicionAtDistance;
        public float MixBulletDamageWithSuspicionAtDistance => mixBulletDamageWithSuspicionAtDistance;
        public float MixBulletDamageWithSuspicionAtAngle => mixBulletDamageWithSuspicionAtAngle;
        public float LostSenseVisibility => lostSenseVisibility;
        public Transform AgentTransform
        {
            get
            {
                // Returns null until an AIBrain is assigned, so callers must handle a missing
                // transform.
                if (ai == null) return null;
                return ai.Transform;
            }
        }

        /// <summary>
        /// Filled lazily on the first GenerateNAddToMemory call that finds living stimuli, because
        /// ai is not available at field initialisation.
        /// </summary>
        private Faction self; // Cache

        /// <summary>
        /// Caps damage suspicions; the count is taken once per OnUpdate, so suspicions added in
        /// that pass are counted by incrementing it.
        /// </summary>
        [SerializeField]
        private int maxDamageSuspicionInfoOnMem = 10;
        [Space]
        [SerializeField]
        private float senseUpSpeed = 1f;
        [SerializeField]
        private float noSenseDownSpeed = 0.5f;
        /// <summary>
        /// Audio info within this many units of a seen enemy's position is folded into that enemy's
        /// hearing confidence in CheckValidation.
        /// </summary>
        [SerializeField]
        private float mixVisionWithHearingAtDistance = 2;
        [Range(0, 1)]
        [SerializeField]
        private float visionHearingSpeedRatio = 0.7f;
        [Range(0, 1)]
        [SerializeField]
        private float possibleTargetAtSense = 0.9f;
        [SerializeField]
        private float onceSensedSenseLifeTime = 3f;
        [Range(0, 1)]
        [SerializeField]
        private float clampHearingUntilSense = 0.6f;
        [SerializeField]
        private float mixAudioWithSuspicionAtDistance = 2.5f;
        [SerializeField]
        private float mixBulletDamageWithSuspicionAtDistance = 3f;
        [SerializeField]
        private float mixBulletDamageWithSuspicionAtAngle = 30f;
        [SerializeField]
        private float lostSenseVisibility = 30f;
        [Space]
        [Header("Friend check")]
        [SerializeField] private short maxSuspicionCheckPerUpdate = 3;
        [SerializeField] private short maxAskCountPerSuspicion = 3;

        /// <summary>
        /// Guards the one-time faction lookup in GenerateNAddToMemory.
        /// </summary>
        private bool factionSeted;

        [SerializeField]
        private SenseDummyMono senseDummyPrefab; //Test stuff

        public override bool OnUpdate()
        {
            base.OnUpdate();

            #region Check Suspicion

            IOrderedEnumerable<AIMemInfoSuspicion> memSuspStimuli;

            // Sorted newest first by UpdateTime, so the friend broadcast below starts with the
            // most recent suspicions.
            memSuspStimuli = ai.Memory.Items.OfType<AIMemInfoSuspicion>().OrderByDescending(x => x.UpdateTime);

            //Audio stimuli suspicion
            List<AIMemInfoAudio> memAudios = ai.Memory.Items.OfType<AIMemInfoAudio>().ToList();
            IEnumerable<AIMemInfoAudioSuspicion> memAudioSuspStimuli = memSuspStimuli.OfType<AIMemInfoAudioSuspicion>();
            foreach (var memAudio in memAudios)
            {
                AIMemInfoAudioSuspicion susp = memAudioSuspStimuli.FirstOrDefault(x => x.MatchingAudioInfo == memAudio);

                // Only weapon sounds with no suspicion already tied to the same audio info produce
                // a new audio suspicion.
                if (memAudio.AudioType == Audio.PlayingAudioType.Weapon && susp == null)
                {
                    if (susp == null)
                        //Add new one.
                        susp = new AIMemInfoAudioSuspicion(memAudio);
                    ai.Memory.Add(new AIMemInfoAudioSuspicion(memAudio));
                }
            }

            //Damage stimuli suspicion
            List<AIMemInfoDamageReceived> memDamageStimuli = ai.Memory.Items.OfType<AIMemInfoDamageReceived>().ToList();
            IEnumerable<AIMemInfoDamageSuspicion> memDamageSuspStimuli = memSuspStimuli.OfType<AIMemInfoDamageSuspicion>();
            int damageSuspCount = memDamageSuspStimuli.Count();
            foreach (var memDS in memDamageStimuli)
            {
                // Damage from a direction within mixBulletDamageWithSuspicionAtAngle of an
                // existing damage suspicion counts as the same source; with 30 degrees, hits from
                // 10 and 35 degrees apart merge and do not merge respectively.
                AIMemInfoDamageSuspicion susp = memDamageSuspStimuli.FirstOrDefault(s => Vector3.Angle(s.DamageMatching.Direction, memDS.Direction) < mixBulletDamageWithSuspicionAtAngle);

                //Check damages that's not blood spots to add them in memory as suspicion.
                if (susp == null)
                {
                    susp = new AIMemInfoDamageSuspicion(memDS);
                    if (damageSuspCount < maxDamageSuspicionInfoOnMem)
                    {
                        ai.Memory.Add(susp);
                        damageSuspCount++;
                    }
                    // The damage record is removed whether or not the cap allowed a new suspicion,
                    // so an unmatched hit leaves memory in this pass; a matched hit stays in
                    // memory.
                    ai.Memory.Remove(memDS);
                }
            }

            //Check suspicion distance and angle to merge them etc... and do messages
            for (int i = 0; i < maxSuspicionCheckPerUpdate && i < memSuspStimuli.Count(); i++)
            {
                // Friends are taken in list order from index 0, so only the first
                // maxAskCountPerSuspicion friends are asked about each suspicion.
                for (int ii = 0; ii < maxAskCountPerSuspicion && ii < ai.Memory.Friends.Count; ii++)
                    ai.Memory.BroadcastMessageToListener(new AIMessageHaveSuspicion(memSuspStimuli.ElementAt(i), ai.Memory), ai.Memory.Friends[ii]); //Send message to friend for sending that they are gainning suspicion about this thing if we are pretty sure.
            }
            #endregion
             
            return true;
        }

        /// <summary>
        /// Returns false when no living human stimulus exists, otherwise true even if nothing new
        /// was added.
        /// </summary>
        protected override bool GenerateNAddToMemory(int _spaceForNew, List<AIMemInfoEnemy> _infosAvailableOnMemory)
        {
            IEnumerable<AIMemInfoVisualStimuliAlive> seenHumanStimuli;
            seenHumanStimuli =
                ai.Memory.
                Items.OfType<AIMemInfoVisualStimuliAlive>().
                Where(x => x.AgentHealth && x.AgentHealth.Health > 0);

            //no humans get out
            if (seenHumanStimuli.Count() == 0) return false;

            if (!factionSeted)
            {
                self = ai.Transform.GetComponent<Common.AgentHealth>().faction;
                factionSeted = true;
            }

            List<AIMemInfoEnemy> newInfos = new List<AIMemInfoEnemy>();
            foreach (AIMemInfoVisualStimuliAlive _visionAlive in seenHumanStimuli) // Find all visible enemys and add. Record if new else ignore
            {
                // Only stimuli whose faction GameManager.Iff accepts against this agent's faction
                // become enemies.
                if (GameManager.Iff(self, _visionAlive.AgentHealth.faction))
                    if (!_visionAlive.IsValid || _visionAlive.Confidence != 0)
                    {
                        // Matching is by AgentHealth reference, so an agent already tracked in
                        // memory gets no second entry here.
                        AIMemInfoEnemy newInfo = _infosAvailableOnMemory.FirstOrDefault(x => x.AgentHealth == _visionAlive.AgentHealth);

                        if (newInfo == null)
                            newInfos.Add(newInfo = new AIMemInfoEnemy(_visionAlive.AgentHealth, senseDummyPrefab));
                    }
            }

            foreach (AIMemInfoEnemy info in newInfos) // Add all new infos to memory
                ai.Memory.Add(info);

            return true;
        }
        /// <summary>
        /// Destroys the dummy GameObjects of every enemy entry still in memory, since they are
        /// scene objects outside the memory list.
        /// </summary>
        public override void OnAgentDead()
        {
            foreach (AIMemInfoEnemy info in ai.Memory.Items.OfType<AIMemInfoEnemy>())
                foreach (var dummy in info.SenseDummyInfos)
                    Destroy(dummy.SenseDummyMono.gameObject);
        }
        /// <summary>
        /// Runs for every stored enemy whether or not it is currently seen; an unseen enemy gets a
        /// null visual stimulus and zero hearing, so UpdateSenseLevel can lower its sense.
        /// </summary>
        protected override bool CheckValidation(List<AIMemInfoEnemy> _enemyInfosMem)
        {
            IEnumerable<AIMemInfoVisualStimuliAlive> memVisualStimuli = ai.Memory.Items.OfType<AIMemInfoVisualStimuliAlive>();
            IEnumerable<AIMemInfoAudio> memAudioStimuli = ai.Memory.Items.OfType<AIMemInfoAudio>();
            IEnumerable<AIMemInfoSuspicion> memSuspStimuli = ai.Memory.Items.OfType<AIMemInfoSuspicion>();

            foreach (AIMemInfoEnemy enemyInfo in _enemyInfosMem) // Add new extra dummy or updates existing one.
            {
                AIMemInfoVisualStimuliAlive visualAlive = memVisualStimuli.FirstOrDefault(x => x.AgentHealth && x.AgentHealth.Equals(enemyInfo.AgentHealth));

                float hearingConfidence = 0;
                if (visualAlive != null)
                {
                    float vConfidence = visualAlive.Confidence;

                    // Copied to a list so the removals inside the loop do not touch the sequence
                    // being iterated.
                    List<AIMemInfoAudio> aStimuli = memAudioStimuli.ToList();
                    foreach (var aInfo in aStimuli) // Seek audio infos if they close to each other
                    {
                        // Each close audio that beats the running maximum is removed and becomes
                        // the new maximum; for close confidences 0.3, 0.5, 0.4 in that order, 0.3
                        // and 0.5 are removed, 0.4 stays, and hearingConfidence ends at 0.5.
                        if (Vector3.Distance(aInfo.Position, visualAlive.Position) < mixVisionWithHearingAtDistance)
                            if (aInfo.Confidence > hearingConfidence)
                            {
                                ai.Memory.Remove(aInfo); // Remove info after using it
                                hearingConfidence = aInfo.Confidence;
                            }
                    }
                }

                // The old flag is kept so AIMessageEnemyFound is sent only on the transition into
                // possible target, not on every update.
                bool wasPtarget = enemyInfo.IsPossibleTarget;

                enemyInfo.UpdateSenseLevel(this, visualAlive, hearingConfidence);

                if (enemyInfo.IsPossibleTarget)
                {
                    if (!wasPtarget)
                        ai.Memory.BroadcastMessageToListeners(new AIMessageEnemyFound(enemyInfo));

                    // Once an enemy is a possible target, any suspicion that MatchingWithEnemy
                    // ties to it is marked invalid so it can be dropped by its own sensor.
                    foreach (AIMemInfoSuspicion suspStimuli in memSuspStimuli)
                        if (suspStimuli.MatchingWithEnemy(enemyInfo, this))
                            suspStimuli.IsUnvalidBySensor = true;
                }
            }

            return true;
        }

        protected override bool OnInfoRemoveFromMemoryShouldRemove(AIMemInfoEnemy _info)
        {
            // An enemy that faded below the lost-sense threshold while still alive, present in the
            // scene and sensed at least once leaves a lost-enemy suspicion behind; one seen dead
            // does not.
            if (_info.SenseLevel < AIMemInfoEnemy._lostSenseEpsilon && !_info.SeenAsDead && _info.AgentHealth && _info.Transform && _info.OnceSensed)
                ai.Memory.Add(new AIMemInfoLostEnemySuspicion(_info));

            // Dummies are destroyed here because the entry that owns them is leaving memory.
            foreach (var dummy in _info.SenseDummyInfos)
                Destroy(dummy.SenseDummyMono.gameObject);

            var suspStimuli = ai.Memory.Items.OfType<AIMemInfoSuspicion>();
            foreach (AIMemInfoSuspicion suspStimulus in suspStimuli)
                if (suspStimulus.MatchingWithEnemy(_info, this))
                    suspStimulus.IsUnvalidBySensor = true;

            // Listeners learn of a death only when the entry is removed, not when SeenAsDead is
            // first set.
            if (_info.SeenAsDead)
                ai.Memory.BroadcastMessageToListeners(new AIMessageEnemyDead(_info));

            return true;
        }
    }
}
