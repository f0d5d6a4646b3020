/*
 * Shows one on/off detail setting: Initialize sets its label, tip text and starting state, and
 * each click flips the state, plays a sound and recolors the toggle from the owning window's
 * colors.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Level;

public class DetaiTag: FollowTip
{
    private int detaiIndex;
    private bool  on;

    public Text nameText;

    public Image toggleImage;

    private CharacterWindows window;
    public void Initialize(bool _on, string name, string describe, int index, CharacterWindows _windows)
    {
        window = _windows;

        detaiIndex = index;
        nameText.text = name;
        tiptext = describe;

        SetDetai(_on);
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
    {
        SetDetai(!on);
        MainUI.Instance.DefaultSound(1);
    }

    void SetDetai(bool _on)
    {
        if (_on)
            toggleImage.color = window.SeletColor;
        else
            toggleImage.color = window.GearColor;

        // Writes through to the shared static setting array, so detaiIndex must be within its
        // bounds; the on field only mirrors this entry.
        PlayerSlot._curDetailSetting[detaiIndex] = _on;
        on = _on;
    }
    
}
