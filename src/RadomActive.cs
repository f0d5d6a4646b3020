/*
 * Defines a component whose Start and Update are empty, so adding it changes nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;
using Assets.IntenseTPS.Scripts.Inventory;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory;

public  class RadomActive : MonoBehaviour
    {
     void  Start()
    {
}

void Update()
{

}
}
