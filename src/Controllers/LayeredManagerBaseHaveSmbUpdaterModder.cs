/*
 * Base for components that modify a layered manager. StartUp stores the manager and disables this
 * component if the manager is null. It also subscribes to agent health, so the component disables
 * itself once health reaches zero.
 */
using Assets.IntenseTPS.Scripts.Common;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{

  public abstract class LayeredManagerBaseHaveSmbUpdaterModder<T_Manager, T_Ctrl> : MonoBehaviour where T_Manager : LayeredManagerBaseHaveSmbUpdater<T_Ctrl> where T_Ctrl : class
  {
    protected T_Manager Manager
    {
      get;
      private set;
    }

    new protected void StartUp(T_Manager _manager)
    {
      this.Manager = _manager;

      if (Manager == null)
      {
        Debug.Log("Manager is null " + GetType());
        this.enabled = false;
      }

      AgentHealth health = GetComponent<AgentHealth>();
      if (health != null)
      {
        health.onHealthChanged += OnHealthChanged;
      }
    }

    protected virtual void OnHealthChanged(float health, float maxHealth)
    {
      if (health <= 0f)
      {
        // Unsubscribes after handling death, so later health changes don't call OnAgentDead again.
        OnAgentDead();
        AgentHealth agentHealth = GetComponent<AgentHealth>();
        if (agentHealth != null)
        {
          agentHealth.onHealthChanged -= OnHealthChanged;
        }
      }
    }

    // when agent is dead.
    protected virtual void OnAgentDead()
    {
      this.enabled = false;
    }
  }

}
