using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Level;
using Assets.IntenseTPS.Scripts.Inventory;

/// <summary>
/// Indexes the inspector data sets by dataCode for lookup by other scripts.
/// </summary>
public class ObjectReferencer : MonoBehaviour
{

[Serializable]
public class ReferenceDataSet {

public int[] ints;
public float[] floats;
public string[] strings;
public GameObject[] gameObjects;
public ScriptableObject[] scriptableObjects;
public Transform[] transforms;
public Sprite[] sprites;
public AudioClip[] audioClips;
public LayerMask[] layerMasks;

public string dataCode = "";
}
	
public List<ReferenceDataSet> referenceDataSets;
	// To expose stuff to other scripts, store it in a dictionary
public Dictionary<string, ReferenceDataSet> referenceDictionary;

 /// <summary>
 /// Built only in Awake, so sets added to the list afterwards are not in the dictionary.
 /// </summary>
 public void Awake()
		{
		// Stuff in edit menu will only really matter upon a restart
		referenceDictionary = new Dictionary<string, ReferenceDataSet>();
		// puts stuff into a dictionary
			foreach(ReferenceDataSet dataSet in referenceDataSets) {
				// prevents a blank string in the inspector, also prevents result being added twice
				if(dataSet.dataCode != "" && !referenceDictionary.ContainsKey(dataSet.dataCode)) {	
					// For a repeated dataCode the earliest set in the list wins.
					referenceDictionary.Add (dataSet.dataCode, dataSet);
			}
		}
		}

}
