/*
 * Extends the layered manager base with a link to an animator StateMachineBehaviour. On startup
 * and on each enable, it finds the SmbUpdaterOfMgr in the animator whose SmbUpdaterID matches this
 * manager's serialized ID and registers itself there. That behaviour then forwards state callbacks
 * to the virtual On methods here, which subclasses override.
 */
using UnityEngine;
using System.Linq;

namespace Assets.IntenseTPS.Scripts.Controllers
{

  public abstract class LayeredManagerBaseHaveSmbUpdater<T_Ctrl> : LayeredManagerBase<T_Ctrl>, IHaveSmbUpdater where T_Ctrl : class
  {
    [SerializeField]
    string smbUpdaterID;

    protected SmbUpdaterOfMgr SmbUpdater
    {
      get;
      private set;
    }

    protected string SmbUpdaterID
    {
      get
      {
        return smbUpdaterID;
      }
    }

    protected Animator animator;

    /// <summary>
    /// Hides the base StartUp, so callers must pass the animator. A null animator disables the
    /// manager, and the updater lookup then finds nothing.
    /// </summary>
    protected new void StartUp(T_Ctrl _defaultController, Animator _animator)
    {
      base.StartUp(_defaultController);
      animator = _animator;

      if (animator == null)
      {
        Debug.Log("Animator not found... Manager will be disabled");
        this.enabled = false;
      }

      IHaveSmbUpdaterOnAwake();
    }

    /// <summary>
    /// Registers again on each enable, so a re-enabled manager reclaims the matching updater.
    /// </summary>
    protected virtual void OnEnable()
    {
      IHaveSmbUpdaterOnEnable();
    }

    protected void IHaveSmbUpdaterOnAwake()
    {
      SetManagerOfSmbUpdater();
    }

    protected void IHaveSmbUpdaterOnEnable()
    {
      SetManagerOfSmbUpdater();
    }

    void SetManagerOfSmbUpdater()
    {
      if (animator)
      {
        // If several behaviours match, only the first is used. If none match, SmbUpdater is null
        // and no callbacks arrive.
        SmbUpdater = animator.GetBehaviours<SmbUpdaterOfMgr>().FirstOrDefault(x => x.SmbUpdaterID == SmbUpdaterID);

        if (SmbUpdater)
        {
          SmbUpdater._IHaveSmbUpdaterMgr = this;
        }
      }
    }


    public virtual void OnStateEnter(AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public virtual void OnStateExit(AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public virtual void OnStateIK(AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public virtual void OnStateUpdate(AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public virtual void OnStateMove(AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
  }

}
