/*
 * Holds an NPC in one pose by setting the Animator's Pose float to poseType once, at Start.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;

//固定一个姿势
public class NpcAnim : MonoBehaviour
    {
    public int poseType;
    public Animator animator;


/// <summary>
/// Hashed once so each SetFloat skips the string lookup.
/// </summary>
public static readonly int pose = Animator.StringToHash("Pose");

void Start()
{
   if (animator)
   {
   animator.SetFloat(pose,poseType);
   }
}



}
