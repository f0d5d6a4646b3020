/*
 * Holds the tuning for humanoid locomotion: the animator speed-parameter damp time, the
 * locomotion-style value, whether a plant-turn animation exists, the turning thresholds and damp
 * times, and separate walk, run and sprint speed settings, all exposed as read-only properties.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion
{
	public class LocomotionControlProps : LayeredManagerPropsScriptableObject
	{

		#region Serialize Fields

		[SerializeField] float				animSpeedParamDampTime = 0.15f;
		[SerializeField] int				animatorLocomStyle;
		[SerializeField] bool				hasPlantTurnAnimation;
		[SerializeField] float				turnedMoveForceTurnAtAngle = 100f;
		[SerializeField] float				turnedMoveForceTurnDampTime = 0.05f;
		[SerializeField] float				turnedMoveIdleSmoothTurnDampTime = 0.1f;

		[Space]
		[SerializeField] LocomotionSpeedProps	walk;
		[SerializeField] LocomotionSpeedProps	run;
		[SerializeField] LocomotionSpeedProps	sprint;

		#endregion

		#region Public Access

		public float				AnimSpeedParamDampTime => animSpeedParamDampTime;
		public bool					HasPlantTurnAnimation => hasPlantTurnAnimation;

		/// <summary>
		/// A speed mode counts as disabled when its LocomotionSpeedProps asset is left unassigned,
		/// so leaving "walk" empty turns walking off.
		/// </summary>
		public bool					WalkDisabled => Walk==null;
		public LocomotionSpeedProps	Walk => walk;

		public bool					RunDisabled => Run==null;
		public LocomotionSpeedProps	Run => run;

		public bool					SprintDisabled => Sprint == null;
		public LocomotionSpeedProps	Sprint => sprint;

		public int					AnimatorLocomotionStyleParam => animatorLocomStyle;

		public float				TurnedMoveForceTurnAtAngle => turnedMoveForceTurnAtAngle;
		public float				TurnedMoveForceTurnDampTime => turnedMoveForceTurnDampTime;
		public float				TurnedMoveIdleSmoothTurnDampTime => turnedMoveIdleSmoothTurnDampTime;

		#endregion
	}
}
