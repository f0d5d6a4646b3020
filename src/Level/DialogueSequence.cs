using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Other;

/// <note> 这是由文档创建菜单创建的</note>
/// ScritableObject Assets in unity;
/// This script is for story dialogue!
namespace Assets.IntenseTPS.Scripts.Level
{
	[CreateAssetMenu(fileName = "DialogueSequence", menuName = "ScriptableObjects/DialogueSequence", order = 1)]
	public class DialogueSequence : ScriptableObjectCommon
    {
		public bool important = false;
		public bool poltDialogue = false;
		public int missionCode = 0, phasesCode = 0;
		public int patchToUnlockId = -1;//for achievement unclock
        public List<DialogueLine> dialogueSequence;

	}
}
