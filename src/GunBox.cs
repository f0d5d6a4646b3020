/*
 * A gun box with the same flow as the item box: Use opens the cover and spawns MaxCount guns on a
 * repeat. Each gun is picked from the normal, special or rare string-id list by GameManager's
 * probabilities and is built through InstantiateGun. Update animates the lid, and an auto reset
 * closes it three seconds after the last spawn and clears uesed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Inventory;

public class GunBox : ObjectGenerater
    {
    bool reset;
    public bool autoReset;
    public Transform cover;
    public Transform theInstantiatePt;
    public AudioSource InstantiateSound;
	public DialogueSequence normalLine;
	public DialogueSequence specialLine;
    public DialogueSequence rareLine;
     public  List<string> normalGuns;
    public  List<string> specialGuns;
     public  List<string> rareGuns;
    bool needUp;
    float fade;
    float tatolProbability;
    //0没有特殊物体 1有特殊物体 2有稀有物体
    int boxtype;
   
    public void Awake()
    {
        
    if (specialGuns.Count!=0)
    {
        if(rareGuns.Count!=0)
        {
         // The rare case rolls over 0 to 1, so the rare share is 1 minus normal minus special.
         tatolProbability=1;
         boxtype=2;
        }
        else
        {
        // Without rare guns the roll spans only normal plus special; 0.7 and 0.2 give 0 to 0.9.
        tatolProbability=GameManager.normalProbability+GameManager.specialProbability;
        boxtype=1;
        }
    }
     
    }


    public override void Use()
    {
        // Every type can fall back on the normal list, so the box refuses to work without it.
        if (normalGuns.Count==0||uesed)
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
        // Fires Invoke immediately and then every InvokeDelay seconds until Invoke cancels.
        InvokeRepeating("Invoke",0,InvokeDelay);
        }
        
    }

    void Update()
    {
        if (needUp)
        {
        if (!reset)
        {
        fade+=Time.deltaTime*90;
       if (cover)
        {
        cover.localEulerAngles=new Vector3(-fade,0,0);
        }
        // At 90 degrees per second the lid reaches 40 degrees in about 0.45 s.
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
        // Lid shut: the box stops animating and can be used again.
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
ObjectCount++;
// The count resets to 0 so the next use spawns a full MaxCount again.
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
float probabilityNum=UnityEngine.Random.Range(0f, tatolProbability);

switch (boxtype)
{
case 0:
{
RadomGun(normalGuns,Pt,normalLine);
}	
break;
case 1:
{
if (probabilityNum<GameManager.normalProbability)
    {
    RadomGun(normalGuns,Pt,normalLine);
    }
    else
    {
    RadomGun(specialGuns,Pt,specialLine);
    }
}
break;
case 2:
    {
 // With 0.7 and 0.2, a roll of 0.5 gives normal, 0.85 special and 0.95 rare.
 if (probabilityNum<GameManager.normalProbability )
    {
    RadomGun(normalGuns,Pt,normalLine);
    }
     else if (probabilityNum>GameManager.normalProbability+GameManager.specialProbability)
    {
    RadomGun(rareGuns,Pt,rareLine);
    }
    //其他可能
    else
    {
    RadomGun(specialGuns,Pt,specialLine);
    }
    }	
break;
default:
break;



}


    }
void RadomGun(List<string> _objects,Vector3 _pt,DialogueSequence _line)
    {
    if (_line != null)
    {
        MainUI.Instance.dialogueWindow.ShowLine(_line);
    }
    
    // A uniform pick, since the integer Range excludes Count.
    string fullId = _objects[UnityEngine.Random.Range(0, _objects.Count)];
    // Ids that are empty or "0" spawn nothing, though the dialogue line has already been shown.
    if (fullId != "" && fullId != "0")
    {
        InstantiateGun(fullId,_pt);
    }
    } 

    public IEnumerator BoxReset()
    {

        // Delay before Update starts closing the lid.
        yield return new WaitForSeconds(3);
        reset=true;
        needUp=true;
   

    }
    }
