/*
 * Gives this object's Animator the GameManager's humanController, but only when it has no
 * controller assigned.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory;

public class AnimHpler : MonoBehaviour
{

void Awake()
{

Animator anim =GetComponent<Animator>();
if (anim&&!anim.runtimeAnimatorController)
{
anim.runtimeAnimatorController=GameManager.Instance.humanController;
}

}


}
