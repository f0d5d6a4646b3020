/*
 * Moves this transform's local position by speed along one axis per call. Each move happens only
 * while that coordinate is still short of the limit copied from Max or Min in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;


public class ButtonControl : MonoBehaviour
    {
    public float speed;
   	float MaxX;
    float MaxZ;
    float MaxY;
    float MinX;
    float MinZ;
    float MinY;
   	public Vector3 Max;
    public Vector3 Min;
    /// <summary>
    /// Copied once, so changing Max or Min after Awake does not move the limits.
    /// </summary>
    public void Awake()
    {
    MaxX=Max.x;
    MaxZ=Max.z;
    MaxY=Max.y;
    MinX=Min.x;
    MinZ=Min.z;
    MinY=Min.y;
    }
    public void MoveZup()
    {
    // The check comes before the step, so the position can pass the limit by up to speed. For
    // example, z 9.8 with max 10 and speed 0.5 ends at 10.3.
    if (this.transform.localPosition.z<MaxZ)
    {
     this.transform.localPosition+=new Vector3(0f,0f,speed);
    }
    }
    public void MoveZdown()
    {
         if (this.transform.localPosition.z>MinZ)
    {
    this.transform.localPosition-=new Vector3(0f,0f,speed);
    }
    }
     public void MoveXdown()
    {
    if (this.transform.localPosition.x>MinX)
    {
    this.transform.localPosition-=new Vector3(speed,0,0);
    }
    }
     public void MoveXup()
    {
         if (this.transform.localPosition.x<MaxX)
    {
    this.transform.localPosition+=new Vector3(speed,0,0);
    }
    }

    public void MoveYdown()
    {
 if (this.transform.localPosition.y>MinY)
    {
    this.transform.localPosition-=new Vector3(0,speed,0);
    }
    }
     public void MoveYup()
    {
         if (this.transform.localPosition.y<MaxY)
    {
    this.transform.localPosition+=new Vector3(0,speed,0);
    }
    }
}
