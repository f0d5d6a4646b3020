/*
 * Plain data holder for an effect amount, a food flag and an id.
 */
using System;
using UnityEngine;
using Object=UnityEngine.Object;

public class Food : MonoBehaviour
{
public float Effcet;
public bool IsFood;
public int CounteractionID;
}
