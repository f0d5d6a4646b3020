using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK
{
	public class LookIKController
	{
		public LookIKProps SerializedProps { get; set; }

		public LookIKController(LookIKProps _props, bool _canLookAt = true)
		{
			SerializedProps = _props;
			CanLookAt = _canLookAt;
		}


		/// <summary>
		/// 1f for looking at full weight, 0f for not looking completely
		/// between 0 and 1 for looking based on weight
		/// </summary>
		public float targetWeight { get; set; }

		/// <summary>
		/// If a look at transform is assigned specify here
		/// </summary>
		public Transform lookAtTransform { get; set; }

		/// <summary>
		/// If a look at position is assigned specify here
		/// </summary>
		public Vector3 lookAtPosition { get; set; }


		/// <summary>
		/// additional angles to rotate for creating more natural animation
		/// </summary>
		public Vector2 additionalVHAngles { get; set; }

		/// <summary>
		/// If Can't Look At, targetWeight is useless and don't look at all
		/// </summary>
		public bool CanLookAt { get; set; }
	}
}
