/*
 * Gives gear components an item id read from inventory components on the same object, plus two
 * static helpers: one switches physics and collider components on a transform, the other spawns a
 * random audio prefab. Awake, OnDestroy and OnRemoveLastActiveGear are empty virtual hooks for
 * derived gear.
 */
using Assets.IntenseTPS.Scripts.Audio;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Inventory;
using System.Collections.Generic;
using UnityEngine;


namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear {
    public abstract class MonoBasedInventoryGear : MonoBehaviourWithOwner, IGear<GameObject>, IGearCommandHandler, IGearOwner<GameObject> {

        #region Properties

        /// <summary>
        /// Returns the "ItemID" of the attached "InventoryItemID" or "InventoryItem" component. Returns 0 if no component is found.
        /// </summary>
        public int GearID {
            get {
                // InventoryItemID is checked before InventoryItem, so when both are present the
                // former's ItemID wins; each read calls GetComponent again, so the id is not
                // cached.
                InventoryItemID itemIdComponent = GetComponent<InventoryItemID>();
                if (itemIdComponent)
                    return itemIdComponent.ItemID;
                InventoryItem inventoryItem = GetComponent<InventoryItem>();
                if (inventoryItem)
                    return inventoryItem.ItemID;
                return 0;
            }
        }
        #region interface gear implementation (override as needed)

        //override in derived classes to run extra logic when the last active gear is removed.
        public virtual void OnRemoveLastActiveGear() { }
        #endregion

        #endregion

        #region Functions

        #region MonoBehaviours

        protected virtual void Awake() { }

        protected virtual void OnDestroy() { }

        #endregion



        //puts various components on/off if they exist.
        public static void SetGearComponents(Transform _t, bool enableComponents) {
            if (!_t) {
                return;
            }
            // Disabling turns the rigidbody kinematic and switches off each collider type that is
            // present, e.g. enableComponents false sets isKinematic true; enabling reverses both.
            if (_t.GetComponent<Rigidbody>()) {
                _t.GetComponent<Rigidbody>().isKinematic = !enableComponents;
            }
            if (_t.GetComponent<BoxCollider>()) {
                _t.GetComponent<BoxCollider>().enabled = enableComponents;
            }
            if (_t.GetComponent<SphereCollider>()) {
                _t.GetComponent<SphereCollider>().enabled = enableComponents;
            }
            if (_t.GetComponent<CapsuleCollider>()) {
                _t.GetComponent<CapsuleCollider>().enabled = enableComponents;
            }
        }


        //instantiates a randomly chosen audio source prefab at the given position.
        public static GameObject PlayRandomSound(Vector3 _pos, List<AudioSource> _prefabs, Transform _setParent = null, PlayingAudioType _audioType = PlayingAudioType.NULL, GameObject _ownerForAudioManager = null) {
            if (_prefabs == null || _prefabs.Count == 0) { return null; }

            // Random.Range with int arguments excludes the upper bound, so with three prefabs the
            // index is 0, 1 or 2; a null entry at that index returns null without trying another.
            int audIndex = Random.Range(0, _prefabs.Count);
            if (_prefabs[audIndex] != null) {
                var final = Instantiate(_prefabs[audIndex].gameObject, _pos, Quaternion.identity, _setParent);
                // The audio manager is told about the sound only when an owner object is given.
                if (_ownerForAudioManager)
                    AudioManager.IAmBeingPlayed(final.GetComponent<AudioSource>(), _ownerForAudioManager, _audioType);
                return final;
            }
            return null;
        }

        #endregion
    }
}
