/*
 * Spirit thumbnail effect whose sprite and border can be darkened over a set time. SetId takes the
 * sprite from an Image resource, Initialize restores full brightness, and FadeOut starts the
 * per-frame ramp in OnUpdate.
 */
using UnityEngine;

public class SpiritVs : Effect
{
    public SpriteRenderer spiritImage;
    private SpriteRenderer border;
    private float fadeTime;
    private float fadeProgress;

    public void SetId(string spiritId)
    {
        var image = Resources.Load<UnityEngine.UI.Image>("UI/SpiritThumbs/" + spiritId);
        spiritImage.sprite = image == null ? null : image.sprite;
    }

    public override void Initialize()
    {
        this.fadeTime = 0.0f;
        this.fadeProgress = 0.0f;
        this.border = GetComponent<SpriteRenderer>();
        this.SetAlpha(1.0f);

        base.Initialize();
    }

    public void FadeOut(float time)
    {
        this.fadeTime = time;
    }

    /// <summary>
    /// Scales the colour channels while alpha stays 1, so fading darkens both sprites to black;
    /// border is set only by Initialize.
    /// </summary>
    private void SetAlpha(float value)
    {
        border.color = new Color(value, value, value);
        spiritImage.color = new Color(value, value, value);
    }

    protected override void OnUpdate()
    {
        // With fadeTime 0.5, 0.25 s of progress gives brightness 0.5; a time of zero or less never
        // fades.
        if (fadeTime > 0.0f && fadeProgress < fadeTime)
        {
            fadeProgress += Time.deltaTime;
            SetAlpha(1.0f - Mathf.Clamp01(fadeProgress / fadeTime));
        }
    }
}
