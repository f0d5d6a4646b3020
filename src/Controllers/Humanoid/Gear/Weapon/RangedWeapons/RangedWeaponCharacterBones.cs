/*
 * Builds a tree of empty helper transforms on a humanoid character for ranged-weapon aiming and
 * IK, and tears it down again. The constructor hangs one AimFixers root under the head bone. It
 * places the aim, both elbow-hint sets, the look transform and three temporary IK transforms under
 * that root, then adds one fixer under each hand bone. Other code reads them only through the
 * get-only properties. DestroyAll removes the three top-level objects, and with them the whole
 * tree.
 */
using Assets.IntenseTPS.Scripts.Other;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon.RangedWeapons
{
    /// <summary>
    /// Ranged weapon fixers are grouped via this class.
    /// </summary>
    public class RangedWeaponCharacterBones
    {
        /// <summary>
        /// Each static name string is paired with the Transform property declared after it. The
        /// properties are set only inside the constructor and stay null when its humanoid check
        /// fails.
        /// </summary>
        public static string _name_AimFixers = "AimFixers";
        public Transform AimFixers { get; private set; }

        public static string _name_WeaponIKAimFixerTemp_NotToTouch = "WeaponIKAimFixerTemp_NotToTouch";
        public Transform WeaponIKAimFixerTemp_NotToTouch { get; private set; }

        public static string _name_WeaponIKLeftElbowFixerTemp_NotToTouch = "WeaponIKLeftElbowFixerTemp_NotToTouch";
        public Transform WeaponIKLeftElbowFixerTemp_NotToTouch { get; private set; }

        public static string _name_WeaponIKRightElbowFixerTemp_NotToTouch = "WeaponIKRightElbowFixerTemp_NotToTouch";
        public Transform WeaponIKRightElbowFixerTemp_NotToTouch { get; private set; }

        public static string _name_RightHandFixer = "RightHandFixer";
        public Transform RightHandFixer { get; private set; }

        public static string _name_LeftHandFixer = "LeftHandFixer";
        public Transform LeftHandFixer { get; private set; }


        public static string _name_AimFixerUp = "AimFixerUp";
        public Transform AimFixerUp { get; private set; }

        public static string _name_AimFixerFw = "AimFixerForward";
        public Transform AimFixerFw { get; private set; }

        public static string _name_AimFixerDown = "AimFixerDown";
        public Transform AimFixerDown { get; private set; }

        public static string _name_AimFixerLeft = "AimFixerLeft";
        public Transform AimFixerLeft { get; private set; }

        public static string _name_AimFixerRight = "AimFixerRight";
        public Transform AimFixerRight { get; private set; }


        public static string _name_RightElbowHintFixerUp = "RightElbowFixerUp";
        public Transform RightElbowHintFixerUp { get; private set; }

        /// <summary>
        /// The forward elbow-hint properties pair with names that have no direction suffix, unlike
        /// AimFixerFw, whose name is AimFixerForward.
        /// </summary>
        public static string _name_RightElbowHintFixerFw = "RightElbowFixer";
        public Transform RightElbowHintFixerFw { get; private set; }

        public static string _name_RightElbowHintFixerDown = "RightElbowFixerDown";
        public Transform RightElbowHintFixerDown { get; private set; }

        public static string _name_RightElbowHintFixerLeft = "RightElbowFixerLeft";
        public Transform RightElbowHintFixerLeft { get; private set; }

        public static string _name_RightElbowHintFixerRight = "RightElbowFixerRight";
        public Transform RightElbowHintFixerRight { get; private set; }


        public static string _name_LeftElbowHintFixerUp = "LeftElbowFixerUp";
        public Transform LeftElbowHintFixerUp { get; private set; }

        public static string _name_LeftElbowHintFixerFw = "LeftElbowFixer";
        public Transform LeftElbowHintFixerFw { get; private set; }

        public static string _name_LeftElbowHintFixerDown = "LeftElbowFixerDown";
        public Transform LeftElbowHintFixerDown { get; private set; }

        public static string _name_LeftElbowHintFixerLeft = "LeftElbowFixerLeft";
        public Transform LeftElbowHintFixerLeft { get; private set; }

        public static string _name_LeftElbowHintFixerRight = "LeftElbowFixerRight";
        public Transform LeftElbowHintFixerRight { get; private set; }


        public static string _name_LookAngleHV = "LookAngleHV";
        public Transform LookAngleHV { get; private set; }

        /// <summary>
        /// Destroys the all.
        /// </summary>
        public void DestroyAll()
        {
            // Destroying AimFixers also removes every transform parented to it, so only the two
            // hand fixers, which hang under the hand bones instead, need their own calls. Unity's
            // bool test on a Transform is false for null, so after a failed constructor every call
            // is skipped. Destroy takes effect at the end of the current frame.
            if (AimFixers)UnityEngine.Object.Destroy(AimFixers.gameObject);
            if (LeftHandFixer) UnityEngine.Object.Destroy(LeftHandFixer.gameObject);
            if (RightHandFixer) UnityEngine.Object.Destroy(RightHandFixer.gameObject);

        }

        /// <summary>
        /// Only the animator is read here. A null or non-humanoid animator builds nothing, leaving
        /// every property null.
        /// </summary>
        public RangedWeaponCharacterBones( Animator _Animator, RangedWeapon _rWeapon,RangedWeaponDriver _rWeaponDriver)
        {

			if ( _Animator != null  && _Animator.isHuman )
			{
                // GetBoneTransform returns null when the rig has no mapped head bone. In that case
                // SetParent(null) leaves AimFixers at the scene root.
                AimFixers = new GameObject().transform; ;
                AimFixers.SetParent(_Animator.GetBoneTransform(HumanBodyBones.Head));


                Transform RightHand = _Animator.GetBoneTransform(HumanBodyBones.RightHand);
                Transform LeftHand = _Animator.GetBoneTransform(HumanBodyBones.LeftHand);


                //...And Dynamic Parents
                AimFixerUp = new GameObject().transform;
                // A new GameObject starts at the world origin, and SetParent keeps the world pose
                // by default. AimFixers has not been moved yet, so each child lines up with it and
                // keeps that relation through the reset call at the end.
                AimFixerUp.SetParent(AimFixers);
                AimFixerFw = new GameObject().transform;
                AimFixerFw.SetParent(AimFixers);
                AimFixerDown = new GameObject().transform;
                AimFixerDown.SetParent(AimFixers);
                AimFixerLeft = new GameObject().transform;
                AimFixerLeft.SetParent(AimFixers);
                AimFixerRight = new GameObject().transform;
                AimFixerRight.SetParent(AimFixers);

                //------ Right Elbow
                //...And Dynamic Parents
                RightElbowHintFixerUp = new GameObject().transform;
                RightElbowHintFixerUp.SetParent(AimFixers);
                RightElbowHintFixerFw = new GameObject().transform;
                RightElbowHintFixerFw.SetParent(AimFixers);
                RightElbowHintFixerDown = new GameObject().transform;
                RightElbowHintFixerDown.SetParent(AimFixers);
                RightElbowHintFixerLeft = new GameObject().transform;
                RightElbowHintFixerLeft.SetParent(AimFixers);
                RightElbowHintFixerRight = new GameObject().transform;
                RightElbowHintFixerRight.SetParent(AimFixers);

                //------ Left Elbow
                //...And Dynamic Parents
                LeftElbowHintFixerUp = new GameObject().transform;
                LeftElbowHintFixerUp.SetParent(AimFixers);
                LeftElbowHintFixerFw = new GameObject().transform;
                LeftElbowHintFixerFw.SetParent(AimFixers);
                LeftElbowHintFixerDown = new GameObject().transform;
                LeftElbowHintFixerDown.SetParent(AimFixers);
                LeftElbowHintFixerLeft = new GameObject().transform;
                LeftElbowHintFixerLeft.SetParent(AimFixers);
                LeftElbowHintFixerRight = new GameObject().transform;
                LeftElbowHintFixerRight.SetParent(AimFixers);


                // The look transform shares the same parent and starting pose as the fixers above.
                LookAngleHV = new GameObject().transform;
                LookAngleHV.SetParent(AimFixers);



                // The three temporary IK transforms are also children of AimFixers, so DestroyAll
                // removes them together with the rest of the tree.
                WeaponIKAimFixerTemp_NotToTouch = new GameObject().transform;
                WeaponIKAimFixerTemp_NotToTouch.SetParent(AimFixers);
                WeaponIKLeftElbowFixerTemp_NotToTouch = new GameObject().transform;
                WeaponIKLeftElbowFixerTemp_NotToTouch.SetParent(AimFixers);
                WeaponIKRightElbowFixerTemp_NotToTouch = new GameObject().transform;
                WeaponIKRightElbowFixerTemp_NotToTouch.SetParent(AimFixers);


                // Hand fixers go straight under the hand bones rather than AimFixers, and each is
                // skipped when its bone is unmapped. With the default SetParent they keep the
                // world-origin pose they were created at, since the reset call below is made on
                // AimFixers.
                if (RightHand)
                {
                    RightHandFixer = new GameObject().transform;
                    RightHandFixer.SetParent(RightHand);
                }

                if (LeftHand)
                {
                    LeftHandFixer = new GameObject().transform;
                    LeftHandFixer.SetParent(LeftHand);
                }


                // This runs last, after every child is attached, so whatever local pose it gives
                // AimFixers is carried by its whole child tree.
                AimFixers.ResetTransformLocal();

			}

        }
       
    }
}
