/*
 * UI cell that keeps itself over a world transform on screen. When clicked, it reports its part
 * code, its has flag and its own transform to the examine panel. SetUp must run first to set the
 * target and the panel.
 */
using Assets.IntenseTPS.Scripts.Inventory.PlayerMenu.ItemMenuTab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PartCell : MonoBehaviour, IPointerClickHandler
{
    private ExaminePanel examinePanel;
    private Transform follow;
    public Image image;
    public int code;
    private bool has;

    public void SetUp(Transform _t,ExaminePanel _e,Sprite sprite,int _code,bool _n=false)
    {
        examinePanel=_e;
        image.sprite=sprite;
        code=_code;
        has=_n;
        follow=_t;
    }

    public void Update()
    {
        if (!follow){return;}
        Vector3 pos=follow.position;
		pos=  Camera.main.WorldToScreenPoint (pos );
		// For points behind the camera, x snaps to the opposite screen edge and y is flipped.
		// Example: with a screen height of 1080, y 300 becomes 780.
		if(pos.z<0){
		    if (pos.x>Screen.width/2){
		        pos.x=0;
		    }else{
		        pos.x=Screen.width;
		    }
		    pos.y=Screen.height-pos.y;
		    
		}

        transform.position=pos;
    }

    public void OnPointerClick(PointerEventData data)
    {
        examinePanel.ActiveSelectBar(has,code,transform);
    }
}
