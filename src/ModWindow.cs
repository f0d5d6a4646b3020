/*
 * Runs an in-level editor panel: a paged grid of ModTags lists items, AI agents, level objects or
 * maps by the selected type, and picking an entry arms a placement tip that follows the mouse over
 * layerMask surfaces, while picking a map loads it. While the tip is armed, Update drives one mode
 * from mouse input: placing the chosen prefab, deleting clicked objects, or picking up an object
 * and dropping it elsewhere, with the middle button cancelling. Most actions start the 0.7 second
 * ColdTime cooldown through the shared colding flag, which several actions check before running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;

public class ModWindow : WindowBase {

    /// <summary>
    /// Index into the current type's list of the entry to place; -1 means no placement entry, which
    /// is also the state in delete and move modes.
    /// </summary>
    int swapId = -1;

    [Header("****mod window***")]
    public ModTag[] modTags;

    /// <summary>
    /// Marker that follows the mouse hit point; its material shows the current mode and it is
    /// hidden whenever no mode is armed.
    /// </summary>
    public Renderer swapTip;
    public LayerMask layerMask;
    public Material inSawap;
    public Material inDelet;
    public Material inMove;

    /// <summary>
    /// _type selects the list (0 items, 1 AI agents, 2 level objects, 3 maps); _page counts pages
    /// of modTags.Length entries; canNext is set by RelaodTags when entries exist past this page.
    /// </summary>
    int _page;
    int _type;
    bool canNext;

    /// <summary>
    /// inEitd is true while any tip mode is armed; indelet and readyForMove pick delete or move
    /// mode, inMov means an object is being carried, and colding is the cooldown lock.
    /// </summary>
    bool readyForMove, inEitd, indelet, colding, inMov;
    /// <summary>
    /// The carried object's pose from before pickup, used by every cancel path to put it back.
    /// </summary>
    Vector3 _pos, _rot;
    Transform _moveTarget;
	// Use this for initialization

	void Start () {
        // _type and _page start at 0, so the grid first shows page 0 of the item list, with the
        // tip hidden.
        RelaodTags();
        CloseTip();
	}

    public override void Update()
    {
        base.Update();

        if (inEitd)
        {
            float ang = Input.GetAxis("Mouse ScrollWheel");
            if (ang != 0)
            {
                // The scroll reading is scaled to degrees about world up; a reading of 0.1 turns
                // the tip 4.5 degrees.
                ang *= 45;
                swapTip.transform.Rotate(Vector3.up * ang, Space.World);
            }

            // Middle button cancels: a carried object returns to its saved pose with physics
            // restored, then the whole mode is closed.
            if (Input.GetMouseButton(2))
            {
                if (inMov && _moveTarget)
                {
                    _moveTarget.position = _pos;
                    _moveTarget.eulerAngles = _rot;
                    PhyComp(true, _moveTarget.gameObject);

                    readyForMove = true;
                    inMov = false;
                    _moveTarget = null;

                    colding = true;
                    StartCoroutine(ColdTime());
                }

                CloseTip();
            }

            RaycastHit hit;
            // The branches below are checked in order, so carrying takes priority over delete,
            // move pickup and placement.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 500f, layerMask))
            {
                swapTip.transform.position = hit.point;

                if (inMov && _moveTarget)
                {
                    // The carried object rides half a unit above the tip and copies its rotation;
                    // a left click drops it there with physics on and returns to pick-up mode.
                    _moveTarget.position = swapTip.transform.position + new Vector3(0, 0.5f, 0);
                    _moveTarget.rotation = swapTip.transform.rotation;

                    // The cooldown started by the pickup keeps the same held click from dropping
                    // the object at once.
                    if (Input.GetMouseButton(0) && !colding)
                    {
                        PhyComp(true, _moveTarget.gameObject);

                        readyForMove = true;
                        inMov = false;
                        _moveTarget = null;

                        colding = true;
                        MainUI.Instance.DefaultSound(1);
                        StartCoroutine(ColdTime());
                    }
                }
                else if (indelet && !colding)
                {
                    if (Input.GetMouseButton(0))
                    {
                        TryDeletObject(hit.collider.gameObject);
                    }
                }
                else if (readyForMove && !colding)
                {
                    if (Input.GetMouseButton(0))
                    {
                        StartMove(hit.collider.gameObject);
                    }
                }
                else if (swapId != -1 && Input.GetMouseButton(0))
                {
                    InsObject();
                    CloseTip();
                }
            }
            else
            {
                // With no valid surface under the mouse, a left click while carrying puts the
                // object back where it was picked up.
                if (Input.GetMouseButton(0) && inMov && _moveTarget)
                {
                    _moveTarget.position = _pos;
                    _moveTarget.eulerAngles = _rot;
                    PhyComp(true, _moveTarget.gameObject);

                    readyForMove = true;
                    inMov = false;
                    _moveTarget = null;

                    colding = true;
                    StartCoroutine(ColdTime());
                }
            }
            
        }
    }

    public void Save()
    {
        // Only saves inside a level, where MainUI has a levelManager, and not during cooldown.
        if (colding || !MainUI.Instance.levelManager)
            return;

        GameManager.SaveGame("", false, false);
        colding = true;
        StartCoroutine(ColdTime());
    }
    
    public void InsObject()
    {
        // genObject stays null for type 3, so nothing spawns; maps are loaded in SwapTip instead.
        GameObject genObject = null;

        switch (_type)
        {
            case 0:
                genObject = GenSingleton<ItemPrefabDictionary>.Instance.itemList[swapId].gameObject;

                DropContainer drop = genObject.GetComponent<DropContainer>();
                // Items that carry a DropContainer are spawned as its container prefab instead of
                // the item itself.
                if (drop)
                    genObject = drop.ContainerPrefab;

                break;
            case 1:
                genObject = GenSingleton<GameManager>.Instance.allAiAgents[swapId];
                
                break;

            case 2:
                genObject = GenSingleton<ItemPrefabDictionary>.Instance.objList[swapId].gameObject;
                break;

            case 3:
                break;
        }

        if(genObject)
        {
            // Spawns half a unit above the tip with its rotation, the same offset the carried
            // object uses.
            GameObject spawned = Instantiate(genObject, swapTip.transform.position + new Vector3(0, 0.5f, 0), swapTip.transform.rotation);
            MainUI.Instance.DefaultSound(1);

            // Spawned items get their collider on and rigidbody non-kinematic so they fall and can
            // be hit; other types keep their prefab settings.
            if(_type == 0)
            {
                Collider col = spawned.GetComponent<Collider>();
                if (col)
                    col.enabled = true;

                Rigidbody rig = spawned.GetComponent<Rigidbody>();
                if (rig)
                    rig.isKinematic = false;
            }
        }

    }

    public void StartMove(GameObject _tar)
    {
        if (!_tar)
            return;

        // Only objects with a LevelObject, or with both a Rigidbody and a Collider, can be picked;
        // anything else plays sound 2 and leaves move mode armed.
        bool can = false;

        if(_tar.GetComponent<LevelObject>())
            can = true;
        if (_tar.GetComponent<Rigidbody>() && _tar.GetComponent<Collider>())
            can = true;

        if(can)
        {
            // The pose is saved before physics is turned off so the cancel paths can restore it.
            _pos = _tar.transform.position;
            _rot = _tar.transform.eulerAngles;
            PhyComp(false, _tar);
            _moveTarget = _tar.transform;
            inMov = true;
            readyForMove = false;
            MainUI.Instance.DefaultSound(0);

            colding = true;
            StartCoroutine(ColdTime());
        }
        else
            MainUI.Instance.DefaultSound(2);

        // The cooldown runs in both outcomes, so a refused pick also waits before the next try.
        colding = true;
        StartCoroutine(ColdTime());
    }

    /// <summary>
    /// One switch for physics: enabled means collider on and rigidbody non-kinematic; disabling
    /// freezes the object and keeps the tip raycast from hitting it while carried.
    /// </summary>
    public void PhyComp(bool _enable, GameObject _tar)
    {
        if (!_tar)
            return;

        Rigidbody rig = _tar.GetComponent<Rigidbody>();
        Collider col = _tar.GetComponent<Collider>();

        if (rig)
            rig.isKinematic = !_enable;
        if(col)
            col.enabled = _enable;
    }

    public void TryDeletObject(GameObject _obj)
    {

        // LevelObjects go back through ReCollect before being destroyed; other objects are deleted
        // only with a Rigidbody and Collider and no CharacterManager, so characters are refused.
        LevelObject item = _obj.GetComponent<LevelObject>();
        if (item)
        {
            item.ReCollect();
            MainUI.Instance.DefaultSound(1);
            Destroy(_obj);
            colding = true;
            StartCoroutine(ColdTime());
            return;
        }

        bool deleted;
        if (_obj.GetComponent<Rigidbody>() && _obj.GetComponent<Collider>())
        {
            if (_obj.GetComponent<CharacterManager>())
                deleted = false;
            else
            {
                Destroy(_obj);
                deleted = true;
            }
        }
        else
            deleted=false;

        // Sound 1 marks success and sound 2 refusal, the same pairing StartMove and TimeChang use.
        if(deleted)
            MainUI.Instance.DefaultSound(1);
        else
            MainUI.Instance.DefaultSound(2);

        colding = true;
        StartCoroutine(ColdTime());
    }

    public override void WindowClose()
    {
        base.WindowClose();

        FullyColos();
    }

    public void FullyColos()
    {
        // Puts a carried object back at its saved pose with physics on before clearing the mode,
        // so closing the window leaves nothing frozen mid-move.
        if (inMov && _moveTarget)
        {
            _moveTarget.position = _pos;
            _moveTarget.eulerAngles = _rot;
            PhyComp(true, _moveTarget.gameObject);
        }

        CloseTip();
    }

    public void TimeChang()
    {
        // Returns silently during cooldown, outside a level or while a tip is armed; with a player
        // present it plays the refusal sound instead of toggling pause.
        if (colding || !MainUI.Instance.levelManager || inEitd)
            return;

        if (!MainUI.Instance.player)
        {
            // The sound is picked from the state before toggling: reset audio when paused, stop
            // audio when running.
            if (GameManager.gamePased)
                MainUI.UiSound(MainUI.Instance.TimeResetAudio);
            else
                MainUI.UiSound(MainUI.Instance.TimeStopAudio);

            GameManager.GamePased(!GameManager.gamePased);

            colding = true;
            StartCoroutine(ColdTime());
        }
        else
            MainUI.Instance.DefaultSound(2);
        
    }

    public void DeletMode()
    {
        // SwapTip(-1) arms the tip with no placement entry; delete mode and its material are set
        // only if arming succeeded.
        if(SwapTip(-1))
        {
            indelet = true;
            swapTip.material = inDelet;
        }
    }

    public bool SwapTip(int _id)
    {

        // Refused during cooldown, while a tip is already armed, or while a map is loading.
        if (colding || inEitd || GameManager.mapLoading)
            return false;

        // For type 3, a real id loads that map instead of arming the tip: the player slot is
        // cleared and the background shown before loading the map name with the -none suffix.
        if (_type == 3 && _id != -1)
        {
            PlayerSlot _slot = PlayerSlot.Instance;
            _slot.ClearSlot();

            GameManager.mainMuen = false;
            MainUI.Instance.backgroud.alpha = 1;

            GameManager.LoadAMap(GenSingleton<GameManager>.Instance.mapsOfThisGame[_id].mapName + "-none");
            return true;
        }
        else if(MainUI.Instance.levelManager)
        {
            // Arming needs a level; CloseTip resets any earlier mode and starts the cooldown, so
            // the first action in the new mode waits 0.7 seconds.
            CloseTip();

            MainUI.Instance.DefaultSound(0);

            swapId = _id;
            swapTip.enabled = true;

            inEitd = true;
            return true;
        }

        return false;
    }

    public void MoveMode()
    {
        // Same arming path as DeletMode, but sets pick-up mode and the move material.
        if (SwapTip(-1))
        {
            readyForMove = true;
            swapTip.material = inMove;
        }
    }

    public void CloseTip()
    {
        // Resets every mode flag and the tip's look without restoring a carried object, so callers
        // that may be mid-move put it back first.
        indelet = false;
        readyForMove = false;
        inMov = false;
        swapId = -1;
        _moveTarget = null;
        swapTip.enabled = false;
        swapTip.material = inSawap;

        inEitd = false;

        // Every close starts the cooldown, which also keeps the click that ended a mode from
        // starting another.
        colding = true;
        StartCoroutine(ColdTime());
    }

    void RelaodTags()
    {
        int size = modTags.Length;
        // Page p shows entries p*size through p*size+size-1 of the list picked by _type; with 8
        // slots and 20 items, page 2 shows items 16 to 19 and hides four slots as unfilled.
        int _index = _page * size;
        canNext = false;

        for (int i= 0; i<size; i++, _index++)
        {
            switch(_type)
            {
                case 0:

                    if (_index < GenSingleton<ItemPrefabDictionary>.Instance.itemList.Count)
                    {
                        InventoryItem item = GenSingleton<ItemPrefabDictionary>.Instance.itemList[_index];
                        modTags[i].SetMod(item.GetSprite(0, 0), item.ItemName, _index, _type);
                    }
                    else
                    {
                        modTags[i].gameObject.SetActive(false);
                        modTags[i].filled = false;
                    }

                    // True when the list extends past this page's end; with 8 slots and 20 items,
                    // 8+8=16 < 20 on page 1 gives true, while 16+8=24 on page 2 gives false.
                    if (_page * size + size < GenSingleton<ItemPrefabDictionary>.Instance.itemList.Count)
                        canNext = true;

                    break;

                case 1:
                    if (_index < GenSingleton<GameManager>.Instance.allAiAgents.Count)
                    {
                        // AI agent slots take their face sprite and name from each agent's
                        // AIDirectorShooterWeaponManager.
                        AIDirectorShooterWeaponManager _manger = GenSingleton<GameManager>.Instance.allAiAgents[_index].GetComponent<AIDirectorShooterWeaponManager>();
                        modTags[i].SetMod(_manger.face, _manger.CharacterName, _index, _type); 
                    }
                    else
                    {
                        modTags[i].gameObject.SetActive(false);
                        modTags[i].filled = false;
                    }

                    if (_page * size + size < GenSingleton<GameManager>.Instance.allAiAgents.Count)
                        canNext = true;

                    break;

                case 2:

                    if (_index < GenSingleton<ItemPrefabDictionary>.Instance.objList.Count)
                    {
                        LevelObject item = GenSingleton<ItemPrefabDictionary>.Instance.objList[_index];
                        modTags[i].SetMod(item.sprite, item.ObjectName, _index, _type);
                    }
                    else
                    {
                        modTags[i].gameObject.SetActive(false);
                        modTags[i].filled = false;
                    }

                    if (_page * size + size < GenSingleton<ItemPrefabDictionary>.Instance.objList.Count)
                        canNext = true;

                    break;

                case 3:
                    if (_index < GenSingleton<GameManager>.Instance.mapsOfThisGame.Count)
                    {
                        Map map = GenSingleton<GameManager>.Instance.mapsOfThisGame[_index];
                        modTags[i].SetMod(map.sprite, map.mapName, _index, _type);
                    }
                    else
                    {
                        modTags[i].gameObject.SetActive(false);
                        modTags[i].filled = false;
                    }

                    if (_page * size + size < GenSingleton<GameManager>.Instance.mapsOfThisGame.Count)
                        canNext = true;

                    break;
            }
        }
    }

    public void ChangeType(int type)
    {
        _type = type;
        // Switching type restarts at page 0 so the page index fits the new list.
        _page = 0;

        RelaodTags();
    }

    public void NextPage()
    {
        // On the last page the index stays put; the grid is redrawn either way.
        if (canNext)
            _page += 1;

        RelaodTags();
    }

    public void PerPage()
    {
        // The page index never goes below 0.
        if (_page != 0)
            _page -= 1;

        RelaodTags();
    }

    public IEnumerator ColdTime()
    {
        // Waits in unscaled real time, so the 0.7 seconds do not depend on Time.timeScale.
        yield return new WaitForSecondsRealtime(.7f);
        colding = false;
    }
}
