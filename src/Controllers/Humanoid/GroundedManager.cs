/*
 * Tracks whether a humanoid is standing on ground, manages an energy pool spent by running,
 * jumping and kicking, and resolves kicks against nearby agents and physics objects. OnAnimatorIK
 * runs CheckGrounded on the base layer, which casts three short downward rays and passes the
 * result to the Animator. FixedUpdate drains or refills energy only while the character is
 * grounded and not kicking. Kick sets the animator flag, spends energy and starts a cooldown
 * coroutine; the kick then ends through KickProcess, either with a hit test or without one if it
 * is still active when the cooldown runs out. Every energy change is sent to the HUD as rounded
 * integers.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid
{
	public class GroundedManager : MonoBehaviour
	{

		[SerializeField]
		LayerMask groundedMask;
		public float k_RayLength = 0.5f;
		public float fall_RayLength = 1f;
		public float minDamageSpeed = 8f;

		[Space] public AudioSource jumpSound;
		public float jumpForce = 300f;
		/// <summary>
		/// Scales jumpForce in Jump; for example, 300 with a multiplier of 1.5 gives an impulse of
		/// 450.
		/// </summary>
		[HideInInspector]
		public float jumpMuit = 1f;

		[Header("***Energy***")]
		public bool infiniteEnergy;
		public float maxEnergy = 100f;
		public float curEnergy = 100f;
		public float kickEnergy = 10f;
		public float jumpEnergy = 10f;
		public float minrunEnergy = 10f;
		public float energyRecoverPerSec = 1f;
		public float runEnergyPerSec = 1f;
		/// <summary>
		/// Hidden from the Inspector; while this is true and the character is grounded and not
		/// kicking, FixedUpdate drains energy at runEnergyPerSec instead of recovering it.
		/// </summary>
		[HideInInspector]
		public bool energyRuning = false;


		[Header("***Kick***")]
		public AudioSource hitObjectSound;
		public AudioSource hitSound;
		public AudioSource kickSound;
		public GameObject hitFx;
		public float kickDamage = 200f;
		public float kickForce = 20f;
		public Transform kickCheckPiont;
		public float kickCheckRadius = 1f;
		public float kickColdTime = 2f;
		public Transform meleeWeaponHostModle;
		public Transform meleeWeaponInHandModle;
		public LayerMask kickMask;

		/// <summary>
		/// Cleared by Kick and restored only by KickErroCheck after kickColdTime, so at most one
		/// kick can start per cooldown period.
		/// </summary>
		bool canKick = true;

		static readonly int param_LocomStyle = Animator.StringToHash("LocomotionStyle");
		static readonly int param_Grounded = Animator.StringToHash("Grounded");
		static readonly int param_Kick = Animator.StringToHash("Kick");

		private Player.PlayerMenuNHudManager playerHud;

		private Animator m_Animator;
		private Transform m_Transform;
		private CapsuleCollider m_CapCollider;
		private Common.AgentHealth health;
		private Rigidbody m_rigidbody;
		private FootStep m_footStep;
		private int m_LayerMask; // Mask that filters ground only
		/// <summary>
		/// Seconds counted while _onAir is set; it resets after passing 2.
		/// </summary>
		float aritimer;

		bool _isKicking = false;
		private bool _onAir;
		private bool firstCheckDone; // Set after first ground check, on Animator_OnAnimatorIK
		private bool m_grounded;
		/// <summary>
		/// Lifts the capsule-bottom ray origin above the capsule's lowest point, so the ray does
		/// not start inside the ground collider, where a raycast would not detect it.
		/// </summary>
		private const float k_RayError = 0.12f;

		public bool IsGrounded
		{
			get
			{
				// Before the first ground check this reports true, so Jump and energy recovery
				// work in the frames before any IK pass has run.
				return !(firstCheckDone) || m_grounded;
			}
			private set
			{
				m_grounded = value;
			}
		}

		private void Awake()
		{
			// Registers itself with a LocomotionManager on the same object, if there is one.
			LocomotionManager lm = GetComponent<LocomotionManager>();
			if (lm)
			{
				lm.groundedManager = this;
			}
			playerHud = GetComponent<Player.PlayerMenuNHudManager>();
			m_Animator = GetComponent<Animator>();
			// Grounding and kicking both read the Animator, so without one the component removes
			// itself and the remaining references stay unset.
			if (!m_Animator)
			{
				Destroy(this);
				return;
			}

			m_Transform = m_Animator.transform;
			health = GetComponent<AgentHealth>();
			m_rigidbody = GetComponent<Rigidbody>();
			m_CapCollider = GetComponent<CapsuleCollider>();
			m_footStep = GetComponent<FootStep>();
			// LayerMask converts implicitly to its int bitmask, which the raycasts use.
			m_LayerMask = groundedMask;
			// Energy starts full whatever curEnergy was serialized as.
			curEnergy = maxEnergy;
		}


		void FixedUpdate()
		{
			// Energy changes only while grounded and not mid-kick, so in the air it stays as it
			// is; inside FixedUpdate, Time.deltaTime returns the fixed timestep.
			if (IsGrounded && !_isKicking)
			{
				if (energyRuning && !infiniteEnergy)
				{
					curEnergy -= Time.deltaTime * runEnergyPerSec;
					playerHud.inGameHud.SetEnergy(Mathf.RoundToInt(curEnergy), Mathf.RoundToInt(maxEnergy));
				}
				else if (curEnergy <= maxEnergy)
				{
					curEnergy += Time.deltaTime * energyRecoverPerSec;
					playerHud.inGameHud.SetEnergy(Mathf.RoundToInt(curEnergy), Mathf.RoundToInt(maxEnergy));
				}
			}

			//计时
			if (_onAir)
			{
				aritimer += Time.deltaTime;
				// Once more than 2 s of airborne time has accumulated, the flag and timer reset,
				// which lets CheckGrounded set the flag again on its next ungrounded pass.
				if (aritimer > 2f)
				{
					_onAir = false;
					aritimer = 0f;
				}
			}
		}

		void OnAnimatorIK(int layerIndex)
		{
			// Raycasts run only on the base layer's callback, but the Grounded parameter is
			// written on every layer's callback.
			if (layerIndex == 0)
			{
				CheckGrounded();
			}
			m_Animator.SetBool(param_Grounded, IsGrounded);
		}

		// Grounded check from a start height
		private bool GroundedRaycast(Vector3 origin, Vector3 direction, float distance)
		{
			RaycastHit hitInfo;
			// Only the nearest hit on the mask is checked: if it is a trigger, the ray counts as
			// not grounded even when solid ground lies beyond it.
			return Physics.Raycast(origin, direction, out hitInfo, distance, m_LayerMask) && !hitInfo.collider.isTrigger;
		}

        public bool Jump()
        {
            // Energy must be strictly greater than jumpEnergy; with both at 10 the jump is
            // refused.
            if (!_isKicking && IsGrounded && curEnergy > jumpEnergy)
            {
                // An impulse changes velocity by impulse divided by mass; for example, 300 applied
                // to a 75 kg body adds 4 m/s upward.
                m_rigidbody.AddForce(Vector3.up * jumpForce * jumpMuit, ForceMode.Impulse);
                m_footStep.JumpCamShaker();
                if (!infiniteEnergy)
                {
                    curEnergy -= jumpEnergy;
                    playerHud.inGameHud.SetEnergy(Mathf.RoundToInt(curEnergy), Mathf.RoundToInt(maxEnergy));
                }
                return true;
            }
            return false;
        }

        public bool Kick()
        {
            // All five gates must pass; LocomotionStyle is read back from the Animator, so
            // whatever sets that parameter decides when kicking is allowed.
            if (canKick && !_isKicking
                && m_Animator.GetInteger(param_LocomStyle) == 0
                && curEnergy > kickEnergy
				&& !Cursor.visible)
            {
                m_Animator.SetBool(param_Kick, true);
                KickSound(kickSound);
                _isKicking = true;
                canKick = false;
                // Shows the in-hand melee model and hides the host copy for the length of the
                // kick; KickProcess reverses this.
                MeleeWeaponModle(true);

                if (!infiniteEnergy)
                {
                    curEnergy -= kickEnergy;
                    playerHud.inGameHud.SetEnergy(Mathf.RoundToInt(curEnergy), Mathf.RoundToInt(maxEnergy));
                }
                // The coroutine both ends the cooldown and closes any kick that is still open when
                // the cooldown expires.
                StartCoroutine(KickErroCheck());
                return true;
            }
            return false;
        }

        public IEnumerator KickErroCheck()
        {
            // The cooldown is measured from the start of the kick, not from its end.
            yield return new WaitForSeconds(kickColdTime);
            canKick = true;
            if (_isKicking)
            {
                // If the kick is still open, it is ended through the no-hit branch, so _isKicking
                // cannot stay set and block energy changes and further kicks.
                KickProcess(1);
            }
        }

        public void KickProcess(int isover)
        {
            // An isover of 1 clears the animator flag without testing for hits; any other value
            // runs the hit test and leaves the Kick parameter as it is. Both paths reset
            // _isKicking and the weapon models.
            if (isover == 1)
            {
                //Kick in animator
                m_Animator.SetBool(param_Kick, false);
            }
            else
            {
                CheckKickHit();
            }
            _isKicking = false;
            MeleeWeaponModle(false);
        }

        public void MeleeWeaponModle(bool _pullout)
        {
            // Both models must be assigned, otherwise nothing is toggled.
            if (!meleeWeaponHostModle || !meleeWeaponInHandModle) return;
            meleeWeaponHostModle.gameObject.SetActive(!_pullout);
            meleeWeaponInHandModle.gameObject.SetActive(_pullout);
        }

        public void CheckGrounded()
        {
            // Inside OnAnimatorIK these positions reflect the current animated foot pose.
            Vector3 leftFootPosition = m_Animator.GetIKPosition(AvatarIKGoal.LeftFoot);
            Vector3 rightFootPosition = m_Animator.GetIKPosition(AvatarIKGoal.RightFoot);
            // For example, with center.y 0.9 and height 1.8 the origin sits 0.12 above the
            // transform, so a 0.5 ray reaches 0.38 below it.
            Vector3 capsuleBottom = m_Transform.position + (m_CapCollider.center.y - m_CapCollider.height * 0.5f + k_RayError) * Vector3.up;

            // A hit from any one of the three rays counts as grounded, so a foot hanging over an
            // edge still leaves the character grounded if the other foot or the body is supported.
            IsGrounded = GroundedRaycast(leftFootPosition, -Vector3.up, k_RayLength);
            IsGrounded |= GroundedRaycast(rightFootPosition, -Vector3.up, k_RayLength);
            IsGrounded |= GroundedRaycast(capsuleBottom, -Vector3.up, k_RayLength);
            // From here on, IsGrounded returns the measured value instead of the default true.
            firstCheckDone = true;
            m_footStep.onGroud = IsGrounded;

            // _onAir latches on the first ungrounded check and stays true until the FixedUpdate
            // timer clears it, even after landing.
            if (!_onAir)
            {
                if (!IsGrounded)
                    _onAir = true;
            }
        }

        /// <summary>
        /// 检测踢中的对象
        /// </summary>
        public bool CheckKickHit()
        {
            Collider[] cols = Physics.OverlapSphere(kickCheckPiont.position, kickCheckRadius, kickMask);
            if (cols.Length == 0) return false;
            // Agents take precedence: rigidbodies are checked only when no living agent was found,
            // and each check stops at its first match, so one kick affects at most one object.
            return CheckAgentHealth(cols) || CheckRigidbodys(cols);
        }

        /// <summary>
        /// 检测生命单元
        /// 对具有生命的单元，可以计算伤害
        /// 具备动量
        /// </summary>
        private bool CheckAgentHealth(Collider[] cols)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                AgentHealth ah = cols[i].gameObject.GetComponent<AgentHealth>();
                // Dead agents are skipped and the scan moves on to the next collider.
                if (ah && !ah.IsDead)
                {
                    KickSound(hitSound, ah.transform);
                    // The hit sound plays for any living agent, but damage is applied only when
                    // GameManager.Iff returns true for the two factions; the push is applied
                    // either way.
                    if (GameManager.Iff(health.faction, ah.faction, true))
                    {
                        MainUI.TargetHit(ah.SimpleDamage(kickDamage), ah.killreward);
                    }
                    Rigidbody rb = cols[i].gameObject.GetComponent<Rigidbody>();
                    if (rb)
                    {
                        AddForceToRigidbodys(rb);
                    }
                    // Returns after the first living agent, even if it had no Rigidbody or took no
                    // damage.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检测刚体对象
        /// 对虚拟纯自然对象给予动量刺激
        /// </summary>
        private bool CheckRigidbodys(Collider[] cols)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                Rigidbody rb = cols[i].gameObject.GetComponent<Rigidbody>();
                // Kinematic bodies are not moved by forces, so they are skipped.
                if (rb && !rb.isKinematic)
                {
                    KickSound(hitObjectSound, rb.transform);
                    AddForceToRigidbodys(rb);
                    return true;
                }
            }
            return false;
        }

        public void AddForceToRigidbodys(Rigidbody rb)
        {
            if (rb)
            {
                // The explosion is centred on the kicker with radius 3 and an upward modifier of
                // 0.2, pushing the body away from the character and slightly up. The hit effect
                // and camera shake run even when rb is null.
                rb.AddExplosionForce(kickForce, transform.position, 3f, 0.2f, ForceMode.Impulse);
            }
            if (hitFx)
            {
                Instantiate(hitFx, kickCheckPiont.position, Quaternion.identity);
            }
            m_footStep.KickCamShaker();
        }

        private void KickSound(AudioSource audioSource, Transform pt = null)
        {
            if (audioSource)
            {
                if (pt)
                {
                    // The copy is parented under the target with its local pose kept
                    // (worldPositionStays false), so the sound plays at that object.
                    Instantiate(audioSource, pt, false);
                }
                else
                {
                    Instantiate(audioSource, transform, false);
                }
            }

        }

    }
}
