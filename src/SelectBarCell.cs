/*
 * Tooltip cell for the examine panel that either applies one part or, in detach mode, asks for
 * removal. GiveAitem sets the mode, and for a part it loads the sprite and name from the item
 * dictionary.
 */
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectBarCell : FollowTip
{
    Aitem Part;
    ExaminePanel examinePanel;
    bool deuse;

    public void GiveAitem(Aitem _part,ExaminePanel _examinePanel,bool _de)
    {
        examinePanel=_examinePanel;
        deuse=_de;
        if (!_de)
        {
            Part=_part;
            Sprite _s=Assets.IntenseTPS.Scripts.Inventory.ItemPrefabDictionary.GetItemFromDictionary(_part.IID).GetSprite(0,0);
            gameObject.GetComponent<Image>().sprite=_s;
            tiptext=Assets.IntenseTPS.Scripts.Inventory.ItemPrefabDictionary.GetItemFromDictionary(_part.IID).ItemName;
        }else{
            tiptext="卸下部件/DeAttach";
        }
    }

    public override void OnPointerClick (PointerEventData data)
    {
        if (deuse)
        {
            DeUseAitem();
            return;
        }
        UseAitem();
    }

    public void UseAitem()
    {
        // Does nothing until a part has been given in non-detach mode.
        if(Part==null){return;}
        examinePanel.UseAPart(Part,false);
    }

    public void DeUseAitem()
    {
        // Detaching passes a new item with IID 0 at cell (0,0), with true as UseAPart's second
        // argument.
        Aitem _a =new Aitem();
        _a.IID=0;
        _a.Startcell=new InVector2(0,0);
        examinePanel.UseAPart(_a,true);
    }
}
