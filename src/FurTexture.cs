/*
 * Builds a 128 by 128 texture at start, clears every pixel to transparent black, then sets Density
 * randomly placed pixels to opaque red and assigns the result as the shared material's "_FurTex".
 * The fixed seed gives the same pattern on each run.
 */
using UnityEngine;

public class FurTexture : MonoBehaviour {
    public int Density = 2000;
    private bool m_needsInit = true;
    void Start() {
        if (!m_needsInit) {
            return;
        }
        m_needsInit = false;
        Random.InitState(23234);
        int size = 128;
        Texture2D tex = new Texture2D(size, size);
        GetComponent<Renderer>().sharedMaterial.SetTexture("_FurTex", tex);
        Color clear = new Color(0, 0, 0, 0);
        for (int i = 0; i < size; i++) {
            for (int j = 0; j < size; j++) {
                tex.SetPixel(i, j, clear);
            }
        }
        Color fill = clear;
        fill.r = 1.0f;
        fill.a = 1.0f;
        // Dots can land on the same pixel, so 2000 dots turn at most 2000 of the 16384 pixels red.
        for (int i = 0; i < Density; i++) {
            int x = (int)(Random.value * size);
            int y = (int)(Random.value * size);
            tex.SetPixel(x, y, fill);
        }
        tex.Apply();
    }

}
