/*
 * Generic selector that picks the valid memory info of type T_MemInfo with the highest confidence
 * and keeps it on the blackboard as the selected entry. Each update it removes the previous entry
 * and calls OnDeselected. It then searches again if there was no valid previous choice or
 * targetSwitchMinInterval has passed, and otherwise re-adds the previous choice and calls
 * OnSelected. A replan is requested only when the chosen info differs from the last one chosen.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISystems
{
    public abstract class AISystemSelector<T_MemInfo> : AISystem
        where T_MemInfo : AIMemInfo
    {
        [SerializeField] private float targetSwitchMinInterval = 5f;
        private float _lastTargetSelectedAt = float.MinValue;
        T_MemInfo lastEnemy;
        
        public override void OnUpdate(out bool needToReplan, out bool needToReevaluateGoals)
        {
            needToReplan = false;
            needToReevaluateGoals = false;
            
            // Both reads return the entry left by the previous update, before the removal below.
            var lastFrameChosenInfo = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<T_MemInfo>>();
            var currentFrameChosenInfo = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<T_MemInfo>>();
            ai.Blackboard.RemoveAllItemsOfType<AIBbDataSelectedMemInfo<T_MemInfo>>();
            ai.Blackboard.RemoveBBData(currentFrameChosenInfo);
            // Subclasses clear their state here; OnSelected restores it later in the same update
            // when something is selected.
            OnDeselected();

            // With the default interval of 5, a choice made at t = 10 is kept until t passes 15,
            // unless it stops being valid earlier.
            if (lastFrameChosenInfo == null || lastFrameChosenInfo.SelectedMemInfo == null || !lastFrameChosenInfo.SelectedMemInfo.IsValid ||
                Time.time - _lastTargetSelectedAt > targetSwitchMinInterval)
            {
                var memTs = ai.Memory.Items.OfType<T_MemInfo>();

                T_MemInfo chosenInfo = null;
                // Starting at -1 lets an info with confidence 0 be chosen. Invalid infos are
                // skipped, and on a tie the first one found is kept.
                float mostConfidenceValue = -1f;
                foreach (var memInfoTarget in memTs)
                {
                    if (memInfoTarget.IsValid && memInfoTarget.Confidence > mostConfidenceValue)
                    {
                        mostConfidenceValue = memInfoTarget.Confidence;
                        chosenInfo = memInfoTarget;
                    }
                }

                // If nothing valid is found, no entry is re-added, so the state set by
                // OnDeselected stays and the next update searches again.
                if (chosenInfo != null)
                {
                    _lastTargetSelectedAt = Time.time;
                    // Reference comparison, so re-picking the same info after the interval does
                    // not trigger a replan.
                    if (lastEnemy != chosenInfo)
                    {
                        needToReplan = true;
                        lastEnemy = chosenInfo;
                    }
                    
                    ai.Blackboard.Add<AIBbDataSelectedMemInfo<T_MemInfo>>(new AIBbDataSelectedMemInfo<T_MemInfo>(chosenInfo),
                        BlackboardDataSurviveTime.UntilRemove);
                    
                    OnSelected(chosenInfo);
                }
            }
            else if (currentFrameChosenInfo != null)
            {
                // Still inside the interval with a valid previous choice, so it is carried over
                // without a new search.
                ai.Blackboard.Add<AIBbDataSelectedMemInfo<T_MemInfo>>(new AIBbDataSelectedMemInfo<T_MemInfo>(currentFrameChosenInfo.SelectedMemInfo),
                    BlackboardDataSurviveTime.UntilRemove);
                
                OnSelected(currentFrameChosenInfo.SelectedMemInfo);
            }
        }

        protected virtual void OnDeselected() { }
        protected virtual void OnSelected(T_MemInfo _info) { }
    }
}
