/*
 * Spawns a single boss through the same flow as its EnemyGenerator base and attaches dialogue to
 * it. TryInstEnemy repeats the base spawn steps but places the boss with no rotation. When
 * endDialogue is assigned, it also hands that dialogue to the spawned AgentHealth as its death
 * dialogue. Enemy shows startDialogue when a spawn is counted in and runs MainUI's time effect
 * when one is counted out, then forwards the change to the level manager.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;


namespace Assets.IntenseTPS.Scripts.Level
{
    public class BossGenerator : EnemyGenerator
    {
        /// <summary>
        /// Acts only while no boss exists. It picks a random spawn point or falls back to this
        /// object's position, fills an empty enemys list from the faction's GameManager force, and
        /// gives up if that pool is still empty.
        /// </summary>
        public override void TryInstEnemy()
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
                // The integer Random.Range excludes its upper bound, so with 3 prefabs the index
                // is 0, 1 or 2.
                index = Random.Range(0, enemys.Count);

                _enemy = Instantiate(enemys[index], instPos, Quaternion.identity);



                if (startWeaponPulled || MainUI.Instance.statusBar.alarmOn)
                {
                    StartCoroutine(Pull(Random.Range(1f, 2f)));
                }


                AgentHealth _health = _enemy.GetComponent<AgentHealth>();
                if (_health)
                {
                    // Gives the health component a reference back to this generator. The death
                    // dialogue is written only when endDialogue is set, so otherwise the prefab's
                    // own value stays.
                    _health.enemyCounter = this;
                    if (endDialogue)
                    {
                        _health.deadDialogue = endDialogue;
                    }
                }

                // The boss is counted in, and startDialogue shown, before can is cleared.
                // ConditionDecide will not spawn again until Rest or Clear sets can back to true.
                Enemy();
                can = false;
            }
        }

        public DialogueSequence startDialogue;
        public DialogueSequence endDialogue;


        /// <summary>
        /// With _add true this shows startDialogue if one is set; with false it runs MainUI's time
        /// effect. In either case the change reaches levelManager.EnemyCounter only when a level
        /// manager is assigned.
        /// </summary>
        public override void Enemy(bool _add = true)
        {
            if (_add)
            {
                if (startDialogue)
                {

                    MainUI.Instance.dialogueWindow.ShowLine(startDialogue);
                }
            }
            else
            {
                MainUI.Instance.TimeEffect();
            }

            if (levelManager == null)
            {
                return;
            }
            levelManager.EnemyCounter(_add);

        }



    }

}
