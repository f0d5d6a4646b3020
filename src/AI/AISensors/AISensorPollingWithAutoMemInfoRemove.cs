/*
 * Keeps a capped, expiring set of one memory info type for a polling sensor. Each update lets the
 * subclass fill the free slots, then revalidate the stored infos, then sweeps out infos that are
 * too old or invalid, passing each through an overridable hook before removal. The update reports
 * activity when generation or validation did.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public abstract class AISensorPollingWithAutoMemInfoRemove<T_MemInfo> : AISensorPolling where T_MemInfo : AIMemInfo
    {
        [SerializeField]
        private float infoExpireTime = 20;
        [SerializeField]
        private int maxInfoOnMemory = 10;

        protected abstract bool GenerateNAddToMemory(int _spaceForNew, List<T_MemInfo> _infosAvailableOnMemory);

        public override bool OnUpdate()
        {
            // The query is deferred, so each Count() and ToList() below re-runs it against memory
            // as it is at that moment.
            var memoryInfos = ai.Memory.Items.OfType<T_MemInfo>().OrderBy(x => x.UpdateTime);
            // Example: with 10 allowed and 7 stored, 3 slots are offered; at 10 or more stored,
            // generation is skipped.
            var availableSpace = maxInfoOnMemory - memoryInfos.Count();
            var generatedNAdded = false;
            var checkValidation = false;
            if (availableSpace > 0)
            {
                generatedNAdded = GenerateNAddToMemory(availableSpace, memoryInfos.ToList());
            }
            if (memoryInfos.Count() > 0)
            {
                checkValidation = CheckValidation(memoryInfos.ToList());
            }
            var removedList = new List<T_MemInfo>();
            foreach (var info in ai.Memory.Items.OfType<T_MemInfo>())
            {
                // Example: with a 20 second expiry, an info last updated at time 5 is timed out
                // from time 25.1 on.
                if (Time.time - info.UpdateTime > infoExpireTime)
                {
                    info.TimedOut = true;
                    removedList.Add(info);
                }
                else if (!info.IsValid && info.UpdateTime != Time.time /*Means saved on this check tick*/)
                {
                    // An invalid info lands here only if it was not updated this frame, since
                    // Time.time stays fixed within a frame; a fresh info survives until a later
                    // tick.
                    removedList.Add(info);
                }
            }
            foreach (var removedInfo in removedList)
            {
                if (OnInfoRemoveFromMemoryShouldRemove(removedInfo))
                {
                    ai.Memory.Remove(removedInfo);
                }
            }

            return generatedNAdded || checkValidation;
        }

        protected virtual bool CheckValidation(List<T_MemInfo> _infosAvailableOnMemory)
        {
            return false;
        }

        protected virtual bool OnInfoRemoveFromMemoryShouldRemove(T_MemInfo _info)
        {
            return true;
        }
    }
}
