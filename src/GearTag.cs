/*
 * A clickable icon for one character: SetGear must run first to store the window, icon, character
 * and tip text, then a click clears the window's detail plane and selects that character there.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Level;

public class GearTag : FollowTip {


    public GameObject character;
    public Image image;

    private Image _image;

    [HideInInspector]
    public CharacterWindows window;
    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
    {
       
        //Select the Character From character window
        window.ClearDetailPlane();
        window.SeletGear(character);
    }

    public void SetGear(GameObject _character, Sprite icon, string _name, CharacterWindows _window)
    {
        window = _window;
        // GearSelte recolors this cached Image, so it relies on SetGear having run.
        _image = GetComponent<Image>();
        image.sprite = icon;
        character = _character;
        tiptext = _name;
    }

    public void GearSelte(bool s)
    {
        if (s)
            _image.color = window.SeletColor;
        else
            _image.color = window.GearColor;
    }
}
