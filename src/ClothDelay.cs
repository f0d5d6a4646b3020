/*
 * Enables the sibling Cloth one second after Start through a string-named Invoke.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;

public class ClothDelay : MonoBehaviour
{


void Start()
{

	Invoke("EableCloth",1.0f);
}
private void EableCloth()
{
GetComponent<Cloth>().enabled=true;
}

}
