/*
 * Base throwable manager. It forwards the physics-step update and the animator state enter, update
 * and exit callbacks to the current active gear first and then to its driver, skipping whichever
 * is absent. It creates the ThrowableEvents instance in Awake, and gear read it through the
 * manager. It also exposes the inspector-set agent props. Controllers are plain
 * ThrowableManagerController instances, and the self-disabling one forbids both pulling and
 * throwing. On agent death, and only while enabled, it runs the base handling and then tells the
 * active gear its user died.
 */
using Assets.IntenseTPS.Scripts.AI;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable
{
	public abstract class ThrowableManager : LayeredMonoBasedInventoryGearManagerWithSmbUpdater<
	   ThrowableManagerController,
	   ThrowableBase,
	   ThrowableDriver>
	{
		[SerializeField]
		private ThrowableAgentProps agentThrowableProps;
	   public ThrowableEvents ThrowableEvents { get; private set; }
	   public ThrowableAgentProps AgentThrowableProps { get { return agentThrowableProps; } }

	   /// <summary>
	   /// Subclasses must call this: without it ThrowableEvents stays null and OnHandOnThrowable or
	   /// OnHandOffThrowable would throw.
	   /// </summary>
	   protected virtual void Awake()
	   {
		   ThrowableEvents = new ThrowableEvents();
	   }

	   protected virtual void FixedUpdate()
	   {
		   if (CurrentActiveGear != null)
		   {
			   CurrentActiveGear.OnOwnerUpdate();
		   }
		   if (CurrentActiveGearsDriver != null)
		   {
			   CurrentActiveGearsDriver.OnOwnerUpdate();
		   }
	   }
	   /// <summary>
	   /// layerIndex is ignored here, as in the update and exit callbacks, so every state callback
	   /// this manager receives is forwarded.
	   /// </summary>
	   public override void OnStateEnter(AnimatorStateInfo stateInfo, int layerIndex)
	   {
		   if (CurrentActiveGear != null)
		   {
			   CurrentActiveGear.OnStateEnterCurrentUser(stateInfo);
		   }
		   if (CurrentActiveGearsDriver != null)
		   {
			   CurrentActiveGearsDriver.OnStateEnterCurrentUser(stateInfo);
		   }
	   }
	   public override void OnStateUpdate(AnimatorStateInfo stateInfo, int layerIndex)
	   {
		   if (CurrentActiveGear != null)
		   {
			   CurrentActiveGear.OnStateUpdateCurrentUser(stateInfo);
		   }
		   if (CurrentActiveGearsDriver != null)
		   {
			   CurrentActiveGearsDriver.OnStateUpdateCurrentUser(stateInfo);
		   }
	   }
	   public override void OnStateExit(AnimatorStateInfo stateInfo, int layerIndex)
	   {
		   if (CurrentActiveGear != null)
		   {
			   CurrentActiveGear.OnStateExitCurrentUser(stateInfo);
		   }
		   if (CurrentActiveGearsDriver != null)
		   {
			   CurrentActiveGearsDriver.OnStateExitCurrentUser(stateInfo);
		   }
	   }
	   public override ThrowableManagerController CreateController(string _message = null)
	   {
		   return new ThrowableManagerController();
	   }
	   public override ThrowableManagerController CreateSelfDisablerController()
	   {
		  ThrowableManagerController controller = CreateController();
		  controller.CanPull = false;
		  controller.CanThrow = false;
		  return controller;
	   }

	   /// <summary>
	   /// A disabled manager ignores the death entirely, including the base handling.
	   /// </summary>
	   protected override void OnAgentDead()
	   {
		   if (enabled)
		   {
			   base.OnAgentDead();
			   if (CurrentActiveGear != null)
			   {
				   CurrentActiveGear.OnUserAgentDead();
			   }				
		   }
	   }
      public void OnHandOnThrowable()
      {
         // The null check makes the call a no-op when nothing is subscribed; OnHandOffThrowable
         // below works the same way.
         if(ThrowableEvents.OnHandOnThrowable != null)
            ThrowableEvents.OnHandOnThrowable();
      }
      public void OnHandOffThrowable()
      {
         if (ThrowableEvents.OnHandOffThrowable != null)
            ThrowableEvents.OnHandOffThrowable();
      }
	}
}
