/*
 * A proximity mine that tests a small sphere each frame for colliders on mineEnableLayerMask and
 * explodes once on a hit. The explosion spawns optional effect and sound objects and damages each
 * AgentHealth in explosionRadius, scaled by distance. It pushes rigidbodies, hands itself back
 * through LevelObject.ReCollect, and is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;

public class Mine : MonoBehaviour
    {
public float tiggerRadius=0.3f;
public float explosionForce=30;		
public float explosionMultiplier = 1.0f;
public float explosionRadius=3;
public float explosionDamage=70;
public float maxDamageDistance=0.3f;
[SerializeField]
private LayerMask mineEnableLayerMask;

public AudioSource explosionAudio;
public GameObject explosionFx;
private bool exploded;
void  Update()
{
// The overlap test runs every frame until the mine fires.
if (Physics.OverlapSphere(transform.position, tiggerRadius, mineEnableLayerMask).Length > 0)
    {
        Explode();
    }

}

public virtual void Explode()
{
// Guards against a second explosion before Destroy takes effect at the end of the frame.
if (exploded)
{
return;
}
exploded=true;
if (explosionFx)
{
Instantiate(explosionFx,transform.position,Quaternion.identity);
}

if (explosionAudio)
{
Instantiate(explosionAudio.gameObject, transform.position, Quaternion.identity);
}
if (explosionDamage > 0f)
            {
                // This sphere has no layer mask, so colliders on any layer in range are checked.
                foreach (Collider collider in Physics.OverlapSphere(transform.position, explosionRadius))
                {
                    Assets.IntenseTPS.Scripts.Common.AgentHealth agentHealth = collider.GetComponent<Assets.IntenseTPS.Scripts.Common.AgentHealth>();
                    if (agentHealth)
                    {
                        // Unit vector from the mine to the target, passed as the hit direction.
                        Vector3 direction = (-transform.position + collider.transform.position).normalized;
                        float explosionDis = Vector3.Magnitude(transform.position - collider.transform.position);
                        float explosionDamageShell;
                        // Anything nearer than maxDamageDistance takes the full 70 by default.
                        if (explosionDis < maxDamageDistance)
                        {
                            explosionDamageShell = 1.0f;
                        }
                        else
                        {
                            // Falls off linearly from full at maxDamageDistance to zero at
                            // explosionRadius, and stays zero past it. With 0.3 and 3, a distance
                            // of 1.65 gives 0.5, so 35 of 70 damage.
                            explosionDamageShell = Mathf.Max(0f, 1 - (explosionDis - maxDamageDistance) / (explosionRadius - maxDamageDistance));
                        }
                        float newExplosionDamage = this.explosionDamage * explosionDamageShell;
                        // The force argument grows as distance shrinks down to maxDamageDistance:
                        // explosionForce 30 at 0.5 m passes 60.
                        agentHealth.DealDamage(direction,agentHealth.gameObject.transform,1, newExplosionDamage, Assets.IntenseTPS.Scripts.Common.DamageDealType.Explosion, transform.forward, transform.position, explosionForce/Mathf.Max(explosionDis, maxDamageDistance));
                    }
                    Rigidbody body = collider.GetComponent<Rigidbody>();
                    if (body)
                    {
                        // Rigidbodies get their own impulse, unaffected by the damage falloff. The
                        // multiplier scales the force, the 10 m radius and the upward modifier
                        // together.
                        body.AddExplosionForce(explosionForce * explosionMultiplier, transform.position, 10f * explosionMultiplier, 1f * explosionMultiplier, ForceMode.Impulse);
                    }
                }
            }
            // Requires a LevelObject on this object, or this call throws before the mine is
            // destroyed.
            GetComponent<Assets.IntenseTPS.Scripts.Common.LevelObject>().ReCollect();
            Destroy(this.gameObject);	
        }   
    }
