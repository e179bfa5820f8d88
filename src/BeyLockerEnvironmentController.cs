/*
 * Tints the locker environment to match a chosen color and animates the hex grid's falloff.
 * SetColor derives glow and environment colors by fixing the HSL luminosity, applies them to the
 * environment, glow particles, glow materials and hex grid, and starts a falloff tween from -7 to
 * 5 over 0.75 seconds. Update writes the tween value to the grid material each frame and, once it
 * completes, writes its end value and drops the tween.
 */
using UnityEngine;

public class BeyLockerEnvironmentController : MonoBehaviour
{
	public ParticleSystem Glow1;
	public ParticleSystem Glow2;
	public MeshRenderer[] GlowMeshes;
	public MeshRenderer EnvironmentMesh;
	public MeshRenderer HexGridMesh;
	
	private BasicTween hexFalloffTween;
	private Color glowColor;
	private Color environmentColor;
	private bool isContest;
	
	
	public void Init()
	{
	}
	
	public void Update()
	{
		if(hexFalloffTween != null)
		{
			HexGridMesh.material.SetFloat("_Falloff", hexFalloffTween.value);
			
			hexFalloffTween.Update();
			
			if(hexFalloffTween.IsComplete)
			{
				HexGridMesh.material.SetFloat("_Falloff", hexFalloffTween.to);
				hexFalloffTween = null;
			}
		}
	}
	
	public void SetColor(Color color, Color contestColor)
	{
		glowColor = GetOffsetColor(color, .5, true);
		environmentColor = GetOffsetColor(color, .3);
		
		// A black contest color counts as none; any other contest color sets the glow and a darker
		// environment tint.
		if(contestColor != Color.black)
		{
			glowColor = contestColor;
			environmentColor = GetOffsetColor(contestColor, .3);
		}
		
		EnvironmentMesh.material.SetColor("_MainColor", environmentColor);
		
		//Only way to change the color of the glow particle
		Glow1.gameObject.SetActive(false);
		Glow2.gameObject.SetActive(false);
		
		Glow1.startColor = GetOffsetColor(color, .5, true);
		Glow2.startColor = GetOffsetColor(color, .5, true);
		
		Glow1.gameObject.SetActive(true);
		Glow2.gameObject.SetActive(true);
		
		// Only materials whose name contains Glow receive the glow color.
		for(int i = 0; i < GlowMeshes.Length; ++i)
		{
			foreach(Material mat in GlowMeshes[i].materials)
			{
				if( mat.name.Contains("Glow") )
					mat.color = glowColor;
			}
		}
		
		hexFalloffTween = new BasicTween( -7f, 5f, .75f, Ease.QuartEaseInOut, 0f );
		
		HexGridMesh.material.SetColor("_Color", glowColor);
		HexGridMesh.material.SetFloat("_Falloff",  hexFalloffTween.from);
		
		isContest = !isContest;
	}
	
	/// <summary>
	/// Keeps the hue, forces luminosity to the given value and, when asked, raises any non-zero
	/// saturation to full; a gray input stays gray because zero saturation is left unchanged.
	/// </summary>
	public Color GetOffsetColor(Color color, double luminosity, bool boostSaturation = false)
	{
		HSLColor hslColor = new HSLColor(color);
		hslColor.Luminosity = luminosity;
		
		if(boostSaturation && hslColor.Saturation > 0)
		{	
			hslColor.Saturation = 1;
		}
		
		return hslColor.GetColor();
	}
}
