/*
 * Drives a humanoid's head and body look-at IK from the current LookIKController. Update is a
 * two-state machine: it stays idle until the controller can look and has a positive target weight.
 * While active, each frame it smooths the overall weight and turns the look target into horizontal
 * and vertical angles around the root. It then smooths and clamps those angles and rebuilds a
 * point at LookRadius from head height. OnAnimatorIK passes that point and the smoothed weights to
 * the Animator, and CreateController builds controllers from LookIKProps picked by ID.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.LookIK
{
	public class LookIKManager : LayeredManagerBase<LookIKController>
	{

		#region private serialized DS

		/// <summary>
		/// Awake uses the first entry as startup props, so the list must hold at least one element.
		/// </summary>
		[SerializeField] List<LookIKProps>	PredefinedLookIKProps;

		[SerializeField] protected float			bodyWeightDampTime = 0.15f;
		[SerializeField] protected float			headWeightDampTime = 0.15f;

		#endregion

		#region Private

		/// <summary>
		/// True while IK is being applied; set once a look request appears and cleared only after
		/// the weight fades below _ikEps.
		/// </summary>
		protected bool lookEnabled;

		protected float			weight;
		protected float			weightVel;
		

		protected float			bodyWeight;
		protected float			bodyWeightVel;
		
		protected float			headWeight;
		protected float			headWeightVel;
		

		protected Vector3 ikLookPos;
		protected Vector3 lookPos;

		protected Transform headTransform;

		#region looking vector angles

		/// <summary>
		/// Smoothed look angles in degrees, with x horizontal and y vertical, the reverse of the
		/// order GetTargetAnglesVH returns.
		/// </summary>
		protected Vector2 cAngles_H_V;
		protected Vector2 cAnglesVel;

		#endregion


		/// <summary>
		/// Below this value a weight counts as zero, both for ending the look and for sending the
		/// angles back to straight ahead.
		/// </summary>
		protected static float _ikEps = 0.005f; //this is good enough

		#endregion

		#region cached

		protected Transform transform;
		protected Animator animator;

		#endregion


		/// <summary>
		/// If the rig is not humanoid or has no head bone, the object is deactivated. Startup still
		/// uses a controller that cannot look, so nothing happens until another controller allows
		/// looking.
		/// </summary>
		void Awake()
		{
			transform = GetComponent<Transform>();
			animator = GetComponent<Animator>();
			headTransform = animator.GetBoneTransform(HumanBodyBones.Head);
			
			//if it is not human or there is no head, disable instance
			if (!animator.isHuman || !headTransform)
			{
				gameObject.SetActive(false);
			}

			StartUp( new LookIKController(PredefinedLookIKProps[0], false) );

			controller.CanLookAt = false;
		}



		public void Update()
		{
			if (lookEnabled)		//if look enabled last update
			{
				//smooth between nothing and controller.weight, based on whether the weight is increasing or decreasing
				weight = Mathf.SmoothDamp(weight, (controller.CanLookAt) ? controller.targetWeight : 0f,
					ref weightVel, (weight<controller.targetWeight) ? 
						controller.SerializedProps.EnableDampTime : controller.SerializedProps.DisableDampTime);
				
				//get the look at point, equal to the transform if there is one, otherwise equal to position
				lookPos = (controller.lookAtTransform!=null) ? controller.lookAtTransform.position : controller.lookAtPosition;
				
				//let another controller for example aiming controller to know where it is looking at
				DefController.lookAtPosition = lookPos;

				var animHeadPos = animator.GetBoneTransform(HumanBodyBones.Head).position;
				// Uses the animated head's height but the root's x and z, so the angles are
				// measured around the character's vertical axis.
				var headPos = new Vector3(transform.position.x, animHeadPos.y, transform.position.z);
				Debug.DrawRay(headPos, lookPos-headPos, Color.blue);
				var angles_VH = GetTargetAnglesVH(lookPos, headPos, transform);

				//add serialized additional angle
				angles_VH += controller.additionalVHAngles;

				//target angles to look at
				if(controller.targetWeight < _ikEps)
				{
					cAngles_H_V = Vector2.SmoothDamp(cAngles_H_V, Vector2.zero, ref cAnglesVel,
						controller.SerializedProps.AngleRotateBackDampTime, float.MaxValue,Time.deltaTime);
				}
				else
				{
					cAngles_H_V = Vector2.SmoothDamp(cAngles_H_V, new Vector2(angles_VH.y, angles_VH.x), ref cAnglesVel,
						controller.SerializedProps.AngleRotateDampTime, float.MaxValue,Time.deltaTime);
				}

				// Only the horizontal angle is limited; the vertical angle is left unclamped.
				cAngles_H_V.x = Mathf.Clamp(cAngles_H_V.x, -controller.SerializedProps.MaxLookTAngleHorizontal, 
					controller.SerializedProps.MaxLookTAngleHorizontal);



				//where to look at using angle
				var directionH = Quaternion.AngleAxis(cAngles_H_V.x, transform.up) * transform.forward;
				// Rotating by the negative vertical angle about the right axis tilts forward
				// upward for targets above the head, which get positive angles.
				var directionV = Quaternion.AngleAxis(-cAngles_H_V.y, transform.right) * transform.forward;
				
				var posH = headPos + (directionH * controller.SerializedProps.LookRadius);
				// The final point takes x and z from the horizontal ray and y from the vertical
				// ray.
				var posV = headPos + (directionV * controller.SerializedProps.LookRadius);
				
				var additionAngleStart = controller.additionalVHAngles.x + controller.SerializedProps.AddDownIkStartAngle;
				// Looking below the start angle lowers the IK point further. Example with no added
				// angle and a start of -27: at -40 the factor is (-13)/(-27) ≈ 0.48, so the point
				// drops about 5.3 of the 11 maximum. Lerp clamps the factor, so the full drop is
				// reached at -54.
				if (cAngles_H_V.y < additionAngleStart)
				{
					var dp = Mathf.Lerp(0f, controller.SerializedProps.MaxAddDownPos, 
						((cAngles_H_V.y - additionAngleStart) / additionAngleStart));
					ikLookPos = new Vector3(posH.x, posV.y - dp, posH.z);
				}
				else
				{
					ikLookPos = new Vector3(posH.x, posV.y, posH.z);
				}

				headWeight = Mathf.SmoothDamp(headWeight, controller.SerializedProps.HeadWeight, ref headWeightVel, headWeightDampTime);
				bodyWeight = Mathf.SmoothDamp(bodyWeight, controller.SerializedProps.BodyWeight, ref bodyWeightVel, bodyWeightDampTime);

				if ( weight < _ikEps )		//if there is no more look weight, set enabled to false
				{
					lookEnabled = false;
				}
			}
			else
			{
				//only look if there is a weight available, and it is also able to look at
				if ( controller.targetWeight > 0f && controller.CanLookAt )
				{
					lookEnabled = true;
				}
			}
		}

		/// <summary>
		/// Returns (vertical, horizontal) in degrees. Vertical is the angle between the flat and
		/// full directions to the target, positive when the target is above. Horizontal is measured
		/// from the root's forward and is positive to the right: with forward (0,0,1) and a target
		/// at (1,0,0), the cross product's y is -1, giving +90.
		/// </summary>
		public static Vector2 GetTargetAnglesVH(Vector3 lookPos, Vector3 headPos, Transform rootTransform)
		{
			headPos = new Vector3(rootTransform.position.x, headPos.y, rootTransform.position.z);
            var toGoH = (-headPos + new Vector3(lookPos.x, headPos.y, lookPos.z)).normalized;
            var toGoV = (-headPos + lookPos).normalized;
            var transformForward = rootTransform.forward;

			var angleV = Mathf.Sign(Vector3.Dot(-toGoV, -Vector3.up)) * Vector3.Angle(toGoV, toGoH);

			var angleH = ((Vector3.Cross(toGoH, transformForward).y > 0) ? -1 : 1) * Vector3.Angle(toGoH, transformForward);

			return new Vector2(angleV, angleH);
		}

        public void OnAnimatorIK(int layerIndex)
		{
			//if looking is enabled do it
			if (lookEnabled)
			{
				// IK is applied only on the base layer.
				if (layerIndex!=0)
				{
					return;
				}
				animator.SetLookAtPosition(ikLookPos);
				animator.SetLookAtWeight(weight, bodyWeight, headWeight, 0f, 0.1f);
			}
		}


		#region overrides

		/// <summary>
		/// A null message or list gives the default props. Otherwise the first props whose ID
		/// equals the message is used, falling back to the default props. If building that fallback
		/// throws, null is returned.
		/// </summary>
		public override LookIKController CreateController(string _message = null)
		{
			if (PredefinedLookIKProps == null || _message == null)
			{
				return new LookIKController(DefController.SerializedProps);
			}
			else
			{
				foreach (var props in PredefinedLookIKProps)
				{
					if (props && props.ID==_message)
					{
						return new LookIKController(props, true);
					}
				}
				try
				{
					return new LookIKController(DefController.SerializedProps, true);
				}
				catch
				{
					return null;
				}

			}
		}

		/// <summary>
		/// Keeps the default props but cannot look, so Update fades the weight to zero and then
		/// goes idle.
		/// </summary>
		public override LookIKController CreateSelfDisablerController()
		{
			return new LookIKController(DefController.SerializedProps, false);
		}

		#endregion

	}
}
