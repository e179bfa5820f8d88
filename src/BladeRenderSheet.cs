/*
 * Batch-renders every BladeConfiguration asset under the Resources subdirectory into one PNG sheet
 * per configuration. Pressing R starts the batch. Update then advances mState by one step per
 * frame. Each step poses the part holder and moves the camera viewport to a new rectangle of the
 * same target texture; since the camera clears only depth during capture, the sheet builds up over
 * several frames. Once mState reaches 12, OnPostRender reads the finished target and SaveTexture
 * writes it under persistentDataPath/BladeRenders. The cleanup step then destroys the three parts
 * and moves on to the next queued configuration, stopping after the last one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class BladeRenderSheet : MonoBehaviour
{
    /// <summary>
    /// Each flag decides whether that part is active in the shots. With middle and bottom both off,
    /// only the top half of the sheet is saved.
    /// </summary>
    public bool mRenderTop = true;
    public bool mRenderMiddle = true;
    public bool mRenderBottom = true;

    public BladeConfiguration mBladeConfiguration;
    public Canvas canvas;
    public Text fullText;
    public Text topText;
    /// <summary>
    /// Zero or less skips the extra closeup render in SaveTexture.
    /// </summary>
    public int closeupResolution;

    public string subdirectory = "BladeParts/Configurations";

    private TextMesh mTextMesh;
    private TextMesh mTopNameMesh;
    private int     mLayerId;
    /// <summary>
    /// 0 is idle, 1 to 11 are per-frame capture steps, 12 tells OnPostRender to save, and 13 (the
    /// default case) cleans up.
    /// </summary>
    private int     mState;

    private BladeLayer mTop;
    private BladeDisk mMiddle;
    private BladeDriver mBottom;

    private RenderTexture mRenderTexture;
    private Texture2D mDestTexture;
    private Texture2D mDestHalfTexture;

    private Transform mHolder;
    private Camera  mCamera;
    private Quaternion mRotation;

    private string fileName;

    private BladeConfiguration[] queue;
    /// <summary>
    /// -1 means no batch is running; otherwise it is the position in queue of the configuration
    /// being rendered.
    /// </summary>
    private int index;

    void Start()
    {
        queue = Resources.LoadAll<BladeConfiguration>(subdirectory).ToArray();
        index = -1;
        
        mBladeConfiguration = null;
        
        mState  = 0;
        mLayerId= LayerMask.NameToLayer("Offscreen 3D");

        mCamera = gameObject.GetComponent<Camera>();
        mRenderTexture = mCamera.targetTexture;

        // The sizes match the reads in SaveTexture: the full sheet is 1536x2048, and the half
        // texture takes its upper 1024 rows.
        mDestTexture = new Texture2D(1536,2048,TextureFormat.ARGB32,false);
        mDestHalfTexture = new Texture2D(1536, 1024, TextureFormat.ARGB32, false);

        transform.position = new Vector3(0, 100, 0);
        // The first child is the holder that the three parts are parented to and rotated through.
        mHolder = transform.GetChild(0);

        mTop = null;
        mMiddle = null;
        mBottom = null;

        mRotation = new Quaternion();

        // A solid black clear is used while idle. The capture steps switch to depth-only clearing
        // so that earlier viewport renders stay in the target.
        mCamera.clearFlags = CameraClearFlags.SolidColor;
        mCamera.backgroundColor = Color.black;
    }

    void Update()
    {
        // R only starts a batch when none is running. After that the batch advances itself without
        // further input.
        if (index == -1 && Input.GetKeyDown(KeyCode.R))
        {
            index = 0;
            mBladeConfiguration = queue[0];
        }

        // Starting a configuration needs the idle state and no live parts. A top is made here only
        // so its part name can fill the title text shown on the canvas frames before the real
        // parts load.
        if (mBladeConfiguration != null && mTop == null && mState == 0)
        {
            fileName = mBladeConfiguration.gameObject.name;

            BladePartId id = mBladeConfiguration.Layer.GetBladePartId();
            mTop = BladeManager.Instance.GetBladeTopObj(id).GetComponent<BladeLayer>();

            fullText.text = mBladeConfiguration.ProjectNumItemName;
            topText.text = mTop.PartName.ToUpper();

            canvas.gameObject.SetActive(true);

            // The title frames use the whole target and keep the black left by the idle clear.
            mCamera.rect = new Rect(0,0,1,1);
            mCamera.clearFlags = CameraClearFlags.Depth;

            mState = 1;
        }
        else if (mState != 0)
        {
            switch (mState)
            {
                // States 1 and 2 each wait one frame. The canvas, shown for the frame that entered
                // state 1, is hidden from then on.
                case 1:
                case 2:
                    ++mState;
                    canvas.gameObject.SetActive(false);
                    break;
                // Loads the real parts and renders the whole blade, tilted by -15 degrees, into
                // the upper-left half of the sheet.
                case 3:
                    LoadBladeConfiguration();
                    mRotation.eulerAngles = new Vector3(-15, 0, 0);
                    mHolder.localRotation = mRotation;
                    mCamera.rect = new Rect(0,0.5f,0.5f,0.5f);
                    mCamera.clearFlags = CameraClearFlags.Depth;
                    ++mState;
                    break;
                // Cases 4 and 5 add a straight-down view and a side view of the whole blade in the
                // two upper-right quarter cells.
                case 4:
                    mRotation.eulerAngles = new Vector3(-90, 0, 0);
                    mHolder.localRotation = mRotation;
                    mCamera.rect = new Rect(0.5f, 0.75f, 0.25f, 0.25f);
                    ++mState;
                    break;
                case 5:
                    mHolder.localRotation = Quaternion.identity;
                    mCamera.rect = new Rect(0.5f, 0.5f, 0.25f, 0.25f);
                    ++mState;
                    break;
                // Cases 6 to 11 show one part at a time in the lower half of the sheet, two views
                // each. The other two parts are parked at local height 100, and the shown part is
                // centred on its unscaled bounds; for example, bounds 0 to 3 give y = -1.5.
                case 6:
                    mTop.transform.localPosition = new Vector3(0, (mTop.TopBound - mTop.BottomBound) * -0.5f, 0);
                    mMiddle.transform.localPosition = new Vector3(0, 100, 0);
                    mBottom.transform.localPosition = new Vector3(0, 100, 0);
                    mRotation.eulerAngles = new Vector3(-90, 0, 0);
                    mHolder.localRotation = mRotation;
                    mCamera.rect = new Rect(0, 0.25f, 0.25f, 0.25f);
                    ++mState;
                    break;
                case 7:
                    mHolder.localRotation = Quaternion.identity;
                    mCamera.rect = new Rect(0, 0, 0.25f, 0.25f);
                    ++mState;
                    break;
                case 8:
                    mTop.transform.localPosition = new Vector3(0, 100, 0);
                    mMiddle.transform.localPosition = new Vector3(0, (mMiddle.TopBound - mMiddle.BottomBound) * -0.5f, 0);
                    mBottom.transform.localPosition = new Vector3(0, 100, 0);
                    // The middle part's upper view is tilted to -80, -10 rather than pointing
                    // straight down.
                    mRotation.eulerAngles = new Vector3(-80, -10, 0);
                    mHolder.localRotation = mRotation;
                    mCamera.rect = new Rect(0.25f, 0.25f, 0.25f, 0.25f);
                    ++mState;
                    break;
                case 9:
                    mHolder.localRotation = Quaternion.identity;
                    mCamera.rect = new Rect(0.25f, 0, 0.25f, 0.25f);
                    ++mState;
                    break;
                case 10:
                    mTop.transform.localPosition = new Vector3(0, 100, 0);
                    mMiddle.transform.localPosition = new Vector3(0, 100, 0);
                    mBottom.transform.localPosition = new Vector3(0, (mBottom.TopBound - mBottom.BottomBound) * -0.5f, 0);
                    mRotation.eulerAngles = new Vector3(-90, 0, 0);
                    mHolder.localRotation = mRotation;
                    mCamera.rect = new Rect(0.5f, 0.25f, 0.25f, 0.25f);
                    ++mState;
                    break;
                case 11:
                    mHolder.localRotation = Quaternion.identity;
                    mCamera.rect = new Rect(0.5f, 0, 0.25f, 0.25f);
                    ++mState;
                    break;
                // Reached at state 13, after OnPostRender has saved the sheet drawn by the
                // state-11 frame. The parts are deactivated at once because Destroy only takes
                // effect at the end of the frame.
                default:
                    mTop.gameObject.SetActive(false);
                    mMiddle.gameObject.SetActive(false);
                    mBottom.gameObject.SetActive(false);

                    Destroy(mTop.gameObject);
                    Destroy(mMiddle.gameObject);
                    Destroy(mBottom.gameObject);

                    mTop = null;
                    mMiddle = null;
                    mBottom = null;
                    mBladeConfiguration = null;

                    // Restores the full-frame black clear so the next configuration starts from an
                    // empty target.
                    mCamera.clearFlags = CameraClearFlags.SolidColor;
                    mCamera.rect = new Rect(0, 0, 1, 1);

                    mState = 0;

                    // Moving past the last entry returns index to -1, which ends the batch until R
                    // is pressed again.
                    ++index;
                    if (index >= queue.Length)
                        index = -1;
                    else
                        mBladeConfiguration = queue[index];
                    break;
            }
        }
    }

    void OnPostRender()
    {
        // State 12 is set by the Update of the frame whose last viewport has just rendered, so the
        // target is complete here. Moving on to 13 lets the next Update clean up and stops this
        // from saving twice.
        if (mState == 12)
        {
            SaveTexture(mBladeConfiguration.ProjectNumItemName);
            mState++;
        }
    }

    /// <summary>
    /// Stacks driver, disk and top from the bottom up, using bounds scaled by each part's local y
    /// scale, then shifts all three down by 60% of the stack height. Example with unit scale,
    /// driver bounds 0..2, disk -1..1 and top 0..3: driverY is 0, diskY 3 and layerY 4; the total
    /// is 7 and the shift 4.2, giving y = -4.2, -1.2 and -0.2.
    /// </summary>
    void AddWholeBlade()
    {
        float driverBottom = mBottom.BottomBound * mBottom.transform.localScale.y;
        float driverTop = mBottom.TopBound * mBottom.transform.localScale.y;
        float diskBottom = mMiddle.BottomBound * mMiddle.transform.localScale.y;
        float diskTop = mMiddle.TopBound * mMiddle.transform.localScale.y;
        float layerBottom = mTop.BottomBound * mTop.transform.localScale.y;

        float height = 0;

        float driverY = height - driverBottom;
        height += driverTop - driverBottom;

        float diskY = height - diskBottom;
        height += diskTop - diskBottom;

        float layerY = height - layerBottom;

        float adjst = (height + (mTop.TopBound * mTop.transform.localScale.y - layerBottom)) * 0.6f;

        mTop.transform.localPosition    = new Vector3(0, layerY - adjst, 0);
        mMiddle.transform.localPosition = new Vector3(0, diskY - adjst, 0);
        mBottom.transform.localPosition = new Vector3(0, driverY - adjst, 0);
    }

    /// <summary>
    /// Builds each part from the configuration's part id with its own variant, puts it on the
    /// offscreen layer under the holder, and activates it according to its render flag. The
    /// stacking and title text need all three parts in place.
    /// </summary>
    void LoadBladeConfiguration()
    {
        BladePartId id = mBladeConfiguration.Layer.GetBladePartId();
        id.VariantId = mBladeConfiguration.TopVariant;
        // The top made for the name in Update is replaced here.
        Destroy(mTop.gameObject);
        mTop    = BladeManager.Instance.GetBladeTopObj   (id).GetComponent<BladeLayer>();
        Utility.SetLayer(mTop.transform, mLayerId);
        mTop.transform.parent = mHolder;
        mTop.gameObject.SetActive(mRenderTop);

        id = mBladeConfiguration.Disk.GetBladePartId();
        id.VariantId = mBladeConfiguration.MiddleVariant;
        mMiddle = BladeManager.Instance.GetBladeMiddleObj(id).GetComponent<BladeDisk>();
        Utility.SetLayer(mMiddle.transform, mLayerId);
        mMiddle.transform.parent = mHolder;
        mMiddle.gameObject.SetActive(mRenderMiddle);

        id = mBladeConfiguration.Driver.GetBladePartId();
        id.VariantId = mBladeConfiguration.BottomVariant;
        mBottom = BladeManager.Instance.GetBladeBottomObj(id).GetComponent<BladeDriver>();
        Utility.SetLayer(mBottom.transform, mLayerId);
        mBottom.transform.parent = mHolder;
        mBottom.gameObject.SetActive(mRenderBottom);

        AddWholeBlade();

        fullText.text = mBladeConfiguration.ProjectNumItemName;
        topText.text = mTop.PartName.ToUpper();
    }

    /// <summary>
    /// Forces every pixel's alpha to 1 so the saved PNG is opaque.
    /// </summary>
    void DeAlpha(Texture2D texture)
    {
        Color[] colors = texture.GetPixels();
        for (int i=0; i<colors.Length; ++i)
            colors[i] = new Color(colors[i].r, colors[i].g, colors[i].b, 1);
        texture.SetPixels(colors);

    }

    void SaveTexture(string name)
    {
        // Ids outside 0 to 999 are not saved, which keeps the D3 prefix exactly three digits; for
        // example, 7 becomes 007.
        if ((mBladeConfiguration.Id < 0) || (mBladeConfiguration.Id >= 1000))
            return;
        // Spaces are removed from each name. The middle and bottom use their alias name when it is
        // not null.
        string filename = mBladeConfiguration.Id.ToString("D3") + "_"
            + mTop.PartName.Replace(" ", string.Empty) + "_"
            + (mMiddle.AliasName ?? mMiddle.PartName).Replace(" ", string.Empty) + "_"
            + (mBottom.AliasName ?? mBottom.PartName).Replace(" ", string.Empty);

        RenderTexture.active = mRenderTexture;
        byte[] bytes = null;

        // With only the top rendered, just the upper 1024 rows hold shots, so the 1536x1024 half
        // texture reads from y 1024. Otherwise the whole 1536x2048 target is read.
        if (!(mRenderMiddle || mRenderBottom))
        {
            mDestHalfTexture.ReadPixels(new Rect(0, 1024, 1536, 1024), 0, 0);
            DeAlpha(mDestHalfTexture);
            bytes = mDestHalfTexture.EncodeToPNG();
        }
        else
        {
            mDestTexture.ReadPixels(new Rect(0, 0, 1536, 2048), 0, 0);
            DeAlpha(mDestTexture);
            bytes = mDestTexture.EncodeToPNG();
        }
        
        StringBuilder path = new StringBuilder(1024);
        path.Length = 0;
        path.Append(Application.persistentDataPath);
        path.Append("/");
        path.Append("BladeRenders");
        if (!System.IO.Directory.Exists(path.ToString()))
            System.IO.Directory.CreateDirectory(path.ToString());

        path.Append("/");
        path.Append(filename);   
        path.Append(".png");

        File.WriteAllBytes(path.ToString(), bytes);

        Debug.Log("Render sheet saved to: " + path.ToString());

        // The closeup is written to a BladeRenders/Closeup subfolder under the same file name,
        // through a renderer instance that is cleared and destroyed right afterwards.
        if (closeupResolution > 0)
        {
            GameObject render = GameObject.Instantiate(Resources.Load<GameObject>("Utils/BladeUIRenderer"));
            BladeUIRenderer renderer = render.GetComponent<BladeUIRenderer>();

            path.Length = 0;
            path.Append(Application.persistentDataPath);
            path.Append("/");
            path.Append("BladeRenders/Closeup");
            if (!System.IO.Directory.Exists(path.ToString()))
                System.IO.Directory.CreateDirectory(path.ToString());

            path.Append("/");
            path.Append(filename);
            path.Append(".png");
            renderer.RenderBladeConfig(mBladeConfiguration, path.ToString(), closeupResolution);
            renderer.Clear();
            DestroyImmediate(renderer.gameObject);
        }
    }
}
