using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// Per-agent scratchpad of facts. Each fact's survive time decides which housekeeping call
    /// removes it.
    /// </summary>
    public sealed class AIBlackboard
    {
        #region Fields

        //Do not use this function, it exist for debug purposes mainly.
        public System.Collections.ObjectModel.ReadOnlyCollection<AIBbDataWrapper> DataWrappers { get { return dataWrappers.AsReadOnly(); } }

        #region Private

        private List<AIBbDataWrapper> dataWrappers;

        #endregion Private

        #endregion Fields

        #region Properties

        public int Count
        {
            get
            {
                return dataWrappers.Count;
            }
        }

        #endregion Properties

        #region Constructors

        public AIBlackboard()
        {
            dataWrappers = new List<AIBbDataWrapper>();
        }

        #endregion Constructors

        #region Public Functions

        /// <summary>
        /// Called when ai dies
        /// </summary>
        public void OnAgentDead()
        {
            dataWrappers.Clear();
        }

        /// <summary>
        /// Remove bbdata with provided reference.
        /// </summary>
        /// <param name="bbdata"></param>
        public void RemoveBBData(AIBbData bbdata)
        {
            // Removes only the first wrapper holding this exact reference. A fact added twice
            // leaves one copy behind.
            if (bbdata == null) return;
            for (int i = 0; i < dataWrappers.Count; i++)
            {
                if (dataWrappers[i].Data == bbdata)
                {
                    dataWrappers.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Called after every ai update
        /// </summary>
        public void OnAfterUpdate()
        {
            // Quick facts last one brain update. Quick is also the default survive time in Add.
            dataWrappers.RemoveAll(x => x.SurviveTime == BlackboardDataSurviveTime.Quick);
        }

        /// <summary>
        /// Called when replaning happens
        /// </summary>
        public void OnReplan()
        {
            // UntilReplan facts are dropped whenever the brain adopts a new plan.
            dataWrappers.RemoveAll(x => x.SurviveTime == BlackboardDataSurviveTime.UntilReplan);
        }

        /// <summary>
        /// Remove all items of given type. An example can be Remove<AIBBTransform>()
        /// </summary>
        public void RemoveAllItemsOfType<T>() where T : AIBbData
        {
            dataWrappers.RemoveAll(x => x.Data is T);
        }

        /// <summary>
        /// Gets first instance of data with provided type
        /// </summary>
        public T GetBBData<T>() where T : AIBbData
        {
            // Subclasses match as well. The oldest matching entry is returned, because Add always
            // appends.
            AIBbDataWrapper item = dataWrappers.FirstOrDefault(x => x.Data is T);

            if (item == null)
            {
                return null;
            }

            return item.Data as T;
        }

        /// <summary>
        /// Gets first instance of data with provided type and output surviveTime with out parameter
        /// </summary>
        public bool GetBBDataWithSurviveTime<T>(out T _data, out BlackboardDataSurviveTime _surviveTime) where T : AIBbData
        {
            _data = null;
            // These defaults are what callers get when nothing matches, so check the return value
            // first.
            _surviveTime = BlackboardDataSurviveTime.Quick;

            foreach (var item in dataWrappers)
            {
                // An entry whose Data is null never matches.
                if (item.Data as T != null)
                {
                    _data = item.Data as T;
                    _surviveTime = item.SurviveTime;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets all Datas of provided type
        /// </summary>
        public List<T> GetAllBBDatasOfType<T>() where T : AIBbData
        {
            // Always a new list, empty when nothing matches, so callers may change it freely.
            List<T> bbdatas = new List<T>();
            foreach (var data in dataWrappers)
            {
                if (data.Data is T)
                {
                    bbdatas.Add(data.Data as T);
                }
            }

            return bbdatas;
        }

        /// <summary>
        /// Adds bbdata to blackboard.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">Data to add</param>
        public void Add<T>(T bbdata, BlackboardDataSurviveTime _surviveTime = BlackboardDataSurviveTime.Quick) where T : AIBbData
        {
            // There is no duplicate check. Adding the same type twice keeps both, and the Get
            // methods return the earlier one.
            dataWrappers.Add(new AIBbDataWrapper(bbdata, _surviveTime));
        }

        #endregion Public Functions
    }
}
