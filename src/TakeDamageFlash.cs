/*
 * Flashes a set of renderers when Flash is called, tweening each material's "_Flash" float to 0.4
 * over 0.1 s and then back to 0 over 0.5 s.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class TakeDamageFlash : MonoBehaviour {

    public List<GameObject> m_flashableItems = new List<GameObject>();

    List<Renderer> m_renderers = new List<Renderer>();

    /// <summary>
    /// Null entries and objects without a Renderer are skipped.
    /// </summary>
    void Awake()
    {        
        for(int i = 0; i < m_flashableItems.Count; ++i)
        {
            if(m_flashableItems[i] != null)
            {
                Renderer rend = m_flashableItems[i].GetComponent<Renderer>();
                if (rend != null)
                {
                    m_renderers.Add(rend);
                }
            }
        }
    }

    public void Flash()
    {
        float flashValue = 0.4f;

        if(m_renderers.Count > 0)
        {
            // Killing by ID first stops any running flash or fade-out, so a repeated hit restarts
            // from the current value.
            DOTween.Kill(GetInstanceID());
            // Only the first renderer's tween calls Unflash, so the fade-out starts once for all
            // renderers.
            m_renderers[0].material.DOFloat(flashValue, "_Flash", 0.1f).OnComplete(Unflash).SetId(GetInstanceID());
            for (int i = 1; i < m_renderers.Count; ++i)
            {
                m_renderers[i].material.DOFloat(flashValue, "_Flash", 0.1f).SetId(GetInstanceID());
            }
        }
    }

    void Unflash()
    {
        for (int i = 0; i < m_renderers.Count; ++i)
        {
            m_renderers[i].material.DOFloat(0.0f, "_Flash", 0.5f).SetId(GetInstanceID());
        }
    }
}
