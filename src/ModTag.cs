/*
 * A slot in the mod window's grid: SetMod fills it with an icon (or missingIcon), tip name and id,
 * marks it filled and shows it, and a click hands that id to the mod window's SwapTip.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.IntenseTPS.Scripts.Common;


public class ModTag : FollowTip {

    int Id = -1;
    public Sprite missingIcon;
    public Image image;

    [HideInInspector]
    public bool filled;

    public void SetMod(Sprite icon, string _name, int _id, int _type)
    {
        image.sprite = icon;
        if (!icon)
            image.sprite = missingIcon;

        tiptext = _name;
        Id = _id;

        filled = true;
        gameObject.SetActive(true);
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
    {
        MainUI.Instance.modWindow.SwapTip(Id);
    }
}
