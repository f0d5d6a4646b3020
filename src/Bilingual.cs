/*
 * Shows either the English or the Chinese string on the sibling Text. It chooses from
 * GameManager.english at Start, then again each time the GameManager's onlanguageChange event
 * fires, and it unsubscribes in OnDestroy if the singleton still exists.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;

public class Bilingual:MonoBehaviour
{

public string English;
public string Chinese;

public Text text;

public  Assets.IntenseTPS.Scripts.Common.GameManager manager;

 void Start()
    {
     text= GetComponent<Text>();

     // Applies the current language before subscribing, so the text is right even if no change
     // event ever fires.
     TextLoad(Assets.IntenseTPS.Scripts.Common.GameManager.english);

      manager=Assets.IntenseTPS.Scripts.Common.GenSingleton<Assets.IntenseTPS.Scripts.Common.GameManager>.Instance;

                   Assets.IntenseTPS.Scripts.Common.GenSingleton<Assets.IntenseTPS.Scripts.Common.GameManager>.Instance.onlanguageChange+=TextLoad;

    }

/// <summary>
/// true selects English and false selects Chinese.
/// </summary>
public void TextLoad(bool _english)
{
if (_english)
{
text.text=English;
}
else 
{
text.text=Chinese;
}

}
	
  void OnDestroy()
    {
        // Unsubscribe from event
        if (Assets.IntenseTPS.Scripts.Common.GenSingleton<Assets.IntenseTPS.Scripts.Common.GameManager>.Instance)
        {
            Assets.IntenseTPS.Scripts.Common.GenSingleton<Assets.IntenseTPS.Scripts.Common.GameManager>.Instance.onlanguageChange-=TextLoad;
      }
    }

}
