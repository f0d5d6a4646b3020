using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{
  /// <summary>
  /// A manager that receives the state callbacks of its SmbUpdaterOfMgr.
  /// </summary>
  public interface IHaveSmbUpdater
  {
    void OnStateEnter(AnimatorStateInfo stateInfo, int layerIndex);

    void OnStateExit(AnimatorStateInfo stateInfo, int layerIndex);

    void OnStateIK(AnimatorStateInfo stateInfo, int layerIndex);

    void OnStateUpdate(AnimatorStateInfo stateInfo, int layerIndex);

    void OnStateMove(AnimatorStateInfo stateInfo, int layerIndex);
  }
}
