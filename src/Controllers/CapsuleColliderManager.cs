/*
 * Blends a CapsuleCollider's center, radius and height toward the targets of the active controller
 * in a layered override stack. A change of target or of active controller starts a blend, which
 * raises a 0-to-1 factor with SmoothDamp over DampTime. While idle, Update restarts the blend
 * whenever the collider no longer matches the targets.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{

  public class CapsuleColliderManager : LayeredManagerBase<CapsuleColliderController>
  {
		[SerializeField] private CapsuleColliderProps defProps;
    CapsuleCollider capCollider;
    bool blending;
    float _switch01, _switchVel;
    static float epsilon = 0.0001f;



		void Awake()
    {
      capCollider = GetComponent<CapsuleCollider>();

      // Seeds the default targets from the collider's current shape. OnValueSet has no subscriber
      // yet, so no blend starts here.
      CapsuleColliderController controller = new CapsuleColliderController(defProps);

      if (capCollider)
      {
        controller.CenterTarget = capCollider.center;
        controller.HeightTarget = capCollider.height;
        controller.RadiusTarget = capCollider.radius;
      }

      StartUp(controller);
    }


    // Update is called once per frame
    public void Update()
    {
      if (blending)
      {
        _switch01 = Mathf.SmoothDamp(_switch01, 1f, ref _switchVel, controller.SerializedProps.DampTime);

        // Once the factor is within epsilon of 1, it snaps to 1 and blending stops, so the last
        // lerp lands exactly on the targets.
        if (_switch01 > 1f - epsilon)
        {
          blending = false;
          _switch01 = 1f;
				}

        if (capCollider)
        {
          // Each frame lerps from the current, already moved shape, so progress compounds on top
          // of the rising factor.
          capCollider.center = Vector3.Lerp(capCollider.center, controller.CenterTarget, _switch01);
          capCollider.radius = Mathf.Lerp(capCollider.radius, controller.RadiusTarget, _switch01);
          capCollider.height = Mathf.Lerp(capCollider.height, controller.HeightTarget, _switch01);
        }
      }
      else
      {
        if (capCollider && (capCollider.radius != controller.RadiusTarget || capCollider.center != controller.CenterTarget || capCollider.height != controller.HeightTarget))
        {
          OnValueSet();
        }
      }
    }



    void OnValueSet()
    {
      _switch01 = 0f;
      blending = true;
    }



    /// <summary>
    /// Unsubscribes the outgoing controller, so its later setter calls no longer restart the blend.
    /// </summary>
    protected override void OnBeforeOverrideOrRelease()
    {
			controller.OnValueSet -= this.OnValueSet;
		}



    /// <summary>
    /// Moves the subscription to the new active controller and restarts the blend toward its
    /// targets.
    /// </summary>
    protected override void OnAfterOverrideOrRelease()
    {
			controller.OnValueSet += this.OnValueSet;
			OnValueSet();
		}


    /// <summary>
    /// Clones the default props, so an override can change its targets without altering the default
    /// controller's.
    /// </summary>
    public override CapsuleColliderController CreateController(string _message = null)
    {
      return new CapsuleColliderController(DefController.SerializedProps.Clone());
    }
  }

}
