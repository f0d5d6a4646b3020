/*
 * Base for throwable gear items. Each item carries a HUD name and sprite, and subclasses must
 * handle the pull-out command and report their ThrowableType. Once the owner is set,
 * OnAfterCloneGearOwnerSet caches the owner's Animator, its ThrowableManager, that manager's agent
 * props and the shared ThrowableEvents for subclasses to use. The empty state and owner-update
 * hooks are what ThrowableManager calls on the active gear. OnUserAgentDead removes the owner and
 * the driver, then destroys the gear object.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.AI;
using Assets.IntenseTPS.Scripts.Common;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable
{
  public abstract class ThrowableBase : MonoBasedInventoryGear, IGearCommandHandler<GearCommandPullOutThrowable>
  {
    [SerializeField]
    private string throwableNameHud = "";
    [SerializeField]
    private Sprite hudSprite;
    public abstract bool CanProcessCommand(GearCommandPullOutThrowable command);
    public abstract void ProcessCommand(GearCommandPullOutThrowable command);  
    public abstract ThrowableType ThrowableType { get;}

    public string ThrowableNameHud
    {
      get
      {
        return throwableNameHud;
      }
    }

    public Sprite HudSprite
    {
      get
      {
        return hudSprite;
      }
    }

    public ThrowableManager ThrowMan { get; protected set; }
    public ThrowableEvents ThrowableEvents { get; private set; }
    protected Animator AgentAnimator { get; private set; }
    protected ThrowableAgentProps AgentThrowableProps { get; private set; }

    public override void OnAfterCloneGearOwnerSet()
    {
      if (GearOwner)
      {
        AgentAnimator = GearOwner.GetComponent<Animator>();
        ThrowMan = GearOwner.GetComponent<ThrowableManager>();
        // A missing manager is only logged. AgentThrowableProps then becomes null and
        // ThrowableEvents is left as it was.
        if (!ThrowMan)
        {
          Debug.Log("Throwable manager not found on agent");
        }
        AgentThrowableProps = ThrowMan ? ThrowMan.AgentThrowableProps : null;
        if (ThrowMan)
          this.ThrowableEvents = ThrowMan.ThrowableEvents;
      }
    }

    /// <summary>
    /// Only the animator reference is cleared. ThrowMan, the props and the events keep their
    /// values.
    /// </summary>
    public override void OnBeforeCloneGearOwnerDelete()
    {
      AgentAnimator = null;
    }

    public virtual void OnStateUpdateCurrentUser(AnimatorStateInfo stateInfo){}
    public virtual void OnStateEnterCurrentUser(AnimatorStateInfo stateInfo){}
    public virtual void OnStateExitCurrentUser(AnimatorStateInfo stateInfo){}
    public virtual void OnOwnerUpdate(){}

    protected override void Awake()
    {
      base.Awake();
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
    }

    public virtual void OnUserAgentDead()
    {
      // Clears the owner first, then removes any driver on this object so nothing keeps driving
      // the gear while it is destroyed.
      DeleteOwner();
      ThrowableDriver driver = GetComponent<ThrowableDriver>();
      if (driver)
      {
        Destroy(driver);
      }
      AudioSource[] sources = GetComponentsInChildren<AudioSource>();
      foreach (AudioSource source in sources)
      {
        // Sources detached here are not children when Destroy runs below, so they are not
        // destroyed along with the gear.
        source.transform.SetParent(null);
      }
      transform.SetParent(null);
      gameObject.SetActive(true);
      Destroy(gameObject);
    }
  }
}
