/*
 * Base for the component that drives a throwable on behalf of its owner. In Awake it takes the
 * owner from the ThrowableBase on the same object and destroys itself if there is none. Otherwise
 * it caches the owner's transform, ThrowableManager, agent props and Animator. One frame later,
 * through a coroutine started on the manager, it calls LateAwake for subclasses. The other virtual
 * hooks are empty and are called by ThrowableManager on the active driver.
 */
using System.Collections;
using UnityEngine;


namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable
{
	public abstract class ThrowableDriver : MonoBasedInventoryGearDriver,IGearCommandHandler<GearCommandPullOutThrowable>
	{
        public abstract bool CanProcessCommand(GearCommandPullOutThrowable command);
        public abstract void ProcessCommand(GearCommandPullOutThrowable command);

        public Transform AgentTransform { get; private set; }
        public ThrowableAgentProps AgentThrowableProps { get; private set; }
		protected Animator AgentAnimator { get; private set; }
		protected GameObject CurrentGearOwner { get; private set; }
		public ThrowableManager ThrowMan { get; private set; }
		
		/// <summary>
		/// Hides the inherited transform member. It is filled from GetComponent in Awake and stays
		/// unset if Awake exits early.
		/// </summary>
		protected Transform transform { get; private set; }

		protected virtual void Awake()
		{
      var gear = GetComponent<ThrowableBase>();
      if (gear)
      {
       CurrentGearOwner = gear.GearOwner;
      }
		 	// The gear's owner must be set before this component is added, because this check runs
		 	// in Awake.
		 	if (!CurrentGearOwner)
		 	{
				Debug.Log ("Nothing to drive...");
				Object.Destroy(this);
				return;
		  	}
			transform = GetComponent<Transform>();
			AgentTransform = CurrentGearOwner.transform;
			ThrowMan = CurrentGearOwner.GetComponent<ThrowableManager>();
			if (ThrowMan)
			{
				AgentThrowableProps = ThrowMan.AgentThrowableProps;
			}
			AgentAnimator = CurrentGearOwner.GetComponent<Animator>();
			
			MonoBasedInventoryGear.SetGearComponents(transform, false);
			// LateAwake runs after one frame, once this Awake and any subclass Awake have
			// finished.
			ThrowMan.StartCoroutine(CallLateAwake());
		}

    private IEnumerator CallLateAwake()
		{
			yield return null;
			LateAwake();
		}

		protected virtual void LateAwake(){}
		public virtual void OnStateUpdateCurrentUser(AnimatorStateInfo stateInfo){}
		public virtual void OnStateEnterCurrentUser(AnimatorStateInfo stateInfo){}
		public virtual void OnStateExitCurrentUser(AnimatorStateInfo stateInfo){}
		public virtual void OnOwnerUpdate(){}
    /// <summary>
    /// Defaults to true, so a driver that does not override it never reports a command as still
    /// running.
    /// </summary>
    public virtual bool LastCommandFinished()
    {
      return true;
    }

		protected virtual void OnDestroy(){}
    protected virtual void Update() { }
	}
}
