/*
 * Holds one named set of look-IK tuning: target radius, weight fade times, horizontal angle limit,
 * downward-offset settings, angle smoothing times and body and head weights. LookIKManager reads
 * these values every frame and picks a set by matching ID.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK
{
	public class LookIKProps : LayeredManagerPropsScriptableObject
	{

		[SerializeField]
		private string iD;

		/// <summary>
		/// Compared for exact equality with the message passed to LookIKManager.CreateController.
		/// </summary>
		public string ID => iD;


		public float LookRadius => lookRadius;
		public float EnableDampTime => enableDampTime;
		public float DisableDampTime => disableDampTime;
		public float MaxLookTAngleHorizontal => maxLookTAngleHorizontal;
		public float AddDownIkStartAngle => addDownIkStartAngle;
		public float MaxAddDownPos => maxAddDownPos;
		public float AngleRotateDampTime => angleRotateDampTime;
		public float AngleRotateBackDampTime => angleRotateBackDampTime;
		public float BodyWeight => bodyWeight;
		public float HeadWeight => headWeight;

		#region Serialized Fields

		[SerializeField] float lookRadius = 40f;
		[SerializeField] float enableDampTime = 15f;
		[SerializeField] float disableDampTime = 15f;

		[Space]
		[Range(0, 140f), SerializeField] float maxLookTAngleHorizontal = 75f;

		[Space]
		[Range(-90, 0), SerializeField] float addDownIkStartAngle = -27f;
		[SerializeField] float maxAddDownPos = 11f;

		[Space]
		[SerializeField] float angleRotateDampTime = 10f;
		[SerializeField] float angleRotateBackDampTime = 4.5f;

		[Space]
		[Range(0f, 1f), SerializeField] float bodyWeight = 1f;
		[Range(0f, 1f), SerializeField] float headWeight = 1f;

		#endregion

    }
}
