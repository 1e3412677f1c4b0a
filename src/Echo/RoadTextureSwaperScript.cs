/*
 * Swaps the main texture on this object's road materials between a striped default and a no-stripe
 * texture. Each swap reads the renderer's materials array, replaces _MainTex on entries whose name
 * contains the night freeway instance name, and assigns the array back.
 */
namespace Echo {
using UnityEngine;

public class RoadTextureSwaperScript : MonoBehaviour 
{
    public Texture m_defaultTexture;
    public Texture m_noStripeTexture;

    private bool m_noStripes;


	void Start () 
    {

	}


	void Update () 
    {

	}


    /// <summary>
    /// Reading materials gives per-renderer instances, which Unity names with an " (Instance)"
    /// suffix that the name test relies on.
    /// </summary>
    private void TurnOffStripeTexture()
    {
        m_noStripes = true;

        MeshRenderer meshrenderer = this.gameObject.GetComponent<MeshRenderer>();
        Material[] materials = meshrenderer.materials;
        for (int m = 0; m < materials.Length; ++m)
        {
            if (materials[m].name.Contains("NightFreeway (Instance)"))
                materials[m].SetTexture("_MainTex", m_noStripeTexture);
        }
        meshrenderer.materials = materials;
    }


    private void TurnOnStripeTexture()
    {
        MeshRenderer meshrenderer = this.gameObject.GetComponent<MeshRenderer>();
        Material[] materials = meshrenderer.materials;
        for (int m = 0; m < materials.Length; ++m)
        {
            if (materials[m].name.Contains("NightFreeway (Instance)"))
                materials[m].SetTexture("_MainTex", m_defaultTexture);
        }
        meshrenderer.materials = materials;
    }
}
}
