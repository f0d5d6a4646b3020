/*
 * Tracks whether aiming is allowed while colliders overlap this trigger. Entering or staying
 * clears canAim, and leaving restores it. A stay shorter than 0.1 s starts a one-second lockdown,
 * timed in FixedUpdate, during which stays no longer clear canAim.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;
public class AimCheck : MonoBehaviour
  {
public bool canAim=true;
private bool stop=true;
bool LockDown;
float timer;
float timer2;
 void OnTriggerEnter(Collider collider)
    {
   canAim=false;
   stop=false;
    }

void OnTriggerExit(Collider collider)
    {
  if (!LockDown)
  {
  canAim=true;
   stop=true;
  // timer counts only while something is inside, so this measures how long that stay lasted.
  if (timer<0.1f)
   {
   LockDown=true;
   }
   timer=0;
  }
   }

void FixedUpdate()
{
 if (!stop)
   {
   timer+=Time.deltaTime;
   }
   
   if (LockDown && timer2<1)
   {
   timer2+=Time.deltaTime;
   }
   else if (LockDown)
   {
   LockDown=false;
   timer2=0;
   canAim=true;
   }
}

void  OnTriggerStay(Collider other)
	{
    if (!LockDown)
    {
    canAim=false;
    }
    
	}

}
