/*
 * Animator state machine behaviour that relays state enter, update, exit, IK and move callbacks to
 * the manager registered in _IHaveSmbUpdaterMgr. The Animator argument is dropped. While no
 * manager is registered, every callback does nothing.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{

  public class SmbUpdaterOfMgr : StateMachineBehaviour
  {
    /// <summary>
    /// Compared with each manager's serialized ID to decide which manager registers itself here.
    /// </summary>
    public string SmbUpdaterID;

    public IHaveSmbUpdater _IHaveSmbUpdaterMgr
    {
      get;
      set;
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      if (_IHaveSmbUpdaterMgr != null)
      {
        _IHaveSmbUpdaterMgr.OnStateEnter(stateInfo, layerIndex);
      }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      if (_IHaveSmbUpdaterMgr != null)
      {
        _IHaveSmbUpdaterMgr.OnStateUpdate(stateInfo, layerIndex);
      }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      if (_IHaveSmbUpdaterMgr != null)
      {
        _IHaveSmbUpdaterMgr.OnStateExit(stateInfo, layerIndex);
      }
    }

    override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      if (_IHaveSmbUpdaterMgr != null)
      {
        _IHaveSmbUpdaterMgr.OnStateIK(stateInfo, layerIndex);
      }
    }

    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      if (_IHaveSmbUpdaterMgr != null)
      {
        _IHaveSmbUpdaterMgr.OnStateMove(stateInfo, layerIndex);
      }
    }
  }

}
