/*
 * Shows fractal noise on this object's renderer. Start creates a pixWidth by pixHeight texture and
 * assigns it to the material, and every frame CalcNoise samples FractionalBrownianMotion at each
 * pixel, writes the value as a grey colour and uploads the texture. Because the texture is
 * recomputed every frame, changes to the sampling fields show at once, while the size is fixed at
 * Start.
 */
using UnityEngine;

public class NoiseTest : MonoBehaviour
{
    private Texture2D noiseTex;
    private Color[] pix;
    private Renderer rend;

    public int pixWidth;
    public int pixHeight;
    public float xOrg;
    public float yOrg;
    public bool absoluteValue;
    public float scale = 1.0F;
    public int octaves = 8;
    public float power = 1.0F;

    void Start()
    {
        rend = GetComponent<Renderer>();

        noiseTex = new Texture2D(pixWidth, pixHeight);
        pix = new Color[noiseTex.width * noiseTex.height];

        rend.material.mainTexture = noiseTex;
        
    }
    void CalcNoise()
    {
        for (float row = 0.0F; row < noiseTex.height; row++)
        {
            for (float column = 0.0F; column < noiseTex.width; column++)
            {
                var sample = FractionalBrownianMotion.Sample(column, row, scale, octaves, 0.5f, 2f, absoluteValue, false, power);
                // Row-major index, row times width plus column, which is the pixel order SetPixels
                // expects.
                pix[(int)(row * noiseTex.width + column)] = new Color(sample, sample, sample);
            }
        }

        noiseTex.SetPixels(pix);
        noiseTex.Apply();

    }

    void Update()
    {
        CalcNoise();
    }
}
