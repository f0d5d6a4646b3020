/*
 * A loot box whose Use opens the cover and spawns items at theInstantiatePt, one at once and then
 * one every InvokeDelay seconds, until MaxCount is reached. Each item comes from the normal,
 * special or rare id list, chosen by GameManager's probabilities and the box type set in Awake.
 * Update swings the cover open to 40 degrees and, after an auto reset, back shut. It then clears
 * uesed so the box can be used again. Spawned objects get a Destroy timer and live physics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Inventory;

public class Box : ObjectGenerater
    {
    bool reset;
    public bool autoReset;
    public Transform cover;
    public Transform theInstantiatePt;
    public AudioSource InstantiateSound;
	public DialogueSequence normalLine;
	public DialogueSequence specialLine;
    public DialogueSequence rareLine;
     public  List<int> normalObjects;
    public  List<int> specialObjects;
     public  List<int> rareObjects;
    bool needUp;
    float fade;
    float tatolProbability;
    //0没有特殊物体 1有特殊物体 2有稀有物体
    int boxtype;
   
    public void Awake()
    {
        
    if (specialObjects.Count!=0)
    {
        if(rareObjects.Count!=0)
        {
         // With all three lists the roll spans 0 to 1, and whatever lies above normal plus special
         // goes to the rare list.
         tatolProbability=1;
         boxtype=2;
        }
        else
        {
        // Without rare items the roll spans only normal plus special. With 0.7 and 0.2 it falls in
        // 0 to 0.9, split 0.7 to 0.2.
        tatolProbability=GameManager.normalProbability+GameManager.specialProbability;
        boxtype=1;
        }
    }
    }


    public override void Use()
    {
        // An empty normal list makes the box unusable, since every box type draws from it.
        if (normalObjects.Count == 0 || uesed)
        {
            return;
        }

        uesed=true;
        {
        needUp=true;
        if (Bgm)
        {
        MainUI.Bgm(Bgm,false);
        }

        if (TipSound)
        {
        Instantiate(TipSound, gameObject.transform);
        }
        // Starts the spawn loop; Invoke cancels it after MaxCount spawns.
        InvokeRepeating("Invoke",0,InvokeDelay);
        }
        
    }

    void Update()
    {
        if (needUp)
        {
        if (!reset)
        {
        // Opens at 90 degrees per second, so reaching the 40 degree stop takes about 0.45 s.
        fade+=Time.deltaTime*90;
        if (cover)
        {
        cover.localEulerAngles=new Vector3(-fade,0,0);
        }
        if (fade>(40))
        {
        needUp=false;
        }
        }
        else
        {
         fade-=Time.deltaTime*90;
         if (cover)
            {
                cover.localEulerAngles = new Vector3(-fade, 0, 0);
            }
        // Once the lid is shut again, clearing uesed lets Use run another time.
        if (fade<(0))
        {
            reset=false;
            needUp=false;
            uesed=false;
        }
        }
        }

    }
public override void Invoke()
    {
if (theInstantiatePt)
{
    InstantiateObject(theInstantiatePt.position);
}
// Counts even when no spawn point is set, so the repeat still ends.
ObjectCount++;
if (ObjectCount == MaxCount)
{
CancelInvoke();
ObjectCount = 0;
if (autoReset)
{
StartCoroutine(BoxReset());
}
}
    }
public void InstantiateObject(Vector3 Pt)
    {
// The roll is ignored for type 0.
float probabilityNum=UnityEngine.Random.Range(0f, tatolProbability);

switch (boxtype)
{
case 0:
{
RadomObject(normalObjects,Pt,normalLine);
}	
break;
case 1:
{
if (probabilityNum<GameManager.normalProbability)
    {
    RadomObject(normalObjects,Pt,normalLine);
    }
    else
    {
    RadomObject(specialObjects,Pt,specialLine);
    }
}
break;
case 2:
    {
 // With 0.7 and 0.2: a roll below 0.7 gives normal, above 0.9 gives rare, and anything between
 // gives special.
 if (probabilityNum<GameManager.normalProbability )
    {
    RadomObject(normalObjects,Pt,normalLine);
    }
     else if (probabilityNum>GameManager.normalProbability+GameManager.specialProbability)
    {
    RadomObject(rareObjects,Pt,rareLine);
    }
    //其他可能
    else
    {
    RadomObject(specialObjects,Pt,specialLine);
    }
    }	
break;
default:
break;



}


    }
    void RadomObject(List<int> _objects,Vector3 _pt,DialogueSequence _line)
    {
     if (_line != null)
     {
         MainUI.Instance.dialogueWindow.ShowLine(_line);
     }
// The integer Range excludes its upper bound, so each index in the list is equally likely.
InventoryItem invItem = ItemPrefabDictionary.GetItemFromDictionary(_objects[UnityEngine.Random.Range(0, _objects.Count)]);
if (invItem)
{
    // Items that carry a DropContainer spawn its container prefab instead of themselves.
    DropContainer dropContainer = invItem.GetComponent<DropContainer>();
    if (dropContainer)
    {
        SetComponents(dropContainer.ContainerPrefab, _pt);
    }
    else
    {
        SetComponents(invItem.gameObject, _pt);
    }
}
    }

public override void SetComponents(GameObject go, Vector3 Pt)
    {

if (InstantiateSound)
{
Instantiate(InstantiateSound,gameObject.transform);
}

    GameObject conO = Instantiate( go, Pt, B);
    conO.transform.eulerAngles=new Vector3(0f,UnityEngine.Random.Range(0f,360),0f);
    // Spawned loot disappears after twice the dead-agent destroy time.
    conO.AddComponent<Destroy>().destroyTime = GameManager.deadAgentDestroyTime*2;
    Collider colliderComponent= conO.GetComponent<Collider>();
    Rigidbody rigidbodyComponent= conO.GetComponent<Rigidbody>();

    // Turning the collider on and kinematic off lets the object fall and rest under physics.
    if (colliderComponent)
    {
    colliderComponent.enabled = true;
    }
    if (rigidbodyComponent)
    {
     rigidbodyComponent.isKinematic = false;
    }

    }
    
    public IEnumerator BoxReset()
    {

        // Waits 3 s after the last spawn, then Update closes the lid.
        yield return new WaitForSeconds(3);
        reset=true;
        needUp=true;
   

    }
    }
