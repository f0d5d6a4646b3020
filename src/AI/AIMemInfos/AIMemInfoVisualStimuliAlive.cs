/*
 * Visual stimulus for a living agent. Alongside the base visibility it keeps one
 * AIVisionVisibilityBone per vision check of that agent, created in the same order, to record each
 * part's visibility and where it was seen. Validity depends only on the health component and the
 * game object still existing.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public class AIVisionVisibilityBone
    {
        public AIVisionCheck visionCheckMatching { get; private set; }
        public float visibility { get; set; }
        public Vector3 SeenAtPosition { get; set; }

        public AIVisionVisibilityBone(AIVisionCheck _visionCheckMatching)
        {
            visionCheckMatching = _visionCheckMatching;
        }
    }

    public class AIMemInfoVisualStimuliAlive : AIMemInfoVisualStimuli
    {
        public AgentHealth AgentHealth { get; private set; }
        public List<AIVisionVisibilityBone> VisibilityBoneInfos { get; private set; }
        public override bool IsValid
        {
            get
            {
                // Does not call the base check; a destroyed object fails the Unity truthiness
                // test.
                return AgentHealth && StimuliGo;
            }
        }
        
        public AIMemInfoVisualStimuliAlive(GameObject _stimuliGo, AgentHealth _agentHealth) : base(_stimuliGo)
        {
            AgentHealth = _agentHealth;
            VisibilityBoneInfos = new List<AIVisionVisibilityBone>();
            // AgentHealth must be non-null here, since its vision checks are read at construction.
            foreach (AIVisionCheck _vChk in AgentHealth.AiVisionChecks)
            {
                VisibilityBoneInfos.Add(new AIVisionVisibilityBone(_vChk));
            }
        }

        public override string ToString()
        {
            return string.Format("VisualAlive | GO = {0:0.00} | Position : {1}| Visibility = {2:0.00} | LastKPos: {3}", StimuliGo ? StimuliGo.name : "NoName", Position, Visibility, LastVisiblePosition);
        }
    }
}
