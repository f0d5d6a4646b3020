/*
 * Connects the player's throwable gear to the inventory menu, the HUD and the Throw button. Awake
 * subscribes to the inventory tab's collect, drop/destroy, option-creation and option-click events
 * and to the Throw button, and OnDestroy removes those subscriptions. Collecting or dropping
 * throwable items adds or removes one gear entry per unit. When the item is the current active
 * gear, the HUD count is refreshed. Equipping passes StartUsingGearAsCurrentActive a gear id made
 * of the item id plus "-1". GetGearCloneOwnerSet builds a clone from the item prefab and keeps its
 * PlayerSlingThrowableDriver in throwableDriver, which PullThrowable and UseGear then call.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable.SlingThrowables;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using Assets.IntenseTPS.Scripts.Controls;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using Assets.IntenseTPS.Scripts.UI;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable
{
	public class
		PlayerThrowableManager : ThrowableManager
	{
		/// <summary>
		/// Assigned only when GetGearCloneOwnerSet spawns a clone with a SlingThrowable.
		/// PullThrowable reads null as "nothing to drive yet" and advances the gear switch instead.
		/// </summary>
		public PlayerSlingThrowableDriver throwableDriver;
		/// <summary>
		/// When true, OnBeforeOverride calls PullThrowable.
		/// </summary>
		[HideInInspector]
		public bool pullout;
		[HideInInspector]
		public GearSwtich gearSwtich;
        [Space]
        public AudioClip pulloutSound, throwSound;
        private PlayerMenuEnabler menuEnabler;
		private InGameHud inGameHud;
		private UserInput userInput;
		public ItemMenuTab ItemTab { get; private set; }
		public InGameHud InGameHud { get { return inGameHud; } }
		protected override void Awake()
		{
			// Runs first so that the base ThrowableEvents instance exists before the rest of this
			// setup.
			base.Awake();
			var playerSlot = PlayerSlot.Instance;
			inGameHud = playerSlot.hud;
			menuEnabler = playerSlot.playerMenuEnabler;
			StartUp(new ThrowableManagerController(), gameObject, GetComponent<Animator>());
			gearSwtich = GetComponent<GearSwtich>();
            userInput = GetComponent<UserInput>();
			// Registers this manager back on the GearSwtich found on the same object, so a
			// GearSwtich component is required here.
			gearSwtich.throwableManager = this;
			// The menu enabler and the item tab are both optional. Without them, no inventory
			// events are wired and only the Throw button is heard.
			if (menuEnabler)
			{
				ItemTab = menuEnabler.GetTab<ItemMenuTab>();
			}
			if (ItemTab)
			{
				ItemTab.onItemCollect += OnItemCollect;
				if (ItemTab.CellMatrixProps.DropDestroyPanel)
					ItemTab.CellMatrixProps.DropDestroyPanel.OnItemDropOrDestroy += OnItemDropOrDestroy;
				// Both option listeners are registered for the Throwable item type only, so other
				// item types never reach these handlers.
				ItemTab._ItemMatrix.AddItemOptionListener(ItemType.Throwable, OptionActionType.ONBEFORECREATEOPTION, OnBeforeCreateThrowableOptions);
				ItemTab._ItemMatrix.AddItemOptionListener(ItemType.Throwable, OptionActionType.ONCLICKOPTION, OnItemOptionClick);
			}

            if (userInput)
			{
				// Fires on button-down only, so holding Throw calls PullThrowable once per press.
				userInput.ListenButton(DefinedControls.Throw, PullThrowable, ButtonListenType.Down);
			}
		}

        

        /// <summary>
        /// Undoes each subscription made in Awake. The extra _ItemMatrix null check guards the case
        /// where the matrix is already gone during teardown.
        /// </summary>
        private void OnDestroy()
		{
			if (ItemTab)
			{
				ItemTab.onItemCollect -= OnItemCollect;
				if (ItemTab.CellMatrixProps.DropDestroyPanel)
					ItemTab.CellMatrixProps.DropDestroyPanel.OnItemDropOrDestroy -= OnItemDropOrDestroy;
				if (ItemTab._ItemMatrix != null)
				{
					ItemTab._ItemMatrix.RemoveItemOptionListener(ItemType.Throwable, OptionActionType.ONBEFORECREATEOPTION, OnBeforeCreateThrowableOptions);
					ItemTab._ItemMatrix.RemoveItemOptionListener(ItemType.Throwable, OptionActionType.ONCLICKOPTION, OnItemOptionClick);
				}
			}
			if (userInput)
				userInput.CancelListenButton(DefinedControls.Throw, PullThrowable, ButtonListenType.Down);
		}

		/// <summary>
		/// Only the equip option is handled. For example, an item with ItemID 42 is equipped under
		/// the gear id "42-1".
		/// </summary>
		private void OnItemOptionClick(ItemOptionEventArgs args)
		{
			if (args.ItemOption.OptionName == GameManager.gearEquipItemOptionName)
			{
				string _fullId = args.ItemOption.Item.ItemID.ToString();
				StartUsingGearAsCurrentActive(_fullId + "-1", true, true);
			}
		}

		private void OnBeforeCreateThrowableOptions(ItemOptionEventArgs args)
		{
			// A sentinel value that matches no normal item id when no gear is active, so the equip
			// option then stays visible.
			int currentItemID = int.MinValue;
			if (CurrentActiveGear != null)
			{
				currentItemID = CurrentActiveGear.GearID;
			}
			if (args.ItemOption.OptionName == GameManager.gearEquipItemOptionName && args.InventoryItem.ItemID == currentItemID)
			{
				args.IsVisible = false;
			}
		}

		/// <summary>
		/// Both outs stay null when the id has no prefab in the dictionary or the spawned clone has
		/// no SlingThrowable.
		/// </summary>
		protected override void GetGearCloneOwnerSet(string _gearID,
			out ThrowableBase _gear, out ThrowableDriver _gearDriver)
		{
			_gear = null;
			_gearDriver = null;
			int itemID;
			InventoryItem panelItem;
      GameObject spawnedGameObject;
      string rawGunID;
      MainUI.GetItemIDFormGunID(_gearID, out itemID,out rawGunID);
			panelItem = ItemPrefabDictionary.GetItemFromDictionary(itemID);
			if (!panelItem) return;
			spawnedGameObject = Instantiate(panelItem.gameObject);
			if (spawnedGameObject.GetComponent<SlingThrowable>())
			{
				_gear = spawnedGameObject.GetComponent<SlingThrowable>();
				_gear.SetOwner(gameObject);
				// AddComponent runs the driver's Awake on an active object, and that Awake reads
				// GearOwner. The owner must therefore be set on the line above first, or the
				// driver logs "Nothing to drive..." and removes itself.
				PlayerSlingThrowableDriver driver = spawnedGameObject.AddComponent<PlayerSlingThrowableDriver>();
				throwableDriver = driver;
				_gearDriver = driver;
			}
		}

		private void OnItemCollect(string _fullid, int _collectedCount)
		{
			int itemID;
			InventoryItem panelItem;
      string rawGunID;
      MainUI.GetItemIDFormGunID(_fullid, out itemID,out rawGunID);
			// An item id of 0 means no usable item id was parsed, so the event is ignored.
			if (itemID == 0) return;
			panelItem = ItemPrefabDictionary.GetItemFromDictionary(itemID);
			if (!panelItem) return;
			if (panelItem.ItemType == ItemType.Throwable)
			{
				// AddGear is called once per unit: collecting 3 grenades makes three AddGear calls
				// under the same full id.
				for (int i = 0; i < _collectedCount; i++)
				{
					AddGear(_fullid);
				}
			}
			// This check runs even for non-throwable items, but it matches only when the item is
			// the active gear.
			if (CurrentActiveGear && itemID == CurrentActiveGear.GearID)
			{
				int count;
				// TryGetValue leaves count at 0 when the full id has no entry, so the HUD then
				// shows 0.
				gearCounts.TryGetValue(_fullid, out count);
				inGameHud.SetThrowableCount(count);
			}
		}

		private void OnItemDropOrDestroy(string fullID, int _count)
		{
			int itemID;
      string rawGunID;
      MainUI.GetItemIDFormGunID(fullID, out itemID,out rawGunID);
			if (itemID == 0) return;
			InventoryItem panelItem = ItemPrefabDictionary.GetItemFromDictionary(itemID);
			if (panelItem.ItemType == ItemType.Throwable)
			{
				for (int i = 0; i < _count; i++)
				{
					RemoveGear(fullID);
				}
			}
			// With no active gear left, the throwable HUD panel is hidden rather than updated.
			if (CurrentActiveGear == null)
			{
				if (InGameHud)
				{
					InGameHud.DisableThrowablePanel();
				}
			}
			else if (itemID == CurrentActiveGear.GearID)
			{
				int count;
				gearCounts.TryGetValue(fullID, out count);
				inGameHud.SetThrowableCount(count);
			}
		}

		/// <summary>
		/// Runs the base death handling first, which acts only while the manager is enabled. The
		/// Throw button is then always released and the gear switch deactivated.
		/// </summary>
		protected override void OnAgentDead()
		{
			base.OnAgentDead();
            userInput.CancelListenButton(DefinedControls.Throw, PullThrowable, ButtonListenType.Down);
			gearSwtich.DisActive();
		}

		/// <summary>
		/// With _pull, the driver's pull is requested at once and TryPull waits for the pull-out
		/// command to be accepted before equipping. Without _pull, the gear is equipped immediately
		/// and then pulled.
		/// </summary>
		public void UseGear(int id,bool _pull = true)
		{
			if(_pull)
			{
				throwableDriver.PlayerPullThrowable();
				StartCoroutine(TryPull(id));
			}
			else
			{
				StartUsingGearAsCurrentActive(id + "-1", true, true);
        throwableDriver.PlayerPullThrowable();
			}

		}
		/// <summary>
		/// Polls once per frame: when the gear and driver reject the pull-out command, it yields
		/// one frame and starts a fresh TryPull coroutine for the next check.
		/// </summary>
		private IEnumerator TryPull(int id)
		{
			GearCommandPullOutThrowable pullOutCommand = new GearCommandPullOutThrowable();
			if (!CanGearNDriverProcessCommand(pullOutCommand))
			{
				yield return null;
				StartCoroutine(TryPull(id));
			}
			else
			{
				StartUsingGearAsCurrentActive(id + "-1", true, true);
        throwableDriver.PlayerPullThrowable();
				StopCoroutine(TryPull(id));
			}
		}
		public void PullThrowable()
		{
			// With no driver yet, the press cycles the gear switch instead of throwing.
			if (throwableDriver)
      {
        throwableDriver.PlayerPullThrowable();
      }
			else
			{
				gearSwtich.ToNext();
			}
		}

		/// <summary>
		/// Applies the pullout flag whenever the base invokes this hook.
		/// </summary>
		protected override void OnBeforeOverride()
		{
			if (pullout)
			{
				PullThrowable();
			}
		}
	}
}
