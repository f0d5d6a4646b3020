/*
 * Tracks one suppression danger for the agent. Every enemy-bullet memory raises its level by the
 * bullet's AngleConfidence times suppressDangerUpSpeedMax and is then taken out of memory. Once
 * more than supressDangerDownAfterTime seconds have passed since the danger's UpdateTime, the
 * level decays each update. While the level is about 1 or more, the danger is published on the
 * blackboard as the selected danger and its type is written to haveDangerType; otherwise NoDanger
 * is written. Goals are reevaluated only when a danger appears where none was selected the
 * previous update.
 */
using Assets.IntenseTPS.Scripts.AI.AIBbDatas;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISystems
{
    public class AISystemDangerChecker : AISystem
    {
        [SerializeField] private float suppressDangerUpSpeedMax = 0.2f;
        [SerializeField] private float supressDangerDownAfterTime = 1f;
        [SerializeField] private float supressDangerDownSpeed = 0.05f;
        private AIMemInfoDanger staticSupressDangerInfo;

        public override void OnAIStart(AIBrain ai)
        {
            base.OnAIStart(ai);

            // A single suppression danger is created and kept in memory for the agent's life.
            ai.Memory.Add(staticSupressDangerInfo = new AIMemInfoDanger(AIDangerType.Supressed));
        }

        public override void OnUpdate(out bool needToReplan, out bool needToReevaluateGoals)
        {
            needToReevaluateGoals = false;

            var lastFrameChosenInfo = ai.Blackboard.GetBBData<AIBbDataSelectedMemInfo<AIMemInfoDanger>>();

            ai.Blackboard.RemoveAllItemsOfType<AIBbDataSelectedMemInfo<AIMemInfoDanger>>();

            // Iterates a copy, so removing bullets from memory inside the loop does not disturb
            // the enumeration.
            foreach (var projectileInfo in ai.Memory.Items.OfType<AIMemInfoEnemyBullet>().ToList())
            {
                // For example, AngleConfidence 0.5 with the default 0.2 adds 0.1, so ten such
                // bullets raise the level by 1.
                staticSupressDangerInfo.DangerLevel += projectileInfo.AngleConfidence * suppressDangerUpSpeedMax;
                ai.Memory.Remove(projectileInfo);
            }

            if (Time.time - staticSupressDangerInfo.UpdateTime > supressDangerDownAfterTime)
            {
                staticSupressDangerInfo.DangerLevel -= DeltaTime * supressDangerDownSpeed;
            }

            AIBbDataSelectedMemInfo<AIMemInfoDanger> dBbData = null;
            // The threshold works out to 0.999, so a level of exactly 1 counts as a danger.
            if (staticSupressDangerInfo.DangerLevel > 2f - 1f - 0.001f)
            {
                dBbData = new AIBbDataSelectedMemInfo<AIMemInfoDanger>(staticSupressDangerInfo);
                // Quick survival time, but the entry is also removed at the start of every update
                // and re-added while the danger lasts.
                ai.Blackboard.Add(dBbData, BlackboardDataSurviveTime.Quick);
            }

            if (dBbData != null)
            {
                ai.WorldState.SetKey(AIWorldKeys.haveDangerType, dBbData.SelectedMemInfo.DangerType);

                // Goals are reevaluated only on the change from no danger to danger, not on every
                // frame that danger persists.
                if (lastFrameChosenInfo == null || lastFrameChosenInfo.SelectedMemInfo == null || lastFrameChosenInfo.SelectedMemInfo.DangerType == AIDangerType.NoDanger)
                {
                    needToReevaluateGoals = true;
                }
            }
            else
            {
                ai.WorldState.SetKey(AIWorldKeys.haveDangerType, AIDangerType.NoDanger);
            }

            // This system never asks for a replan.
            needToReplan = false;
        }
    }
}
