using System.Collections;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{
  public abstract class LayeredManagerBase<T_Ctrl> : MonoBehaviour where T_Ctrl : class
  {
    protected Common.LayersWithDefValue<T_Ctrl> LayersController
    {
      get;
      private set;
    }

    protected T_Ctrl DefController
    {
      get;
      private set;
    }

    public T_Ctrl controller
    {
      get;
      protected set;
    }




    protected bool IsAgentDead
    {
      get;
      set;
    }





    protected void StartUp(T_Ctrl _defaultController)
    {
      if (_defaultController != null)
      {
        DefController = _defaultController;
        controller = _defaultController;
        LayersController = new Common.LayersWithDefValue<T_Ctrl>(_defaultController);
      }
      else
      {
        Debug.Log("Default controller is null " + GetType());
      }

      Common.AgentHealth health = GetComponent<Common.AgentHealth>();
      if (health != null)
      {
        health.onHealthChanged += OnHealthChanged;
      }
    }

    protected virtual void OnHealthChanged(float health, float maxHealth)
    {
      if (health <= 0f)
      {
        OnAgentDead();
      }
    }

    protected virtual void OnAgentDead()
    {
      Common.AgentHealth health = GetComponent<Common.AgentHealth>();
      if (health != null)
      {
        health.onHealthChanged -= OnHealthChanged;
      }
      this.enabled = false;
      IsAgentDead = true;
    }


    protected virtual void OnBeforeOverride() { }

    protected virtual void OnAfterOverride() { }

    protected virtual void OnBeforeRelease() { }

    protected virtual void OnAfterRelease() { }

    protected virtual void OnAfterOverrideOrRelease() { }
    protected virtual void OnBeforeOverrideOrRelease() { }

    public bool IsOverridenWithKey(string _id)
    {
      return LayersController.Contains(_id);
    }

    public virtual void OverrideController(string _id, short _priority, T_Ctrl _controller, float _delay = 0f)
    {
      if (_delay > 0f)
      {
        StartCoroutine(OverrideDelayed(_id, _priority, _controller, _delay));
        return;
      }

      if (_controller == null)
      {
        Debug.Log("Controller is null...");
        return;
      }

      if (!LayersController.Contains(_id))
      {
        OnBeforeOverride();
        OnBeforeOverrideOrRelease();
        LayersController.Override(_id, _priority, _controller);
        // Note : LayersController.LastValue differs from controller,
        // "LayersController.LastValue()" evaluates the last added controller of all the controllers in the dictionary.
        // However, In inherited classes, the user can modify controller value,
        // When he does, it's possible that the when we add new controller, we lose previous modifications.
        controller = LayersController.LastValue;
        OnAfterOverride();
        OnAfterOverrideOrRelease();
      }
    }

    IEnumerator OverrideDelayed(string _id, short _priority, T_Ctrl _controller, float _delay)
    {
      yield return new WaitForSeconds(_delay);
      this.OverrideController(_id, _priority, _controller);
    }

    public virtual void ReleaseController(string _id, float _delay = 0f)
    {
      if (_delay > 0f)
      {
        StartCoroutine(ReleaseDelayed(_id, _delay));
        return;
      }

      if (LayersController.Contains(_id))
      {
        OnBeforeRelease();
        OnBeforeOverrideOrRelease();
        LayersController.Release(_id);
        // Note : LayersController.LastValue differs from controller,
        // "LayersController.LastValue()" evaluates the last added controller of all the controllers in the dictionary.
        // However, In inherited classes, the user can modify controller value,
        // When he does, it's possible that the when we add new controller, we lose previous modifications.
        controller = LayersController.LastValue;
        OnAfterRelease();
        OnAfterOverrideOrRelease();
      }
    }

    IEnumerator ReleaseDelayed(string _id, float _delay)
    {
      yield return new WaitForSeconds(_delay);
      this.ReleaseController(_id);
    }

    public virtual void SwitchPriority(string _id, short _newPriority)
    {
      if (LayersController.Contains(_id))
      {
        if (!LayersController.ContainsPriority(_newPriority))
        {
          T_Ctrl controller = LayersController.Layers.First(x => x.Key == _id).Value;
          ReleaseController(_id);
          OverrideController(_id, _newPriority, controller);
        }
      }
    }


    public virtual T_Ctrl CreateController(string _message = null)
    {
      Debug.Log("Not implemented");
      return default(T_Ctrl);
    }

    public virtual T_Ctrl CreateSelfDisablerController()
    {
      Debug.Log("Not implemented");
      return default(T_Ctrl);
    }
  }
}
