/*
 * Empty virtual hooks that tabs override; PlayerMenuEnabler calls them when it switches tabs and
 * when it opens or closes the menu.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Inventory.PlayerMenu
{

    public class TabPanelBase : MonoBehaviour
    {

        public virtual void EnableTab()
        {
        }
        public virtual void DisableTab()
        {
        }
        public virtual void OnTabManagerEnabled()
        {
        }
        public virtual void OnTabManagerDisabled()
        {
        }

    }

}
