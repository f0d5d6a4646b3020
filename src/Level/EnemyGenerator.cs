/*
 * Spawns one enemy at a time when the player is inside a ring of distances around this point, and
 * sleeps that enemy's AI while the player stays away. Each generator registers with the level
 * manager in Awake. ConditionDecide takes the player's position, updates the sleep countdown, and
 * calls TryInstEnemy when the player is between the two radii and can is set. A spawn clears can,
 * and only Rest or Clear set it again, so another spawn needs the player to leave the outer ring
 * or a forced reset. The instance is held in _enemy, counted through levelManager.EnemyCounter,
 * and dropped by Enemy(false).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.AI.ShooterAI;
using Assets.IntenseTPS.Scripts.AI.AIDirectors.Humanoid;
using Assets.IntenseTPS.Scripts.Common;


namespace Assets.IntenseTPS.Scripts.Level
{
    public class EnemyGenerator : MonoBehaviour
    {
        /// <summary>
        /// Important generators are skipped by Rest and SleepAI, so their enemy is never re-armed
        /// by distance nor put to sleep; only Clear re-arms them.
        /// </summary>
        public bool important = true;



        [HeaderAttribute("****0=red,1=blue,2=green,3=neutral")]
        [RangeAttribute(0, 3)]
        public int faction = 0;
        public bool startWeaponPulled = true;
        /// <summary>
        /// When empty at spawn time, this is replaced by the faction's GameManager list, assigned
        /// by reference rather than copied.
        /// </summary>
        public List<GameObject> enemys;


        [HeaderAttribute("****TriggerRadius****")]
        public float minTriggerRadius = 20;
        public float maxTriggerRadius = 60;


        public List<Transform> enemyInstantiatePt;


        [HideInInspector]
        public LevelManager levelManager;

        [HideInInspector]
        public bool can = true;



        [HideInInspector]
        public GameObject _enemy;

        /// <summary>
        /// Counts ConditionDecide calls made while the player is beyond maxTriggerRadius from the
        /// enemy, capped at 5.
        /// </summary>
        private int countDownTime;


        public void Awake()
        {
            MainUI.Instance.levelManager.enemyGenerators.Add(this);

        }
        /// <summary>
        /// Re-arms can only when no enemy exists, the object is active and important is false.
        /// Without force the player must be beyond the outer radius: with radius 60, the squared
        /// distance must exceed 3600.
        /// </summary>
        public void Rest(Vector3 player, bool force = false)
        {
            if (_enemy || !gameObject.activeInHierarchy || important)
            {
                return;
            }
            if (!force)
            {
                if ((player - transform.position).sqrMagnitude > maxTriggerRadius * maxTriggerRadius)
                {
                    can = true;
                }
            }
            else
            {
                can = true;
            }
            

        }

        /// <summary>
        /// Re-arms even important generators. Once Unity has destroyed the instance, _enemy reads
        /// as false, so TryInstEnemy may spawn again.
        /// </summary>
        public void Clear()
        {
            if (_enemy)
            {
                Destroy(_enemy);
            }

            can = true;
        }
        public void ConditionDecide(Vector3 player)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            SleepAI(player);


            // Squared distances avoid a square root. Both bounds are strict, so with radii 20 and
            // 60, squared distances of exactly 400 or 3600 do not spawn.
            if ((player - transform.position).sqrMagnitude < maxTriggerRadius * maxTriggerRadius && (player - transform.position).sqrMagnitude > minTriggerRadius * minTriggerRadius && can)
            {
                TryInstEnemy();

            }

        }




        public virtual void TryInstEnemy()
        {




            if (!_enemy)
            {
                Vector3 instPos;
                int index;


                if (!enemyInstantiatePt.Count.Equals(0))
                {

                    int v = Random.Range(0, enemyInstantiatePt.Count);
                    instPos = enemyInstantiatePt[v].position;
                }
                else
                {
                    instPos = transform.position;
                }

                if (enemys.Count.Equals(0))
                {

                        // Faction values outside 0 to 3 leave the list empty, so the check below
                        // returns without spawning.
                        switch (faction)
                        {
                            case 0:
                                enemys = GameManager.Instance.redForce;
                                break;
                            case 1:
                                enemys = GameManager.Instance.blueForce;
                                break;
                            case 2:
                                enemys = GameManager.Instance.greenForce;
                                break;
                            case 3:
                                enemys = GameManager.Instance.neutral;
                                break;
                        }
                    

                }
                if (enemys.Count.Equals(0))
                {
                    return;
                }
                index = Random.Range(0, enemys.Count);

                _enemy = Instantiate(enemys[index], instPos, new Quaternion());



                // The weapon is drawn after a random 1 to 2 seconds, either by setting or because
                // the status bar alarm is on.
                if (startWeaponPulled || MainUI.Instance.statusBar.alarmOn)
                {
                    StartCoroutine(Pull(Random.Range(1f, 2f)));
                }


                AgentHealth _health = _enemy.GetComponent<AgentHealth>();
                if (_health)
                {
                    _health.enemyCounter = this;
                }

                Enemy();
                can = false;
            }

        }

        private void SleepAI(Vector3 player)
        {
            if (!_enemy || important)
            {
                return;
            }

            // Being back in range resets the count. tempClose is cleared only if the count had
            // reached 5, that is, only if the enemy had actually been put to sleep.
            if ((player - _enemy.transform.position).sqrMagnitude < maxTriggerRadius * maxTriggerRadius)
            {
                if (countDownTime.Equals(5))
                {
                    _enemy.GetComponent<AIMonoShooter>().tempClose = false;

                }
                countDownTime = 0;
                return;
            }
            if (countDownTime < 5)
            {
                countDownTime++;
                // On the fifth consecutive far call the shooter's tempClose is set; later far
                // calls leave the count at 5 and do nothing.
                if (countDownTime.Equals(5))
                {
                    if (_enemy)
                    {
                        _enemy.GetComponent<AIMonoShooter>().tempClose = true;
                    }
                }
            }



        }




        public virtual void Enemy(bool _add = true)
        {
            // Forgetting the instance lets TryInstEnemy spawn again once can is re-armed.
            if (!_add)
            {
                _enemy = null;
            }

            if (levelManager == null)
            {
                return;
            }
            levelManager.EnemyCounter(_add);

        }


        public IEnumerator Pull(float _time)
        {
            // WaitForSecondsRealtime ignores Time.timeScale, so slowed time does not delay the
            // draw. The enemy may be gone by then, hence the check.
            yield return new WaitForSecondsRealtime(_time);
            if (_enemy)
            {
                _enemy.GetComponent<AIDirectorShooterWeaponManager>().TryPullWeapon();

            }

            yield break;
        }
        public void OnDrawGizmosSelected()
        {
            if (enemyInstantiatePt != null && !enemyInstantiatePt.Count.Equals(0))
            {
                for (int i = 0; i < enemyInstantiatePt.Count; i++)
                {

                    Gizmos.DrawLine(gameObject.transform.position, enemyInstantiatePt[i].position);
                }
            }

            DrawRing(minTriggerRadius, transform, Color.red);
            DrawRing(maxTriggerRadius, transform, Color.cyan);

        }



        /// <summary>
        /// Draws a polygon approximating a circle in the transform's local XZ plane. Theta steps by
        /// 0.3 radians from 0 to 6.0, giving 21 vertices, and the last line closes the loop to the
        /// first vertex. The previous Gizmos matrix and colour are restored afterwards.
        /// </summary>
        public void DrawRing(float m_Radius, Transform m_Transform, Color m_Color)
        {
            Matrix4x4 defaultMatrix = Gizmos.matrix;
            Gizmos.matrix = m_Transform.localToWorldMatrix;

            Color defaultColor = Gizmos.color;
            Gizmos.color = m_Color;


            Vector3 beginPoint = Vector3.zero;
            Vector3 firstPoint = Vector3.zero;
            for (float theta = 0; theta < 2 * Mathf.PI; theta += 0.3f)
            {
                float x = m_Radius * Mathf.Cos(theta);
                float z = m_Radius * Mathf.Sin(theta);
                Vector3 endPoint = new Vector3(x, 0, z);
                // Theta equals 0 only on the first pass, which stores the starting vertex without
                // drawing.
                if (theta == 0)
                {
                    firstPoint = endPoint;
                }
                else
                {
                    Gizmos.DrawLine(beginPoint, endPoint);
                }
                beginPoint = endPoint;
            }

            Gizmos.DrawLine(firstPoint, beginPoint);
            Gizmos.color = defaultColor;
            Gizmos.matrix = defaultMatrix;

        }
    }
}
