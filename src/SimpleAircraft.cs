/*
 * Flies the object in a loop from its start position through each waypoint in order and back,
 * moving a fixed step per physics tick and turning to face each new target. When its AgentHealth
 * reaches zero it plays explosion effect and sound and hands itself to physics. Two seconds later
 * it plays them again and deactivates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Object=UnityEngine.Object;
using Assets.IntenseTPS.Scripts.Common;

public class SimpleAircraft : MonoBehaviour
    {
    public float moveSpeed;
    public List<Vector3> waypoints;
    public int _targetInt;
    public Vector3 _nexttargetPos;
    public Vector3 _startPos;
    public AgentHealth health;
    public AudioSource explosionAudio;
    public GameObject explosionFx;
    bool waitforExplosion;
    float explosionCountDown;

    public void Awake()
    {
    // An aircraft with no waypoints switches itself off and never subscribes.
    if (waypoints.Count==0)
    {
    gameObject.SetActive(false);
    return;
    }
    _startPos=transform.position;
    _nexttargetPos=waypoints[0];
    transform.forward=_nexttargetPos-transform.position;
    if (health)
    {
    health.onHealthChanged+=OnHealthChanged;
    }
    }

    void FixedUpdate()
    {
    // moveSpeed is distance per FixedUpdate, not per second: 0.1 at the default 50 Hz step is 5
    // m/s.
    transform.position=Vector3.MoveTowards(transform.position,_nexttargetPos,moveSpeed);
    // Exact equality works because MoveTowards returns the target itself once within reach.
    if (transform.position==_nexttargetPos)
    {
        // A waypoint arrival advances the index, and after the last one the start becomes the
        // target. Reaching the start returns to waypoint 0, so three waypoints run start, 0, 1, 2,
        // start, 0.
        if (_nexttargetPos!=_startPos)
        {
        _targetInt++;
        if (_targetInt!=waypoints.Count)
        {
        _nexttargetPos=waypoints[_targetInt];
        }
        else
        {
        _nexttargetPos=_startPos;
        }
        }
        else
        {
        _nexttargetPos=waypoints[0];
        _targetInt=0;
        }
    transform.forward=_nexttargetPos-transform.position;
    }

    if (waitforExplosion)
    {
    // Counts from death; past 2 s the second round of effects plays.
    explosionCountDown+=Time.deltaTime;
    if (explosionCountDown>2f)
    {
    if (explosionAudio)
    {
    Instantiate(explosionAudio.gameObject,transform.position,Quaternion.identity);
    }
    if (explosionFx)
    {
    Instantiate(explosionFx,transform.position,Quaternion.identity);
    }
    gameObject.SetActive(false);
    }
    }
    }

    void OnHealthChanged(float _health,float maxheal)
    {
    if (_health<=0f)
    {
    if (explosionFx)
    {
    Instantiate(explosionFx,transform.position,Quaternion.identity);
    }
    if (explosionAudio)
    {
    Instantiate(explosionAudio.gameObject,transform.position,Quaternion.identity);
    }
    // Needs a Rigidbody; turning kinematic off lets it fall while the countdown runs.
    GetComponent<Rigidbody>().isKinematic=false;
    waitforExplosion=true;
    }
    }

    /// <summary>
    /// Draws the route in the editor: the current position to the first waypoint, each waypoint to
    /// the next, and the last back to the current position.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
    if (waypoints.Count>0)
    {
    for (int i=0;i<waypoints.Count;i++)
    {
    if (i==waypoints.Count-1)
    {
    Gizmos.DrawLine(gameObject.transform.position,waypoints[i]);
    }
    else
    {
    Gizmos.DrawLine(waypoints[i],waypoints[i+1]);
    if (i==0)
    {
    Gizmos.DrawLine(gameObject.transform.position,waypoints[i]);
    }
    }
    }
    }
    }
}
