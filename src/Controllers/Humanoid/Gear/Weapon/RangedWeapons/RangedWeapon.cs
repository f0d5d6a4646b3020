/*
 * Runs a ranged weapon carried by a humanoid agent. It builds attachment parts from a gun ID, adds
 * up their weight and spread changes, and answers aim, un-aim, fire, reload, pull-out and holster
 * commands by checking state flags and setting parameters on the agent's animator. SetInt does the
 * setup: it reads the part list, calls the Instan methods, then SetSpreadMult, then creates the
 * light and laser, and each step reads values that earlier steps change. ApplySpread adds a kick
 * on each shot, UpdateSpreads decays that kick and moves a random sway on each owner update, and
 * GetDirectionSpread turns both into a rotation. Callbacks from the owner's weapon events and
 * animator states clear the pull-out, holster and reload flags and pass on to the attached
 * RangedWeaponDriver.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using Assets.IntenseTPS.Scripts.Inventory;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
	public abstract class RangedWeapon : WeaponBase,
		IGearCommandHandler<GearCommandAimWeapon>,
		IGearCommandHandler,
		IGearCommandHandler<GearCommandUnAimWeapon>,
		IGearCommandHandler<GearCommandReloadWeapon>,
		IGearCommandHandler<GearCommandFireWeapon>
	{
		/// <summary>
		/// Public hash of the "Fire" animator parameter; it has the same value as cap_Fire.
		/// </summary>
		public static readonly int weaponAnimParam_Fire = Animator.StringToHash("Fire");

		/// <summary>
		/// Cached animator parameter hashes, so the agent animator calls below never hash strings
		/// at runtime. cap_WeaponPull above zero means the weapon counts as drawn, and zero means
		/// holstered.
		/// </summary>
		protected static readonly int cap_Single = Animator.StringToHash("SingleReload");
		protected static readonly int cap_WeaponPull = Animator.StringToHash("Weapon Pull");
		protected static readonly int cap_Aim = Animator.StringToHash("Aim");
		protected static readonly int cap_ReloadSpeed = Animator.StringToHash("ReloadSpeed");
		protected static readonly int cap_Reload = Animator.StringToHash("Reload");
		protected static readonly int cap_WeaponStyle = Animator.StringToHash("Weapon Style");
		protected static readonly int cap_Fire = Animator.StringToHash("Fire");
		protected static readonly int cap_BackPull = Animator.StringToHash("BackPull");

		[Space]
		[SerializeField] string relaxedLocomotionPropsID = "Default";

		[SerializeField] string turnedWeaponLocomotionPropsID = "Rifle";
		[SerializeField] string lookIKPropsIDOnAimSighHipFire = "Weapon";
		[SerializeField] string lookIKPropsIDOnAimEdgeLR = "Weapon Edge";
		[SerializeField] string lookIKPropsIDOnBlindAimLeft = "Weapon Blind Left";
		[SerializeField] string lookIKPropsIDOnBlindAimRight = "Weapon Blind Right";
		[SerializeField] string lookIKPropsIDOnBlindAimUp = "Weapon Blind Up";
		[SerializeField] string leftHandIKPropsID = "Weapon Left Hand";
		[SerializeField] string rightHandIKPropsID = "Weapon Right Hand";
		[SerializeField] string animLayerPropsID = "Weapon";
		[SerializeField] string playerCamPropsIDIdle = "Weapon Idle";
		[SerializeField] string playerCamPropsIDAimSight = "Weapon Aim Sight";
		[SerializeField] string playerCamPropsIDAimBlindUp = "Aim Blind Up";

		[SerializeField] bool enableLeftHandIKOnPullout = true;
		/// <summary>
		/// Layer weights from 0 to 1, exposed read-only through the matching properties for the
		/// code that blends layers and IK.
		/// </summary>
		[Range( 0f, 1f )] [SerializeField] float leftHandLWeightPullOut = 0.5f;
		[Range( 0f, 1f )] [SerializeField] float upperBodyLWeightPullout = 0.3f;
		[Range( 0f, 1f )] [SerializeField] float leftHandLWeightHolster = 0.5f;
		[SerializeField] bool enableLeftHandIKOnIdle = true;
		[Range( 0f, 1f )] [SerializeField] float rightArmLWeightOnIdle = 1f;
		[Space]
		[Range( 0f, 1f )] [SerializeField] float upperBodyLWeightOnIdle;
		[Range( 0f, 1f )] [SerializeField] float upperBodyLWeightOnReload = 1f;
		[Range( 0f, 1f )] [SerializeField] float upperBodyLayerWeightOnHolster;

		public bool DEBUG_QuickSetLayer_N_IK_Weights;
		[SerializeField] bool overrideRightHandAnimation; // ıf weapon has it own defined right hand IKData, this must be true.
		[SerializeField] int rightHandAnimNo;

		[SerializeField] bool overrideLeftHandAnimation;
		[SerializeField] int leftHandAnimNo;
		[SerializeField] float userWeaponStyleParam = 1f;

		[Space, Space]
		[SerializeField] Vector2 immutedSpread = Vector2.one;

		/// <summary>
		/// Recovery time factor for the shot kick, used by SmoothDamp in UpdateSpreads. Stock, hand
		/// guard and hand-held bottom parts can lower it, but never below 0.1.
		/// </summary>
		[SerializeField] float spreadRecoverDampTimeMultiplier = 0.08f;
		/// <summary>
		/// Scale of one shot's random kick: x is horizontal, y is vertical, z is the third axis.
		/// With these defaults a shot adds up to ±15 on x and ±7.5 on z.
		/// </summary>
		[SerializeField] Vector3 spreadAmount = new Vector3( 30f, 30f, 15f );
		/// <summary>
		/// Subtracted from a random value in 0.5..1 for the vertical kick, so a larger value means
		/// a smaller upward kick. InstanMuzzle and InstanGrip raise it but keep it at or below 0.5.
		/// </summary>
		[Range( 0f, 0.5f )] public float negativeVerticalSpread = 0.3f; // minus over center, lesser is better

		[Space]
		public Transform projectileSpawnPoint;

		public Sight curSight;
		public Transform fpsTransform;

		[SerializeField] public RangedWeapon.RangedWeaponSounds sounds;
		[SerializeField] Animator animator;

		[SerializeField] bool sightAimRun = true;
		[SerializeField] bool hipFireAimRun = true;
		[SerializeField] bool edgeAimRun;
		[SerializeField] bool blindAimRun = true;

        [Range(0, 3)]
        public int camShakerLevel;
        /// <summary>
        /// ammos for this weapon
        /// </summary>
        [Header("***ammos for this weapon****")]
        public List<int> addFirableProjectileData;
		/// <summary>
		/// Base list of projectile IDs this weapon can fire. firableProjectileTypes merges it with
		/// addFirableProjectileData and any data registered under this asset's name.
		/// </summary>
		public SelectPartData firableProjectileData;
		[Header(" ***S/A=0, OnlySeim=1,OnlyAuto=2***")]
		public int FireMode = 0;
		public int CurrentProjectileID = 0;

		[Header("****GunID and Weight**** ")]
		public bool isSecondary = false;  //backpull or armpull

		//WeaponCustomisiton Parts.
		[SerializeField] public string GunID = "000000000000";                //100000******* first param is gun number
		[HideInInspector]
		public bool Silenced = false;
		[Range(0.0f, 1.0f)]
		public float Alarm = 0.25f;
		/// <summary>
		/// Starts as the base weight, and each Instan method adds its part's weight to it.
		/// SetSpreadMult scales the movement and blind spread extras by the final total.
		/// </summary>
		public float Weight = 1f;
		[HideInInspector]
		public bool chamberLoad = false;
		[HideInInspector]
		public bool forgirp = false; //only fo load correct part scale to avoid missing part on load mode.
		[Header("***holdType: han:X0 for:X1 none:X2 mag:X3***")]
		public Transform leftHand;                                      //for holdtype, 0 hand, 1 foregirip
		public int PosDataID = 0;
		public bool singleReload;

		bool dorped = false;

		/// <summary>
		/// Extra spread added in ApplySpread for blind-up aim, walking, and running or sprinting.
		/// SetSpreadMult fills them from the GameManager values and Weight.
		/// </summary>
		private float blindAimAddSpreadMultiplier;
		private float walkAddSpreadMultiplier;
		private float runAddSpreadMultiplier;
		[HideInInspector]
		public float fireRate;

		private UnityEngine.Vector2 weaponBodyBobHV;

		protected Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion.LocomotionManager locomMan;
		[HideInInspector]
		public FlashLight _flashLightPorer;
		[HideInInspector]
		public Light _flashLight;
		[HideInInspector]
		public GameObject _laserHitins;
		[HideInInspector]
		public Laser _laserPorer;
		[HideInInspector]
		public LineRenderer _laserRender;

		// Spread
		protected bool lastReloadSuccessful;

		/// <summary>
		/// Current shot kick. ApplySpread adds to it and UpdateSpreads scales it back toward zero
		/// by spread01.
		/// </summary>
		protected Vector3 weaponSpread;
		/// <summary>
		/// State of the random sway. The sign flags alternate the side of each new target, the
		/// target fields hold the point being approached, and cImmuted is the current sway offset
		/// that GetDirectionSpread adds to the kick.
		/// </summary>
		protected bool immutedSignX;
		protected bool immutedSignY;
		protected float immutedTargetX;
		protected float immutedTargetY;
		protected Vector2 cImmuted;
		/// <summary>
		/// Recovery factor from 0 to 1. ApplySpread sets it to 1 and UpdateSpreads damps it to 0,
		/// with _spreadLerper as the SmoothDamp velocity.
		/// </summary>
		protected float spread01;
		protected float _spreadLerper;
		/// <summary>
		/// A sway axis counts as having reached its target once it is closer than this, and a new
		/// target is then picked.
		/// </summary>
		protected float eps = 0.02f;
		/// <summary>
		/// When true, movement no longer adds to a shot's spread multiplier in ApplySpread.
		/// </summary>
		public bool disableMoveSpread = false;

		/// <summary>
		/// Sound object started by the last reload; OnCancelReload destroys it.
		/// </summary>
		protected GameObject _reloadSoundGo;

		// AttachParts
		[Space]
		public HandGuardReceiver HandGuardP;
		public SelectivityPart MainRailP;
		public SelectivityPart StockP;
		public SelectivityPart MuzzleP;
		public SelectivityPart GripP;
		public SelectivityPart MagazineP;
		public SelectivityPart UpP;
		public SelectivityPart DownP;
		public SelectivityPart LeftP;
		public SelectivityPart RightP;
		/// <summary>
		/// Rail supplied by a hand guard's OverrideMainRailP. InstanMainRail uses it when the main
		/// rail is missing or refuses the part, and CheckPartTransform prefers its transform.
		/// </summary>
		SelectivityPart SecondMainRailP;//special for keygans parts like asv

		[Header("***Speed set****")]
		public float fireSpeed = 650f;//from solider
		public float reloadSpeed = 1f;

		/// <summary>
		/// Kick scaled by VisualArmSpreadMultiplier in UpdateSpreads for the arm pose. It is zeroed
		/// when the aiming state exits.
		/// </summary>
		public UnityEngine.Vector3 weaponArmSpread { get; private set; }

		public bool IsReloadingWeapon { get; protected set; }

		public bool IsHolsteringWeapon { get; protected set; }

        public bool IsPullingOutWeapon { get; protected set; }

		public AimType CurrentAimType { get; private set; }

		public bool IsAiming { get; private set; }

        /// <summary>
        /// True only when the animator is set, no pull-out or holster is in progress, and the
        /// WeaponPull parameter is positive.
        /// </summary>
        public virtual bool IsPulledOut
		{
			get
			{
				return this.AgentAnimator != null && !this.IsPullingOutWeapon && !this.IsHolsteringWeapon && this.AgentAnimator.GetInteger(cap_WeaponPull) > 0;
			}
		}

		/// <summary>
		/// Time of the last shot, compared with fireRate in the fire check. This class only reads
		/// it; derived classes can set it.
		/// </summary>
		public float LastFireTime { get; protected set; }

		protected override void Awake()
		{
			base.Awake();
			// Falls back to the first Animator found on this object or its children when none is
			// assigned.
			if ( !animator )
			{
				animator = GetComponentInChildren<Animator>();
			}

			// Converts rounds per minute to seconds per shot, with 650 used if the value is zero.
			// Example: 650 gives 60 / 650 ≈ 0.092 s, and 600 gives 0.1 s.
			this.fireRate = 60F / ( this.fireSpeed == 0 ? 650F : this.fireSpeed );
		}

		/// <summary>
		/// Builds the configured weapon. It looks up the spawn point and left-hand transforms by
		/// child name if they are unset, fits each part whose ID is non-zero and whose mount
		/// exists, then sets spread multipliers and creates the light and laser.
		/// </summary>
		public virtual void SetInt( bool inhand = false )
		{
			if ( !projectileSpawnPoint )
			{
				projectileSpawnPoint = this.transform.Find( "Projectile Spawn Point" );
			}

			if ( !leftHand )                                                            //no left hand in weapon u dont want to set
			{
				leftHand = this.transform.Find( "left" );
			}

			// The list is read at indexes 0 to 9. An ID of 0 at any index means no part for that
			// slot.
			List<int> parts = MainUI.GetPartsFromGunID( this.GunID );

			// The muzzle and hand guard are fitted before the main rail and the four side rails.
			// The hand guard can supply SecondMainRailP, which the rail check below tests, and it
			// can replace UpP, DownP, LeftP and RightP.
			if ( parts[ 3 ] != 0 && MuzzleP )
			{
				InstanMuzzle( parts[ 3 ] );
			}

			if ( parts[ 0 ] != 0 && HandGuardP )
			{
				InstanHandGuard( parts[ 0 ] );
			}

			// The rail is fitted if either rail mount exists. InstanMainRail chooses between them.
			if ( parts[ 1 ] != 0 )
			{
				if ( MainRailP || SecondMainRailP )
				{
					InstanMainRail( parts[ 1 ] );
				}
			}

			if ( parts[ 5 ] != 0 && MagazineP )
			{
				InstanMagazine( parts[ 5 ] );
			}

			if ( parts[ 4 ] != 0 && GripP )
			{
				InstanGrip( parts[ 4 ] );
			}

			if ( parts[ 2 ] != 0 && StockP )
			{
				InstanStock( parts[ 2 ] );
			}

			InstanFourPatrs( parts[ 6 ], UpP );
			// Only the bottom part is passed as hand-held, so only it changes recovery time and
			// hand animation.
			InstanFourPatrs( parts[ 7 ], DownP, true );
			InstanFourPatrs( parts[ 8 ], LeftP );
			InstanFourPatrs( parts[ 9 ], RightP );

			// Runs after every part is fitted, because the multipliers depend on the total Weight.
			SetSpreadMult();

			// _flashLightPorer and _laserPorer are set only by the hand guard or side parts above,
			// so this block must come after them. The light goes on the projectile spawn point and
			// starts switched off.
			if ( _flashLightPorer )
			{
				this._flashLight = this.projectileSpawnPoint.gameObject.AddComponent<Light>();
				this._flashLight.renderMode = LightRenderMode.ForcePixel;
				this._flashLight.type = LightType.Spot;
				this._flashLight.color = this._flashLightPorer.lightColor;
				this._flashLight.bounceIntensity = 2F;
				this._flashLight.range = this._flashLightPorer.range;
				this._flashLight.cookie = this._flashLightPorer.cookie;
				this._flashLight.intensity = this._flashLightPorer.power;

				this.FlashLightOnOff( false );
			}

			// The hit marker is a hidden child instance, and the laser line renderer starts
			// disabled. UpdateLaserHit moves the marker.
			if ( this._laserPorer )
			{
				Laser _l = this._laserPorer;

				if ( _l.laserHiePerfab )
				{
					this._laserHitins = Instantiate( _l.laserHiePerfab, this.transform );
					this._laserHitins.SetActive( false );
				}

				this._laserRender = _l.laserRenderer;
				this._laserRender.enabled = false;
			}
		}

        /// <summary>
        /// Each multiplier is a GameManager base plus Weight times GameManager.overallMult.
        /// Example: a base of 0.5, overallMult 0.1 and Weight 2 give 0.7.
        /// </summary>
        public void SetSpreadMult()
        {
            blindAimAddSpreadMultiplier = GameManager.blindSpreadMult + this.Weight * GameManager.overallMult;
            runAddSpreadMultiplier = GameManager.runSpreadMult + this.Weight * GameManager.overallMult;
            walkAddSpreadMultiplier = GameManager.walkSpreadMult + this.Weight * GameManager.overallMult;
        }

		/// <summary>
		/// Marks the weapon silenced and halves Alarm when the muzzle silences. Then it adds the
		/// muzzle's spread value to negativeVerticalSpread and its weight to Weight.
		/// </summary>
		public void InstanMuzzle( int MuzzleID )                                                                                //silens..
		{
			if ( this.MuzzleP.IsSilence( MuzzleID ) )
			{
				this.Silenced = true;
				this.Alarm = this.Alarm / 2;
			}

			MuzzleP.SetPartWithWeight( MuzzleID, out var spread, out var weight, out _, out _, out _ );

			// Adds the value only while the sum stays under 0.5, and otherwise stores 0.5.
			// Example: 0.3 + 0.15 gives 0.45, but 0.3 + 0.25 gives 0.5.
			if ( this.negativeVerticalSpread + spread < 0.5f )
				this.negativeVerticalSpread += spread;
			else
				this.negativeVerticalSpread = 0.5f;

			this.Weight += weight;
		}

		/// <summary>
		/// Same vertical-spread rule as the muzzle. A grip may also carry an AnimationChanger that
		/// changes the hold pose.
		/// </summary>
		public void InstanGrip( int GripID )
		{
			GripP.SetPartWithWeight( GripID, out var currentSpread, out var weight, out _, out _, out var animationChanger );

			if ( animationChanger )
			{
				AnimationChange( animationChanger );
			}

			if ( negativeVerticalSpread + currentSpread < 0.5f )
				negativeVerticalSpread += currentSpread;
			else
				negativeVerticalSpread = 0.5f;

			this.Weight += weight;
		}

		/// <summary>
		/// Lowers recovery time by the stock's value, with a floor of 0.1. Example: 0.3 - 0.05
		/// gives 0.25, but 0.12 - 0.05 stores 0.1.
		/// </summary>
		public void InstanStock( int StockID )
		{
			StockP.SetPartWithWeight( StockID, out var currentSpread, out var weight, out _, out _, out var animationChanger );

			if ( animationChanger )
			{
				AnimationChange( animationChanger );
			}

			if ( this.spreadRecoverDampTimeMultiplier - currentSpread > 0.1f )
				this.spreadRecoverDampTimeMultiplier -= currentSpread;
			else
				this.spreadRecoverDampTimeMultiplier = 0.1f;

			this.Weight += weight;
		}

		/// <summary>
		/// Tries the main rail first. If it reports rail part ID 0, the call repeats with
		/// first=false on SecondMainRailP. That path is also taken when MainRailP is missing. A
		/// returned sight replaces curSight and may replace fpsTransform; a null sight leaves both
		/// as they were.
		/// </summary>
		public void InstanMainRail( int MainRailID, bool first = true )
		{
			if ( first && MainRailP )
			{
				MainRailP.SetRail( MainRailID, out Sight _curSight, out var weight, out var railPartID );
				if ( railPartID == 0 )
				{
					InstanMainRail( MainRailID, false );
				}
				else
				{
					if ( _curSight != null )
					{
						this.curSight = _curSight;
					}

					this.Weight += weight;
					if ( _curSight != null && _curSight.overridFpsTransform )
					{
						this.fpsTransform = _curSight.overridFpsTransform;
					}
				}
			}
			else
			if ( this.SecondMainRailP )
			{
				this.SecondMainRailP.SetRail( MainRailID, out var _curSight, out var weight, out _ );
				if ( _curSight != null )
				{
					this.curSight = _curSight;
				}

				this.Weight += weight;
				if ( _curSight != null && _curSight.overridFpsTransform )
				{
					this.fpsTransform = _curSight.overridFpsTransform;
				}
			}
		}

		/// <summary>
		/// Spawns the hand guard through its receiver and reads HandGuard from the spawned part.
		/// That part can change recovery time, weight, animation, light, laser and rails, so SetInt
		/// must call this before the rail and side-part steps.
		/// </summary>
		public virtual void InstanHandGuard( int HandGuardID )
		{
			HandGuardP.GetHandGuard( HandGuardID );
			HandGuard handP = HandGuardP.Part.GetComponent<HandGuard>();

			if ( handP.OverrideMainRailP )
			{
				this.SecondMainRailP = handP.OverrideMainRailP;
			}

			// Same floor-of-0.1 rule as InstanStock, using the hand guard's RecoilReduce.
			if ( this.spreadRecoverDampTimeMultiplier - handP.RecoilReduce > 0.1f )
				this.spreadRecoverDampTimeMultiplier -= handP.RecoilReduce;
			else
				this.spreadRecoverDampTimeMultiplier = 0.1f;

			this.Weight += handP.Weight;

			AnimationChanger acs = handP.GetComponent<AnimationChanger>();
			if ( acs )
			{
				AnimationChange( acs );
			}

			if ( handP.flashLight != null )
			{
				this._flashLightPorer = handP.flashLight;
			}

			if ( handP.laser != null )
			{
				this._laserPorer = handP.laser;
			}

			// Each rail the hand guard provides replaces the weapon's own mount, so later part
			// fitting targets the hand guard's rails.
			if ( handP.URail )
			{
				this.UpP = handP.URail;
			}

			if ( handP.DRail )
			{
				this.DownP = handP.DRail;
			}

			if ( handP.LRail )
			{
				this.LeftP = handP.LRail;
			}

			if ( handP.RRail )
			{
				this.RightP = handP.RRail;
			}
		}

		/// <summary>
		/// Fits one side part if its ID is non-zero and its mount exists. Weight, light and laser
		/// apply to every side. Recovery time and hand animation change only when _handholdpart is
		/// true.
		/// </summary>
		public void InstanFourPatrs( int _partID, SelectivityPart _selectivityPart, bool _handholdpart = false )
		{
			if ( _partID != 0 && _selectivityPart )
			{
				_selectivityPart.SetPartWithWeight( _partID, out var currentSpread, out var weight, out var _flashLight, out var _laser, out var animationChanger );

				if ( _flashLight )
				{
					this._flashLightPorer = _flashLight;
				}

				if ( _laser )
				{
					this._laserPorer = _laser;
				}

				if ( _handholdpart )
				{
					if ( this.spreadRecoverDampTimeMultiplier - currentSpread > 0.1f )
						this.spreadRecoverDampTimeMultiplier -= currentSpread;
					else
						this.spreadRecoverDampTimeMultiplier = 0.1f;


					if ( animationChanger )
					{
						AnimationChange( animationChanger );
					}
				}

				Weight += weight;
			}
		}

		public virtual void InstanMagazine( int MagazineID )
		{
			MagazineP.SetPartWithWeight( MagazineID, out _, out var weight, out _, out _, out _ );

			this.Weight += weight;
		}

		/// <summary>
		/// A value of -1, or an unset LeftHand, keeps the current setting, so a changer can
		/// override only some of the hand data.
		/// </summary>
		private void AnimationChange( AnimationChanger _ac )
		{
			if ( _ac.LeftHand )
			{
				this.leftHand = _ac.LeftHand;
			}

			if ( _ac.AnimDataID != -1 )
			{
				this.PosDataID = _ac.AnimDataID;
			}

			if ( _ac.LeftHandID != -1 )
			{
				this.leftHandAnimNo = _ac.LeftHandID;
			}

			if ( _ac.RightHandID != -1 )
			{
				this.rightHandAnimNo = _ac.RightHandID;
			}
		}

		/// <summary>
		/// Returns the part IDs the slot accepts for a slot code that uses the same 0 to 9 order as
		/// the part list. It returns null for unknown codes, missing mounts, or a hand guard with
		/// an empty list.
		/// </summary>
		public List<int> CheckForAcceptables( int code )
		{
			switch ( code )
			{
				case 0:
					if ( HandGuardP && HandGuardP.acceptable.Count != 0 )
					{
						return HandGuardP.acceptable;
					}

					break;
				case 1:
					{
						if ( MainRailP )
						{
							if ( SecondMainRailP )
							{
								// With both rails present, the result is the union of their lists,
								// because InstanMainRail can place a part on either one.
								return MainUI.ListUnion( SecondMainRailP.acceptable, MainRailP.acceptable );
							}
							else
							{
								return MainRailP.acceptable;
							}
						}
						else
						if ( SecondMainRailP )
						{
							return SecondMainRailP.acceptable;
						}

						break;
					}

				case 2:
					if ( StockP )
					{
						return StockP.acceptable;
					}

					break;
				case 3:
					if ( MuzzleP )
					{
						return MuzzleP.acceptable;
					}

					break;
				case 4:
					if ( GripP )
					{
						return GripP.acceptable;
					}

					break;
				case 5:
					if ( MagazineP )
					{
						return MagazineP.acceptable;
					}

					break;
				case 6:
					if ( UpP )
					{
						return UpP.acceptable;
					}

					break;
				case 7:
					if ( DownP )
					{
						return DownP.acceptable;
					}

					break;
				case 8:
					if ( LeftP )
					{
						return LeftP.acceptable;
					}

					break;
				case 9:
					if ( RightP )
					{
						return RightP.acceptable;
					}

					break;
				default:
					break;
			}

			return null;
		}

		/// <summary>
		/// Returns the mount transform for a slot code, using the same codes and null cases as
		/// CheckForAcceptables. For code 1, the override rail wins when both rails exist.
		/// </summary>
		public Transform CheckPartTransform( int code )
		{
			switch ( code )
			{
				case 0:
					if ( HandGuardP && HandGuardP.acceptable.Count != 0 )
					{
						return HandGuardP.transform;
					}

					break;

				case 1:
					if ( MainRailP )
					{
						if ( SecondMainRailP )
						{
							return SecondMainRailP.transform;
						}
						else
						{
							return MainRailP.transform;
						}
					}
					else
					if ( SecondMainRailP )
					{
						return SecondMainRailP.transform;
					}

					break;
				case 2:
					if ( StockP )
					{
						return StockP.transform;
					}

					break;
				case 3:
					if ( MuzzleP )
					{
						return MuzzleP.transform;
					}

					break;
				case 4:
					if ( GripP )
					{
						return GripP.transform;
					}

					break;
				case 5:
					if ( MagazineP )
					{
						return MagazineP.transform;
					}

					break;
				case 6:
					if ( UpP )
					{
						return UpP.transform;
					}

					break;
				case 7:
					if ( DownP )
					{
						return DownP.transform;
					}

					break;
				case 8:
					if ( LeftP )
					{
						return LeftP.transform;
					}

					break;
				case 9:
					if ( RightP )
					{
						return RightP.transform;
					}

					break;
				default:
					break;
			}

			return null;
		}

        #region Properties


        /// <summary>
        /// With project data present, the result is the union of the extra IDs, the data's
        /// Acceptable list, and any list registered under the data asset's name. Without it, only
        /// addFirableProjectileData is returned.
        /// </summary>
        public System.Collections.Generic.List<int> firableProjectileTypes        //for admin data updates
		{
			get
			{
				if ( firableProjectileData )
				{
					List<int> result = firableProjectileData.Acceptable;
					result = MainUI.ListUnion(this.addFirableProjectileData, this.firableProjectileData.Acceptable);

					var added = ItemPrefabDictionary.GetAddedSelectData(firableProjectileData.name);
					if(added != null)
					{
						result = MainUI.ListUnion(added, result);
					}

					return result;
				}
				else
				{
					return this.addFirableProjectileData;
				}
			}
		}

		public System.Collections.Generic.List<int> FirableProjectileTypes
		{
			get { return firableProjectileTypes; }
		}

		/// <summary>
		/// Clip and projectile details that each concrete weapon type supplies.
		/// </summary>
		public abstract int CurClipProjectileCount { get; }
		public abstract int ClipMaxProjectileCount { get; }
		public abstract Sprite ProjectileHud { get; }
		public abstract string ProjectileName { get; }

		public bool OverrideRightHandAnimation
		{
			get { return this.overrideRightHandAnimation; }
		}

		public float UserWeaponStyleParam
        {
            get { return this.userWeaponStyleParam; }
        }

		public int RightHandAnimNo
		{
			get { return this.rightHandAnimNo; }
		}

		public bool OverrideLeftHandAnimation
		{
			get { return this.overrideLeftHandAnimation; }
		}

		public int LeftHandAnimNo
		{
			get { return this.leftHandAnimNo; }
		}

		public bool EnableLeftHandIKOnPullOut
		{
			get { return this.enableLeftHandIKOnPullout; }
		}

		public bool EnableLeftHandIKOnIdle
		{
			get { return this.enableLeftHandIKOnIdle; }
		}

		public float LeftHandLWeightPullOut
		{
			get { return this.leftHandLWeightPullOut; }
		}

		public float LeftHandLWeightHolster
		{
			get { return this.leftHandLWeightHolster; }
		}

		public float RightArmLWeightOnIdle
		{
			get { return this.rightArmLWeightOnIdle; }
		}

		public float UpperBodyLWeightPullout
		{
			get { return this.upperBodyLWeightPullout; }
		}

		public float UpperBodyLWeightOnIdle
		{
			get { return this.upperBodyLWeightOnIdle; }
		}

		public float UpperBodyLWeightOnReload
		{
			get { return this.upperBodyLWeightOnReload; }
		}

		public float UpperBodyLayerWeightHolster
		{
			get { return this.upperBodyLayerWeightOnHolster; }
		}

		public string RelaxedLocomotionPropsID
		{
			get { return this.relaxedLocomotionPropsID; }
		}

		public string TurnedWeaponLocomotionPropsID
		{
			get { return this.turnedWeaponLocomotionPropsID; }
		}

		public string LookIKPropsIDOnAimSighHipFire
		{
			get { return this.lookIKPropsIDOnAimSighHipFire; }
		}

		public string LookIKPropsIDOnAimEdgeLR
		{
			get { return this.lookIKPropsIDOnAimEdgeLR; }
		}

		public string LookIKPropsIDOnBlindAimLeft
		{
			get { return this.lookIKPropsIDOnBlindAimLeft; }
		}

		public string LookIKPropsIDOnBlindAimRight
		{
			get { return this.lookIKPropsIDOnBlindAimRight; }
		}

		public string LookIKPropsIDOnBlindAimUp
		{
			get { return this.lookIKPropsIDOnBlindAimUp; }
		}

		public string LeftHandIKPropsID
		{
			get { return this.leftHandIKPropsID; }
		}

		public string RightHandIKPropsID
		{
			get { return this.rightHandIKPropsID; }
		}

		public string AnimLayerPropsID
		{
			get { return this.animLayerPropsID; }
		}

		public string PlayerCamPropsIDIdle
		{
			get { return this.playerCamPropsIDIdle; }
		}

		public string PlayerCamPropsIDAimSight
		{
			get { return this.playerCamPropsIDAimSight; }
		}

		public string PlayerCamPropsIDAimBlindUp
		{
			get { return this.playerCamPropsIDAimBlindUp; }
		}

		public Vector2 ImmutedSpread
		{
			get { return this.immutedSpread; }
		}

		public float SpreadRecoverDampTimeMultiplier
		{
			get { return this.spreadRecoverDampTimeMultiplier; }
		}

		/// <summary>
		/// The larger of the absolute horizontal and vertical kick. Example: a kick of (-3, 2)
		/// gives 3.
		/// </summary>
		public float SpreadSimple
		{
			get
			{
				return Mathf.Abs(this.weaponSpread.x) > Mathf.Abs(this.weaponSpread.y) ? Mathf.Abs(this.weaponSpread.x) : Mathf.Abs(this.weaponSpread.y);
			}
		}

		public RangedWeapon.RangedWeaponSounds Sounds
		{
			get { return this.sounds; }
		}

		public Animator Animator
		{
			get { return this.animator; }
		}

		public bool SightAimRun
		{
			get { return this.sightAimRun; }
		}

		public bool HipFireAimRun
		{
			get { return this.hipFireAimRun; }
		}

		public bool EdgeAimRun
		{
			get { return this.edgeAimRun; }
		}

		public bool BlindAimRun
		{
			get { return this.blindAimRun; }
		}

		public Vector3 ProjectileSpawnPoint
		{
			// Falls back to the weapon's own position when no spawn point is set.
			get { return this.projectileSpawnPoint ? projectileSpawnPoint.position : transform.position; }
		}

        #endregion

        #region Lights

        /// <summary>
        /// Needs _flashLight, which SetInt creates only when a flashlight part was fitted. The
        /// optional cap object is shown or hidden with the light.
        /// </summary>
        public void FlashLightOnOff(bool _on)
		{
			this._flashLight.enabled = _on;

			if ( this._flashLightPorer.lightCap )
			{
				this._flashLightPorer.lightCap.gameObject.SetActive( _on );
			}
		}

		/// <summary>
		/// Places the laser hit marker at the given point and turns it toward the main camera. It
		/// does nothing when no marker was created.
		/// </summary>
		public void UpdateLaserHit( Vector3 _tager )
		{
			if ( !this._laserHitins )
				return;

			this._laserHitins.transform.position = _tager;
			this._laserHitins.transform.LookAt( Camera.main.transform.position );
		}
		#endregion

		public RangedWeaponDriver _RWeaponDriver { get; private set; }   //RWD.

		public Vector2 WeaponBodyBobHV
		{
			get
			{
				return this.weaponBodyBobHV;
			}
			private set
			{
				this.weaponBodyBobHV = value;
			}
		}


		/// <summary>
		/// Caches the driver and resets the aim type. Without an owner it stops here, which leaves
		/// locomMan unset and the weapon events unsubscribed. With an owner it subscribes the five
		/// handlers that OnDestroy removes.
		/// </summary>
		public override void OnAfterCloneGearOwnerSet()
		{
			base.OnAfterCloneGearOwnerSet();
			this._RWeaponDriver = GetComponent<RangedWeaponDriver>();
			this.CurrentAimType = AimType.NOT_AIMING;

			if ( !this.GearOwner ) //ve used in inventorygear to get current weapon clone
				return;

			this.locomMan = this.GearOwner.GetComponent<Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion.LocomotionManager>();

			this.weaponMan.WeaponEvents.PullingOutHandOnWeapon01 += this.CurrentUserPullingOutHandOnWeapon01;
			this.weaponMan.WeaponEvents.HolsteringHandOffWeapon01 += this.CurrentUserHolsteringHandOffWeapon01;
			this.weaponMan.WeaponEvents.ReloadingHandOnClip01 += this.CurrentUserReloadingHandOnClip01;
			this.weaponMan.WeaponEvents.ReloadingClipToWeapon01 += this.CurrentUserReloadingClipToWeapon01;
			this.weaponMan.WeaponEvents.ReloadingReloadDone01 += this.CurrentUserReloadingReloadDone01;
		}

		protected override void OnDestroy()
		{
			if ( !this.GearOwner )
				return;

			// Gets the WeaponManager from the owner again instead of using weaponMan, and stops if
			// none is found.
			var weaponMan = this.GearOwner.GetComponent<WeaponManager>();
			if ( !weaponMan )
				return;
				
			weaponMan.WeaponEvents.PullingOutHandOnWeapon01 -= this.CurrentUserPullingOutHandOnWeapon01;
			weaponMan.WeaponEvents.HolsteringHandOffWeapon01 -= this.CurrentUserHolsteringHandOffWeapon01;
			weaponMan.WeaponEvents.ReloadingHandOnClip01 -= this.CurrentUserReloadingHandOnClip01;
			weaponMan.WeaponEvents.ReloadingClipToWeapon01 -= this.CurrentUserReloadingClipToWeapon01;
			weaponMan.WeaponEvents.ReloadingReloadDone01 -= this.CurrentUserReloadingReloadDone01;
		}

		public override void OnBeforeCloneGearOwnerDelete()
		{
			base.OnBeforeCloneGearOwnerDelete();
			this._RWeaponDriver = null;
		}

		/// <summary>
		/// Spread only decays and sways while an owner exists.
		/// </summary>
		public override void OnOwnerUpdate()
		{
			if ( this.GearOwner )
			{
				this.UpdateSpreads();
			}
		}

        public override bool CanProcessCommand(GearCommandPullOutWeapon command)
        {
            // Refused while a pull-out or holster is in progress, or while WeaponPull already
            // shows the weapon drawn.
            if (this.IsPullingOutWeapon || this.IsHolsteringWeapon || this.AgentAnimator.GetInteger(cap_WeaponPull) > 0)
                return false;

            return true;
        }

        public override void ProcessCommand(GearCommandPullOutWeapon command)
        {
            this.IsPullingOutWeapon = true;
            // Re-arms the pull-out event handler so it runs once for this draw.
            this.alreadyEnteredPullingOutHandOnWeapon01 = false;

			// Writes the style parameter only when it differs from the current value.
			if (AgentAnimator.GetFloat(cap_WeaponStyle) != UserWeaponStyleParam)
            {
                AgentAnimator.SetFloat(cap_WeaponStyle, UserWeaponStyleParam);
            }

            // BackPull 0 for a secondary weapon and 1 otherwise, which the animator uses to pick
            // the draw motion.
            if (this.isSecondary)
            {
                this.AgentAnimator.SetFloat(cap_BackPull, 0f);
            }
            else
            {
                this.AgentAnimator.SetFloat(cap_BackPull, 1f);
            }

            if (this.AgentAnimator != null)
            {
                this.AgentAnimator.SetInteger(cap_WeaponPull, 1);
            }
        }
        public override bool CanProcessCommand(GearCommandHolsterWeapon command)
		{
			// Allowed only when the weapon is drawn (WeaponPull positive) and no other transition
			// is running.
			if ( this.IsHolsteringWeapon || this.IsPullingOutWeapon || this.AgentAnimator.GetInteger( cap_WeaponPull ) <= 0 )
				return false;

			return true;
		}

		public override void ProcessCommand( GearCommandHolsterWeapon command )
		{
			this.IsHolsteringWeapon = true;

			if ( this.AgentAnimator != null )
			{
				this.AgentAnimator.SetInteger( cap_WeaponPull, 0 );
			}

			this.alreadyEnteredHolsteringHandOffWeapon01 = false;
		}

		public virtual bool CanProcessCommand( GearCommandAimWeapon command )
        {
            // Refused when the weapon is not fully drawn, during reload or holster, for
            // NOT_AIMING, or when already aiming with the same type. Switching to another aim type
            // is allowed.
            if (!this.IsPulledOut || command.AimType == AimType.NOT_AIMING || this.IsReloadingWeapon || this.IsHolsteringWeapon || ( command.AimType == this.CurrentAimType && this.IsAiming ))
                return false;

            return true;
        }

        public void ProcessCommand(GearCommandAimWeapon command)
        {
            // Kick recovery restarts only on a fresh aim; switching aim type keeps the current
            // kick.
            if (!this.IsAiming)
                this.spread01 = 0f;

            this.UpdateSpreads();
            this.IsAiming = true;
            this.AgentAnimator.SetBool(cap_Aim, true);
            this.CurrentAimType = command.AimType;
        }

        /// <summary>
        /// Clears the animator Aim flag during the check itself and always returns true, so un-aim
        /// is never refused.
        /// </summary>
        public virtual bool CanProcessCommand(GearCommandUnAimWeapon command)
        {
            this.AgentAnimator.SetBool(cap_Aim, false);

            return true;
        }

        public virtual void ProcessCommand(GearCommandUnAimWeapon command)
        {
            this.IsAiming = false;
            this.CurrentAimType = AimType.NOT_AIMING;
        }

        /// <summary>
        /// Needs the weapon drawn and aimed with no reload or holster running. Then either the
        /// command skips the rate limit, or more than fireRate seconds have passed. Example: with
        /// fireRate 0.092 and a last shot at 10.00, a shot at 10.05 is refused and one at 10.10 is
        /// allowed.
        /// </summary>
        public virtual bool CanProcessCommand(GearCommandFireWeapon command)
        {
            if (!this.IsAiming ||
				this.IsHolsteringWeapon ||
				this.IsReloadingWeapon ||
				!this.IsPulledOut)
            {
                return false;
            }

            return command.IgnoreFireSpeed || Time.time - LastFireTime > fireRate;
        }

        public virtual void ProcessCommand(GearCommandFireWeapon command)
        {
            // x and z are centred on zero. y is (0.5..1 - negativeVerticalSpread) times
            // spreadAmount.y, so with the defaults it lies between 6 and 21 and is never below
            // zero.
            this.ApplySpread(new Vector3((UnityEngine.Random.value - 0.5f) * spreadAmount.x, (Random.Range(0.5f, 1f) - negativeVerticalSpread) * spreadAmount.y, (UnityEngine.Random.value - 0.5f) * spreadAmount.z));
        }

        /// <summary>
        /// Aims at a point noHitZ beyond the driver's target along the fire line, and shifts it by
        /// kick plus sway. The matrix has no rotation, so the shift is along world X and Y. It
        /// returns the rotation from the unspread direction to the shifted one.
        /// </summary>
        protected Quaternion GetDirectionSpread()
        {
            var tryFireToPosition = this._RWeaponDriver.tryFireToPosition;
            var fireDirection = (-this.ProjectileSpawnPoint + tryFireToPosition).normalized;
            var position = tryFireToPosition + fireDirection * RangedWeaponDriver.noHitZ;
            // ApplySpread stores the vertical kick negated, so the minus here turns an upward kick
            // into a positive Y offset.
            var spreadOffset = new Vector3(this.weaponSpread.x + this.cImmuted.x, -this.weaponSpread.y + this.cImmuted.y, 0f);
            var targetMatrix = Matrix4x4.TRS(position, Quaternion.identity, Vector3.one);
            var spreadPosition = targetMatrix.MultiplyPoint3x4(spreadOffset);
            var spreadDirection = (-this.ProjectileSpawnPoint + spreadPosition).normalized;
            return Quaternion.FromToRotation(fireDirection, spreadDirection);
        }

        /// <summary>
        /// Adds one shot's kick, scaled by the agent multiplier plus a situation extra, and sets
        /// spread01 to 1 so recovery starts again.
        /// </summary>
        public void ApplySpread(Vector3 _spreadAmount)
        {
            var agentRWeaponProps = this.AgentWeaponProps.RWeaponProps;
            var spreadMultiplier = agentRWeaponProps.SpreadMultiplier;

            // Only one extra applies, checked in this order: moving faster than 0.1 (unless
            // disabled), then blind-up aim, then crouching, which halves the multiplier. A moving
            // blind-up shot gets only the movement extra.
            if (this.locomMan && this.locomMan.Rb_H_Magnitude > 0.1f && !this.disableMoveSpread)
            {
                switch (this.locomMan.CurrentSpeedType)
                {
                    case LocomSpeedType.Walk:
                        spreadMultiplier += new Vector3(this.walkAddSpreadMultiplier, this.walkAddSpreadMultiplier, 0f);
                        break;

                    case LocomSpeedType.Run:
                        spreadMultiplier += new Vector3(this.runAddSpreadMultiplier, this.runAddSpreadMultiplier, 0f);
                        break;

					case LocomSpeedType.Sprint:
						spreadMultiplier += new Vector3( this.runAddSpreadMultiplier, this.runAddSpreadMultiplier, 0f );
						break;
				}
            }
            else if (this.CurrentAimType == AimType.BLINDUP)
            {
                spreadMultiplier += new Vector3(this.blindAimAddSpreadMultiplier, this.blindAimAddSpreadMultiplier, 0f);
            }
            else if (this.locomMan && this.locomMan.IsCrouching)
            {
                spreadMultiplier *= 0.5f;
            }

            // Each Min limits this shot's increase against MaxSpread; the running total is not
            // clamped here. The vertical part is stored negated.
            weaponSpread += new Vector3(
				Mathf.Min( _spreadAmount.x * spreadMultiplier.x, agentRWeaponProps.MaxSpread.x ),
				Mathf.Min( -_spreadAmount.y * spreadMultiplier.y, agentRWeaponProps.MaxSpread.y ),
				Mathf.Min( _spreadAmount.z * spreadMultiplier.z, agentRWeaponProps.MaxSpread.z )
			);

			// Body bob uses the raw kick with x negated, scaled by the agent's body multiplier.
			this.weaponBodyBobHV += new Vector2( -_spreadAmount.x * agentRWeaponProps.BodySpreadAgentMultiplier.x, _spreadAmount.y * agentRWeaponProps.BodySpreadAgentMultiplier.y );
			this.spread01 = 1f;
        }

        public virtual bool CanProcessCommand(GearCommandReloadWeapon command)
        {
            // Refused during holster, pull-out or a running reload, while the upper-body layer is
            // mid-transition, or when the command's projectile has no Projectile component.
            return
				!this.IsHolsteringWeapon &&
				!this.IsPullingOutWeapon &&
				!this.IsReloadingWeapon &&
				!this.AgentAnimator.IsInTransition( RangedWeaponDriver.upperBodyLayerIndex ) &&
				command.Projectile.GetComponent<Projectile>() != null;
        }

		public virtual void ProcessCommand( GearCommandReloadWeapon command )
		{
			// Sets the reload speed before firing the trigger. The single trigger is used when
			// singleReload is set, the full reload trigger otherwise.
			AgentAnimator.SetFloat( cap_ReloadSpeed, reloadSpeed );
			this.IsReloadingWeapon = true;

			if ( !singleReload )
			{
				this.AgentAnimator.SetTrigger( cap_Reload );
			}
			else
			{
				this.AgentAnimator.SetTrigger( cap_Single );
			}

			// Chamber-load weapons draw from the chamber-load sounds. The sound object is kept so
			// a cancelled reload can destroy it.
			if ( chamberLoad )
			{
				this._reloadSoundGo = MonoBasedInventoryGear.PlayRandomSound( this.transform.position, this.sounds.chamberLoadPrefabs, this.weaponMan.transform, PlayingAudioType.NULL );
			}
			else
			{
				this._reloadSoundGo = MonoBasedInventoryGear.PlayRandomSound( this.transform.position, this.sounds.reloadPrefabs, this.weaponMan.transform, PlayingAudioType.NULL );
			}

			// Resets success and the three reload event guards, so each reload event handler runs
			// once for this reload.
			this.lastReloadSuccessful = false;
			this.alreadyEnteredReloadingClipToWeapon01 = false;
			this.alreadyEnteredReloadingHandOnClip01 = false;
			this.alreadyEnteredReloadingReloadDone01 = false;
		}

		/// <summary>
		/// One guard per weapon event, so each handler acts once per pull-out, holster or reload.
		/// ProcessCommand clears them, and a cancelled reload sets them.
		/// </summary>
		protected bool alreadyEnteredPullingOutHandOnWeapon01 = false;
		protected bool alreadyEnteredHolsteringHandOffWeapon01 = false;
		protected bool alreadyEnteredReloadingHandOnClip01 = false;
		protected bool alreadyEnteredReloadingClipToWeapon01 = false;
		protected bool alreadyEnteredReloadingReloadDone01 = false;


		//If this is the client user
		protected virtual void CurrentUserPullingOutHandOnWeapon01()
		{
			if ( this.alreadyEnteredPullingOutHandOnWeapon01 )
				return;

			this.alreadyEnteredPullingOutHandOnWeapon01 = true;

			//Override Left and Right Hand Animations
			this.AgentAnimator.SetInteger( "RightHand", RightHandAnimNo );
			this.AgentAnimator.SetInteger( "LeftHand", LeftHandAnimNo );
			this._RWeaponDriver.CurrentUserPullingOutHandOnWeapon01();
		}

		//If this is the client user
		protected virtual void CurrentUserHolsteringHandOffWeapon01()
		{
			if ( this.alreadyEnteredHolsteringHandOffWeapon01 )
				return;

			this.alreadyEnteredHolsteringHandOffWeapon01 = true;

			this._RWeaponDriver.CurrentUserHolsteringHandOffWeapon01();
		}

		//If this is the client user
		public virtual void CurrentUserReloadingHandOnClip01()
		{
			if ( this.alreadyEnteredReloadingHandOnClip01 )
				return;

			this.alreadyEnteredReloadingHandOnClip01 = true;

			this._RWeaponDriver.CurrentUserReloadingHandOnClip01();
		}

		//If this is the client user
		public virtual void CurrentUserReloadingClipToWeapon01()
		{
			if ( this.alreadyEnteredReloadingClipToWeapon01 )
				return;

			this.alreadyEnteredReloadingClipToWeapon01 = true;

			this._RWeaponDriver.CurrentUserReloadingClipToWeapon01();
		}

		//If this is the client user
		public virtual void CurrentUserReloadingReloadDone01()
		{
			if ( this.alreadyEnteredReloadingReloadDone01 )
				return;

			this.alreadyEnteredReloadingReloadDone01 = true;

			// Shakes and marks the reload successful before telling the driver.
			// OnStateEnterCurrentUser reads the flag to tell a finished reload from an interrupted
			// one.
			this._RWeaponDriver.Shake();
			this.lastReloadSuccessful = true;
			this._RWeaponDriver.CurrentUserReloadingReloadDone01();
		}

		/// <summary>
		/// Stops the driver's reload handling and destroys the reload sound, if either exists.
		/// </summary>
		protected virtual void OnCancelReload()
		{
			if ( this._RWeaponDriver )
			{
				this._RWeaponDriver.OnCancelReload();
			}

			if ( this._reloadSoundGo )
			{
				Destroy( this._reloadSoundGo );
			}
		}

		/// <summary>
		/// Runs on each owner update. It builds the sway size from base, movement and aim type,
		/// picks a new sway target per axis once the old one is reached, eases the sway toward it,
		/// and damps the kick and body bob by spread01.
		/// </summary>
		protected void UpdateSpreads()
        {
			if (this.AgentWeaponProps == null)
                return;

            var currentImmutedSpread = this.ImmutedSpread;

            // The movement threshold here is 0.05, lower than the 0.1 that ApplySpread uses.
            if (this.locomMan && this.locomMan.ApproximateRbMagnitude > 0.05f)
            {
                switch (this.locomMan.CurrentSpeedType)
                {
                    case LocomSpeedType.Walk:
                        currentImmutedSpread += GameManager.walkAddISpread;
                        break;

                    case LocomSpeedType.Run:
                        currentImmutedSpread += GameManager.runAddISpread;
                        break;

					case LocomSpeedType.Sprint:
						currentImmutedSpread += GameManager.runAddISpread;
						break;
				}
            }

            // Hip fire (not aiming) and blind-up aim add extra sway; other aim types add none.
            switch (this.CurrentAimType)
            {
                case AimType.NOT_AIMING:
                    currentImmutedSpread += GameManager.hipAddISpread;
                    break;

                case AimType.BLINDUP:
                    currentImmutedSpread += GameManager.blindAddISpread;
                    break;
            }

            // A new target is picked only after the current one is reached. The sign alternates,
            // so the sway swings from side to side with a random size from 0 to the axis limit.
            if (Mathf.Abs(this.immutedTargetX - this.cImmuted.x) < eps)
            {
                this.immutedTargetX = (immutedSignX ? -1 : 1) * Random.Range(0f, this.AgentWeaponProps.RWeaponProps.ImmutedWeaponSpreadAgentMultiplier.x * currentImmutedSpread.x);
                this.immutedSignX = !this.immutedSignX;
            }

            if (Mathf.Abs(this.immutedTargetY - this.cImmuted.y) < eps)
            {
                this.immutedTargetY = (this.immutedSignY ? -1 : 1) * Random.Range(0f, this.AgentWeaponProps.RWeaponProps.ImmutedWeaponSpreadAgentMultiplier.y * currentImmutedSpread.y);
                this.immutedSignY = !this.immutedSignY;
            }

            this.spread01 = Mathf.SmoothDamp(this.spread01, 0f, ref this._spreadLerper, this.SpreadRecoverDampTimeMultiplier * this.AgentWeaponProps.RWeaponProps.WeaponSpreadRecoverDampTimeAgentMultiplier);
            this.cImmuted = Vector2.Lerp(this.cImmuted, new Vector2(this.immutedTargetX, this.immutedTargetY), Time.deltaTime * this.AgentWeaponProps.RWeaponProps.ImmutedSpreadChangeSpeed);
            // Multiplies the kick by spread01 on every update, so the decay compounds. Example:
            // with spread01 at 0.9 on one update and 0.8 on the next, a kick of 10 becomes 9 and
            // then 7.2.
            this.weaponSpread = Vector3.Lerp(Vector3.zero, this.weaponSpread, this.spread01);
            this.weaponBodyBobHV = Vector2.Lerp(Vector2.zero, this.weaponBodyBobHV, this.spread01);

            this.weaponArmSpread = new Vector3(this.weaponSpread.x * this.AgentWeaponProps.RWeaponProps.VisualArmSpreadMultiplier.x, this.weaponSpread.y * this.AgentWeaponProps.RWeaponProps.VisualArmSpreadMultiplier.y, this.weaponSpread.z * this.AgentWeaponProps.RWeaponProps.VisualArmSpreadMultiplier.z);
        }

        /// <summary>
        /// Passes animator state updates to the driver.
        /// </summary>
        public override void OnStateUpdateCurrentUser(AnimatorStateInfo stateInfo)
        {
            this._RWeaponDriver.OnStateUpdateCurrentUser(stateInfo);
        }

        public override void OnStateEnterCurrentUser(AnimatorStateInfo stateInfo)
        {
            // Entering any state other than the matching one ends the pull-out, holster or reload
            // flag.
            if (stateInfo.shortNameHash != RangedWeaponDriver.state_PullOutWeapon)
            {
                this.IsPullingOutWeapon = false;
            }

            if (stateInfo.shortNameHash != RangedWeaponDriver.state_HolsterWeapon)
            {
                this.IsHolsteringWeapon = false;
            }

            if (stateInfo.shortNameHash != RangedWeaponDriver.state_ReloadWeapon)
            {
                // A reload counts as cancelled only when the holster state is entered before the
                // reload-done event. Setting all three guards stops late reload events from
                // running their handlers.
                if (this.IsReloadingWeapon && !this.lastReloadSuccessful && stateInfo.shortNameHash == RangedWeaponDriver.state_HolsterWeapon)
                {
                    this.alreadyEnteredReloadingHandOnClip01 = true;
                    this.alreadyEnteredReloadingClipToWeapon01 = true;
                    this.alreadyEnteredReloadingReloadDone01 = true;
                    this.OnCancelReload();
                }

                this.IsReloadingWeapon = false;
                // Clears both reload triggers so a trigger still set cannot start another reload.
                this.AgentAnimator.ResetTrigger(cap_Reload);
                this.AgentAnimator.ResetTrigger(cap_Single);
            }

            this._RWeaponDriver.OnStateEnterCurrentUser(stateInfo);
        }

        public override void OnStateExitCurrentUser(AnimatorStateInfo stateInfo)
        {
            // Leaving the aiming state drops the arm spread at once, without waiting for it to
            // decay.
            if (stateInfo.shortNameHash == RangedWeaponDriver.state_AimingWithWeapon)
            {
                this.weaponArmSpread = Vector3.zero;
            }

            this._RWeaponDriver.OnStateExitCurrentUser(stateInfo);
        }

        public override void OnUserAgentDead()
        {
            // A player-controlled weapon tells its player driver about the death before the base
            // handling runs.
            var playerDriver = base.GetComponent<PlayerRangedWeaponDriver>();
            if (playerDriver)
            {
                playerDriver.OnDead();
            }

            base.OnUserAgentDead();
        }

		/// <summary>
		/// Audio source lists for fire, silenced fire, reload and chamber-load sounds. Reload picks
		/// one at random from the matching list.
		/// </summary>
		[System.Serializable]
		public class RangedWeaponSounds
		{
			public List<AudioSource> silencedFirePrefabs;
			public List<AudioSource> fireSoundPrefabs;
			public List<AudioSource> reloadPrefabs;
			public List<AudioSource> chamberLoadPrefabs;
		}
    }
}
