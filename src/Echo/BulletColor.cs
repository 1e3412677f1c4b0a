/*
 * Tints a projectile's listed renderers with the player's bullet colour when the player's car
 * launched it.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Echo
{
    public class BulletColor : MonoBehaviour
    {
        public List<GameObject> m_colorize = new List<GameObject>();

        // Use this for initialization
        public void Start()
        {
            Projectile proj = GetComponent<Projectile>();
            if (proj != null)
            {
                GameObject launcher = proj.Launcher;
                // The launcher's parents are searched for a CarScript and compared with the
                // registered player car, so projectiles from other cars keep their default
                // colours.
                CarScript player = launcher.GetComponentInParent<CarScript>();
                if (player != null && player == EchoServiceLocator.singleton.PlayerCar)
                {
                    PlayerDyn pdyn = player.gameObject.GetComponent<PlayerDyn>();
                    for (int i = 0; i < m_colorize.Count; i++)
                    {
                        // Entries without a Renderer are skipped.
                        Renderer rend = m_colorize[i].GetComponent<Renderer>();
                        if (rend != null)
                        {
                            // Renderer.material returns a per-renderer material instance, so the
                            // tint does not change the shared material used by other bullets.
                            rend.material.SetColor("_Color", pdyn.BulletTint);
                        }
                    }
                }
            }
        }
    }
}
