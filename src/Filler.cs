/*
 * Each frame, reads a 0–1 value from the local (Player 1) or remote (Player 2) blade or from match
 * wins. It maps that value into the StartFill–EndFill range, sets the Image fill, and enables the
 * Button only when the fill reaches 1. The animated sources show a trailing bar: lastHitPoints,
 * animationStart, animatedValue and counter hold its state between frames, so each instance should
 * track only one animated source.
 */
using UnityEngine;
using UnityEngine.UI;

public class Filler : MonoBehaviour 
{
	public const float ANIMATION_TIME = 0.4f;
	public const float ANIMATION_DELAY = 0.8f;
	/// <summary>
	/// Equals ANIMATION_DELAY plus ANIMATION_TIME: a drop holds for 0.8 s, then eases out over 0.4
	/// s.
	/// </summary>
	public const float ANIMATION_TOTAL = 1.2f;
	
	public enum FillSource
	{
		Spirit,
		HitPoints,
		Ability1,
		SpiritDamage,
		Win1,
		Win2,
		AnimatedHitPoints,
		AnimatedSpiritDamage,
		AnimatedHitPointIncrease,
		Win3,
		LayerAbility,
		DriverAbility,
		SlingShock,
	}
	
	public int Player = 1;
	public FillSource Source;
	public bool AllOrNothing = false;
	
	public float StartFill = 0f;
	public float EndFill = 1f;
	
	private Image image = null;
	private Button button = null;
	
	private float? lastHitPoints = null;
	private float animationStart = 0;
	private float animatedValue = 0;
	private float counter = 0;
	
	private BeyBlade GetBlade()
	{
		if(Player == 1)
		{
			return BladeManager.Instance.GetLocalBlade();	
		}
		else if (Player == 2)
		{
			return BladeManager.Instance.GetRemoteBlade();
		}
		// Any other Player value yields 0 for every source, the win sources included.
		return null;
	}
	
	private float GetValue()
	{
		var blade = GetBlade();
		if(blade == null)
		{
			return 0f;
		}
		switch(Source)
		{
		case FillSource.Spirit:
			return blade.Attributes.GetSpirit();
		case FillSource.SlingShock:
			return blade.Attributes.GetSlingShock();
		case FillSource.HitPoints:
			return blade.Attributes.GetHitPoints();
		case FillSource.Ability1:
			return blade.Attributes.GetAbilityCharge();
		case FillSource.LayerAbility:
			return blade.Attributes.GetLayerAbilityCharge();
		case FillSource.DriverAbility:
			return blade.Attributes.GetDriverAbilityCharge();
		case FillSource.SpiritDamage:
			return 1f - blade.Attributes.GetSpiritDamage();
			
		case FillSource.Win1:
			return (MatchManager.Instance.GetPlayerWins(Player) > 0)? 1f : 0f;
		case FillSource.Win2:
			return (MatchManager.Instance.GetPlayerWins(Player) > 1)? 1f : 0f;
		case FillSource.Win3:
			return (MatchManager.Instance.GetPlayerWins(Player) > 2)? 1f : 0f;
			
		case FillSource.AnimatedHitPoints:
			float curVal = blade.Attributes.GetHitPoints();
			if (blade.GetState() == BeyBlade.BeyBladeState.DYING)
			{
				curVal = 0;
			}
			// Caps the shown health at 0.865.
			curVal = Mathf.Min(0.865f, curVal);
			if(!lastHitPoints.HasValue)
			{
				animatedValue = curVal;
				animationStart = animatedValue;
				counter = 0;
			}
			else if(curVal < lastHitPoints.Value)
			{
				// A fresh drop starts the trail from the previous value. A drop during a running
				// trail restarts the timer from the value currently shown.
				if(counter <= 0)
				{
					animationStart = lastHitPoints.Value;
					animatedValue = lastHitPoints.Value;
					counter = ANIMATION_TOTAL;
				}
				else
				{
					animationStart = animatedValue;
					counter = ANIMATION_TOTAL;
				}
			}
			else if(curVal >= animatedValue || counter <= 0)
			{
				animatedValue = curVal;
				animationStart = curVal;
				counter = 0;
			}
			else
			{
				counter -= Time.deltaTime;
				if(counter < ANIMATION_TIME)
				{
					// Cubic ease. For example, with counter 0.2 the factor is 0.125, so a trail
					// from 0.8 to 0.4 shows 0.4 + 0.4 × 0.125 = 0.45.
					float timeAlpha = Mathf.Pow(counter / ANIMATION_TIME, 3);
					animatedValue = curVal + (animationStart - curVal) * timeAlpha;
				}
			}
			lastHitPoints = curVal;
			return animatedValue; 
			
		// Mirror of the decrease case: a rise animates upward from the old value with no hold, and
		// a drop snaps at once.
		case FillSource.AnimatedHitPointIncrease:
			curVal = blade.Attributes.GetHitPoints();
			if(!lastHitPoints.HasValue)
			{
				animatedValue = curVal;
				animationStart = animatedValue;
				counter = 0;
			}
			else if(curVal > lastHitPoints.Value)
			{
				if(counter <= 0)
				{
					animationStart = lastHitPoints.Value;
					animatedValue = lastHitPoints.Value;
					counter = ANIMATION_TIME;
				}
				else
				{
					animationStart = animatedValue;
					counter = ANIMATION_TIME;
				}
			}
			else if(curVal <= animatedValue || counter <= 0)
			{
				animatedValue = curVal;
				animationStart = curVal;
				counter = 0;
			}
			else
			{
				counter -= Time.deltaTime;
				float timeAlpha = Mathf.Pow(counter / ANIMATION_TIME, 3);
				animatedValue = curVal + (animationStart - curVal) * timeAlpha;
			}
			lastHitPoints = curVal;
			return animatedValue;
			
		case FillSource.AnimatedSpiritDamage:
			// The same trail logic as AnimatedHitPoints, applied to inverted spirit damage and
			// without the cap.
			curVal = 1f - blade.Attributes.GetSpiritDamage();
			if(!lastHitPoints.HasValue)
			{
				animatedValue = curVal;
				animationStart = animatedValue;
				counter = 0;
			}
			else if(curVal < lastHitPoints.Value)
			{
				if(counter <= 0)
				{
					animationStart = lastHitPoints.Value;
					animatedValue = lastHitPoints.Value;
					counter = ANIMATION_TOTAL;
				}
				else
				{
					animationStart = animatedValue;
					counter = ANIMATION_TOTAL;
				}
			}
			else if(curVal >= animatedValue || counter <= 0)
			{
				animatedValue = curVal;
				animationStart = curVal;
				counter = 0;
			}
			else
			{
				counter -= Time.deltaTime;
				if(counter < ANIMATION_TIME)
				{
					float timeAlpha = Mathf.Pow(counter / ANIMATION_TIME, 3);
					animatedValue = curVal + (animationStart - curVal) * timeAlpha;
				}
			}
			lastHitPoints = curVal;
			return animatedValue;
		}
		return 0;
	}
	
	// Use this for initialization
	void Start () 
	{
		image = GetComponent<Image>();
		button = GetComponent<Button>();
	}

	// Update is called once per frame
	void Update () 
	{
		var rawValue = GetValue();
		// With AllOrNothing, any value short of full shows as empty.
		if(rawValue < 1 && AllOrNothing)
		{
			rawValue = 0;
		}
		// For example, with StartFill 0.2, EndFill 0.8 and raw 0.5, the fill is 0.5.
		var fillValue = StartFill + (EndFill-StartFill) * rawValue;
		if(image)
		{
			image.fillAmount = fillValue;
		}
		if(button)
		{
			button.enabled = fillValue >= 1;
		}
	}
}
