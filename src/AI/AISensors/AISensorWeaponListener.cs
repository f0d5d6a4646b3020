/*
 * Polling sensor that turns enemy gunfire aimed roughly at this agent into bullet memories. Each
 * update trims bullet memories to a maximum count. It also subscribes OnFire to the WeaponManager
 * of each valid enemy in memory and unsubscribes from enemies no longer valid. listenedWeaponMans
 * records these subscriptions so each is made once and can be undone when the agent dies.
 */
using System.Collections.Generic;
using Assets.IntenseTPS.Scripts.AI.AIMemInfos;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Weapon;
using UnityEngine;
using System.Linq;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public class AISensorWeaponListener : AISensorPolling
    {
        [SerializeField]
        float maxListenAngle = 40f;
        [SerializeField]
        int maxBulletCountMemorySafeCheck = 30;

        List<WeaponManager> listenedWeaponMans = new List<WeaponManager>();
       
        public override bool OnUpdate()
        {
            var enemyBulletMems = ai.Memory.Items.OfType<AIMemInfoEnemyBullet>();

            if (enemyBulletMems.Count() > maxBulletCountMemorySafeCheck)
            {
                var bulletMemsList = enemyBulletMems.ToList();

                // Removes the first Count − limit entries in memory order; with 35 bullets and a
                // limit of 30, the first five go.
                int loopUntil = bulletMemsList.Count - maxBulletCountMemorySafeCheck;

                for (int i = 0; i < loopUntil && i < bulletMemsList.Count; i++)
                {
                    ai.Memory.Remove(bulletMemsList[i]);
                }
            }

            var enemyMems = ai.Memory.Items.OfType<AIMemInfoEnemy>();

            foreach (var enemyInfo in enemyMems.Where(x => x.Transform))
            {
                var weaponMan = enemyInfo.Transform.GetComponent<WeaponManager>();

                if (weaponMan)
                {
                    if (enemyInfo.IsValid)
                    {
                        if (!listenedWeaponMans.Contains(weaponMan))
                        {
                            weaponMan.WeaponEvents.OnFire += OnFire;
                            listenedWeaponMans.Add(weaponMan);
                        }
                    }
                    else if (listenedWeaponMans.Contains(weaponMan))
                    {
                        weaponMan.WeaponEvents.OnFire -= OnFire;
                        listenedWeaponMans.Remove(weaponMan);
                    }
                }
            }

            // True only while memory holds at least one enemy.
            return enemyMems.Count() > 0;
        }

        public void OnFire(Vector3 exitPoint, Vector3 bulletDirection)
        {
            if (ai == null)
                return;

            if (!ai.Transform)
                return;

            // Angle between the shot direction and the line from muzzle to agent; 0 means aimed
            // straight at the agent's position.
            float angleWithBullet = Vector3.Angle((ai.Transform.position - exitPoint).normalized, bulletDirection);

            if (angleWithBullet < this.maxListenAngle)
            {
                AIMemInfoEnemyBullet bullet = new AIMemInfoEnemyBullet(exitPoint, bulletDirection, angleWithBullet);

                // Confidence falls linearly from 1 at 0 degrees to 0 at maxListenAngle; with the
                // default 40, a 10-degree shot gives 0.75.
                bullet.AngleConfidence = 1f - Mathf.Clamp01(angleWithBullet / maxListenAngle);

                ai.Memory.Add(bullet);
            }
        }

        
        /// <summary>
        /// Unsubscribes from every tracked manager that still exists.
        /// </summary>
        public override void OnAgentDead()
        {
            foreach (var item in listenedWeaponMans)
            {
                if (item != null)
                {
                    item.WeaponEvents.OnFire -= OnFire;
                }
            }
        }
    }
}
