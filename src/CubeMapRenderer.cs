/*
 * Renders a cubemap once and saves its faces as PNG files. On the first frame a camera is known,
 * Update renders into a new cubemap. OnPostRender of that same frame then writes the six faces as
 * DigitalArena_<face>.png. SaveTexture finally drops the camera reference, so Update never renders
 * again and later OnPostRender calls do nothing.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Renders the camera's surroundings once into a 128-pixel RGB cubemap and writes each face as a
/// PNG under persistentDataPath/CubeMaps.
/// </summary>
public class CubeMapRenderer : MonoBehaviour
{
    private Camera      mCamera;
    private Cubemap     mCubemap;
    private RenderTexture mRenderTexture;
    /// <summary>
    /// Set after a render and cleared after the save. SaveTexture acts only while it is true.
    /// </summary>
    private bool        mRenderReady;
    // Use this for initialization
    void Start()
    {
        mCamera = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if ((mCamera != null) && !mRenderReady)
        {
            mCubemap = new Cubemap(128, TextureFormat.RGB24, false);
            
            mCamera.RenderToCubemap(mCubemap);
            mRenderReady = true;
        }
    }

    void OnPostRender()
    {
        SaveTexture("DigitalArena");
    }

    void SaveTexture(string name)
    {
        if (mRenderReady)
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/CubeMaps");
            // One texture, sized to a single face, is refilled and encoded for each of the six
            // faces in turn, then destroyed.
            Texture2D texture = new Texture2D(mCubemap.width, mCubemap.height, TextureFormat.RGB24, false);
            texture.SetPixels(mCubemap.GetPixels(CubemapFace.PositiveX));
            byte[] bytes = texture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_PositiveX.png", bytes);
            texture.SetPixels(mCubemap.GetPixels(CubemapFace.NegativeX));
            bytes = texture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_NegativeX.png", bytes);
            texture.SetPixels(mCubemap.GetPixels(CubemapFace.PositiveY));
            bytes = texture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_PositiveY.png", bytes);
            texture.SetPixels(mCubemap.GetPixels(CubemapFace.NegativeY));
            bytes = texture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_NegativeY.png", bytes);
            texture.SetPixels(mCubemap.GetPixels(CubemapFace.PositiveZ));
            bytes = texture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_PositiveZ.png", bytes);
            texture.SetPixels(mCubemap.GetPixels(CubemapFace.NegativeZ));
            bytes = texture.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/CubeMaps/" + name + "_NegativeZ.png", bytes);

            DestroyImmediate(texture);
            mCamera = null;
            mRenderReady = false;
        }
    }
}
