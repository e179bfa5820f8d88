/*
 * Runs collectible orbs from spawn through collection to absorption into a blade, routing every
 * change through network messages. In single-player or on the server, Update randomly calls
 * CreatePowerUp, which only sends a creation message. The object appears when
 * HandleCreatePowerUpMessage pops a pooled PowerUp onto the active list in the Spawning state. A
 * tap sends a collection message, and HandleCollectPowerUpMessage switches the matching Active
 * power-up to Tracking toward the collector. UpdatePowerUp drives the states, and a finished
 * power-up passes through the dying list back to the unused pool. Initialize must run first.
 */
using UnityEngine;

public class PowerUpManager
{
	public const float kElasticity = 0.75f;
	public const float kSpawnTime = 1.0f;
	public const float kSpawnScale = 0.5f;
	public const float kTrackingSpeed = 11.0f;
	
	public enum PowerUpType
	{
		AbilityAttack,
		AbilityDefense,
		AbilityStamina,
		SpiritCharge,
		NumEffectIds,
	};
	
	/// <summary>
	/// mETime is reset to 0 each time a state is entered, so each state's timing is measured from
	/// when it began.
	/// </summary>
	public enum PowerUpState
	{
		InActive = 0,
		Spawning = 1,
		Active = 2,
		Tracking = 3,
		Absorbing = 4,
	}

	// primary instance accessor
	static private PowerUpManager s_Instance;
	
	// effect data
	private Effect[] mEffects;
	
	// list data
	private PowerUp mActivePowerUps;
	/// <summary>
	/// Power-ups that UpdatePowerUp reports as done wait here until ReturnPowerUp hands them back
	/// to mUnusedPowerUps.
	/// </summary>
	private PowerUp mDyingPowerUps;
	private PowerUp mUnusedPowerUps;
	
	// prefabs
	private GameObject mPowerUpPrefab;
	
	// unique power up IDs
	private int mNextPowerUpId = 0;

	public static PowerUpManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new PowerUpManager();
			}

			return s_Instance;
		}
	}
	
	public void
	Initialize()
	{
		// prefabs
        mPowerUpPrefab = Resources.Load<GameObject>("VFX/PowerUpPrefab");
        
        // Creation and collection both arrive as messages, so the local spawn and tap paths change
        // power-up state only through these two handlers.
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageManager.MessageType.PowerUpCreation, new CreatePowerUpMessage(), HandleCreatePowerUpMessage, null);
        NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageManager.MessageType.PowerUpCollection, new StateChangeMessage(), HandleCollectPowerUpMessage, null);
        
        InputManager.Instance.AddEventHandler( InputManager.InputEventType.TAPPED, HandleTap );
        
        // preload effects
        mEffects = new Effect[8];
        // Even slots hold the hit and absorb effects, and odd slots hold the looping emitters. By
        // type the looping and hit slots are: attack 1 and 0, spirit 3 and 2, defense 5 and 4,
        // stamina 7 and 6.
        mEffects[0] = Resources.Load<GameObject>("VFX/Emitters/CollectionSpark_Impact").GetComponent<Effect>();
        mEffects[1] = Resources.Load<GameObject>("VFX/Emitters/CollectionsSpark").GetComponent<Effect>();
        mEffects[2] = Resources.Load<GameObject>("VFX/Emitters/CollectionSpark_Impact2").GetComponent<Effect>();
        mEffects[3] = Resources.Load<GameObject>("VFX/Emitters/CollectionsSpark2").GetComponent<Effect>();
        mEffects[4] = Resources.Load<GameObject>("VFX/Emitters/CollectionSpark_Impact_Green").GetComponent<Effect>();
        mEffects[5] = Resources.Load<GameObject>("VFX/Emitters/CollectionsSpark_Green").GetComponent<Effect>();
        mEffects[6] = Resources.Load<GameObject>("VFX/Emitters/CollectionSpark_Impact_Orange").GetComponent<Effect>();
        mEffects[7] = Resources.Load<GameObject>("VFX/Emitters/CollectionsSpark_Orange").GetComponent<Effect>();
	}
	
	public void
	StartUpdate()
	{
	}
	
	public void
	EndUpdate()
	{
	}
	
	public void
	SetInterpolatedPos(float t)
	{
	}
	
	public void
	Update(float dTime)
	{
		// Only single-player or the server spawns power-ups. Other clients receive them through
		// creation messages alone.
		if (NetworkConnectionManager.Instance.IsMultiplayer() == false || NetworkConnectionManager.Instance.IsServer())
		{
	        // are we in the intro state, don't spawn powerups if so
	        if (GameStateManager.Instance.GetCurrentState() as IntroState == null)
	        {
		        // TEMP RANDOM SPAWNING
		        UpdateDebugSpawning();
	        }
        }
        
		PowerUp powerup, prev;
		
		// scan through active powerups and perform ownership and cleanup
		powerup = mActivePowerUps;
		// Removal uses the same head check as the dying list below: prev == powerup means the head
		// itself is being unlinked, so mActivePowerUps must move.
		prev = mActivePowerUps;
		while (powerup != null)
		{
			if (UpdatePowerUp(powerup, dTime) == false)
			{
				// done, move node to dying list
				if (prev == powerup)
				{
					prev = mActivePowerUps = mActivePowerUps.mNext;
					powerup.mNext = mDyingPowerUps;
					mDyingPowerUps = powerup;
					powerup = prev;
				}
				else
				{	
					prev.mNext = powerup.mNext;
					powerup.mNext = mDyingPowerUps;
					mDyingPowerUps = powerup;
					powerup = prev.mNext;
				}
			}
			else
			{
				prev = powerup;
				powerup = powerup.mNext;
			}
		}
		
		// scan through dying powerups, cleanup and return
		powerup = mDyingPowerUps;
		prev = mDyingPowerUps;
		while (powerup != null)
		{
			powerup.mETime += dTime;
			if (powerup.mETime > 0.1f)
			{
				// delay at least long enough for the powerup gameobject to clean up its effect
				//  gameobject
			
				// ready to remove
				if (prev == powerup)
				{
					prev = mDyingPowerUps = mDyingPowerUps.mNext;
					ReturnPowerUp(powerup);
					powerup = prev;
				}
				else
				{	
					// mNext is read before ReturnPowerUp, because ReturnPowerUp overwrites it to
					// link the node into the unused pool.
					prev.mNext = powerup.mNext;
					ReturnPowerUp(powerup);
					powerup = prev.mNext;
				}
			}
			else
			{
				prev = powerup;
				powerup = powerup.mNext;
			}
		}
	}
	
	public void
	Clear()
	{
		// Only the active list goes back to the pool here. Entries already on the dying list stay
		// there.
		while (mActivePowerUps != null)
		{
			PowerUp eff = mActivePowerUps;
			mActivePowerUps = mActivePowerUps.mNext;
			ReturnPowerUp(eff);
		}
	}
	
	public void
	CreatePowerUp(Vector3 pos, Vector3 vel, PowerUpType type, int id)
	{
        NetworkMessageManager.Instance.SendMessage(NetworkMessageManager.MessageType.PowerUpCreation, new CreatePowerUpMessage(pos,vel,type, id),true);        
	}
	
    void
    HandleTap( Vector2 pos )
    {
    	// raycast into space
    	Ray ray = Camera.main.ScreenPointToRay( new Vector3( pos.x, pos.y, 0.0f ) );

    	// check collection of power supply    	
    	PowerUp powerup = mActivePowerUps;
		while (powerup != null)
		{
			if (powerup.mState == PowerUpState.Active)
			{ 
				// The hit test uses a sphere five times the power-up radius, which is 0.625 units
				// for the 0.125 set on creation. Each Active power-up the ray hits gets its own
				// collection message.
				if (Utility.TestRayVsSphere(ray,powerup.mGameObject.transform.position, powerup.mRadius * 5.0f))
				{
        			NetworkMessageManager.Instance.SendMessage(NetworkMessageManager.MessageType.PowerUpCollection, new StateChangeMessage(BladeManager.Instance.GetLocalBlade().Id, powerup.mId),true);        
				}
			}
			
			powerup = powerup.mNext;
		}
    }

    void
    UpdateDebugSpawning()
    {
        // Spawning runs only while both a local and a remote blade exist and both are ACTIVE.
        if (BladeManager.Instance.GetLocalBlade() != null && BladeManager.Instance.GetLocalBlade().GetState() == BeyBlade.BeyBladeState.ACTIVE
        	&& BladeManager.Instance.GetRemoteBlade() != null && BladeManager.Instance.GetRemoteBlade().GetState() == BeyBlade.BeyBladeState.ACTIVE)
        {
	        int numOrbs = 0;
	        int numCharges = 0;
	        PowerUp scan = mActivePowerUps;
	        while (scan != null)
	        {
	        	// Attack, defense and stamina orbs are counted together, and every other type
	        	// counts as a spirit charge.
	        	if (scan.mType == PowerUpType.AbilityAttack ||
	        		scan.mType == PowerUpType.AbilityDefense ||
	        		scan.mType == PowerUpType.AbilityStamina)
	        	{
		        	numOrbs++;
		        }
		        else
		        {
		        	numCharges++;
		        }
		        scan = scan.mNext;
	        }
	        
	        // Random.value above 0.99 is roughly a 1% chance per call. With fewer than two orbs, a
	        // new one therefore appears after about 100 updates on average.
	        if (numOrbs < 2 && Random.value > 0.99f)
	        {
	        	// The spawn point takes a random direction in the XZ plane and scales it onto a
	        	// ring 4.5 to 5.5 units from the origin. It is then lifted 0.15 above the ground
	        	// there, or 0.35 for spirit charges below.
	        	Vector3 p = new Vector3(Random.Range(-1f, 1f), 0.0f, Random.Range(-1f, 1f));
	        	p.Normalize();
	        	p *= Random.Range(4.5f, 5.5f);
        		p.y = ArenaManager.Instance.GetGroundYValueAtLocation(p) + 0.15f;
        		
        		// determine appropriate orb based on local player ability
        		Ability.AbilityType type = BladeManager.Instance.GetLocalBlade().GetBladeType();
        		if (type == Ability.AbilityType.ATTACK)
        		{
        			CreatePowerUp(p, Vector3.zero, PowerUpType.AbilityAttack, mNextPowerUpId++);
        		}
        		else if (type == Ability.AbilityType.DEFEND)
        		{
        			CreatePowerUp(p, Vector3.zero, PowerUpType.AbilityDefense, mNextPowerUpId++);
        		}
        		else
        		{
        			CreatePowerUp(p, Vector3.zero, PowerUpType.AbilityStamina, mNextPowerUpId++);
        		}
	        }
	        
	        if (numCharges == 0 && Random.value > 0.99f)
	        {
	        	Vector3 p = new Vector3(Random.Range(-1f, 1f), 0.0f, Random.Range(-1f, 1f));
	        	p.Normalize();
	        	p *= Random.Range(4.5f, 5.5f);
        		p.y = ArenaManager.Instance.GetGroundYValueAtLocation(p) + 0.35f;
	        	CreatePowerUp(p, Vector3.zero, PowerUpType.SpiritCharge, mNextPowerUpId++);
	        }
        }
    }

    private void
    HandleCreatePowerUpMessage(NetworkMessageBase message)
    {
    	// Without a local blade the message is dropped, because the emitter choice below needs
    	// that blade's type.
    	if (BladeManager.Instance.GetLocalBlade() == null) return;

        CreatePowerUpMessage createMsg = (CreatePowerUpMessage)message;
    
		// get a new powerup
		PowerUp powerup = GetNewPowerUp();
	
		// set parameters
		powerup.mGameObject.transform.position = createMsg.mPos;
		powerup.mGameObject.SetActive(true);
		powerup.mVel = createMsg.mVel;
		powerup.mETime = 0;
		// powerup.mType keeps the type as sent. For ability orbs, only the looping emitter chosen
		// below follows this client's own blade type, while the hit emitters later use
		// powerup.mType.
		powerup.mType = createMsg.mType;
		powerup.mRadius = 0.125f;
		
		if (createMsg.mType != PowerUpType.SpiritCharge)
		{
    		// determine appropriate orb based on local player ability
    		Ability.AbilityType type = BladeManager.Instance.GetLocalBlade().GetBladeType();
    		if (type == Ability.AbilityType.ATTACK)
    		{
    			createMsg.mType = PowerUpType.AbilityAttack;
    		}
    		else if (type == Ability.AbilityType.DEFEND)
    		{
    			createMsg.mType = PowerUpType.AbilityDefense;
    		}
    		else
    		{
    			createMsg.mType = PowerUpType.AbilityStamina;
    		}
    	}

		powerup.mEffect = GetPowerUpEmitter(createMsg.mType, powerup.mGameObject.transform);
		
		// set to spawning state (scales up emitter on spawn)
		powerup.mState = PowerUpState.Spawning;
		powerup.mETime = 0;
		
		// store id
		powerup.mId = createMsg.mId;
		
		// put in active list
		powerup.mNext = mActivePowerUps;
		mActivePowerUps = powerup;
    }

    private void
    HandleCollectPowerUpMessage(NetworkMessageBase message)
    {
    	StateChangeMessage scMsg = (StateChangeMessage)message;
    	
    	// mState is read as the collecting blade's id and mParameter as the power-up id.
    	int id = scMsg.mState;
    	int powerUpId = scMsg.mParameter;
    	
    	PowerUp powerup = mActivePowerUps;
		while (powerup != null)
		{
			// The Active requirement turns a repeated collection for the same id into a no-op once
			// the first one has switched it to Tracking. It also means a power-up still Spawning
			// cannot be collected.
			if (powerup.mId == powerUpId && powerup.mState == PowerUpState.Active)
			{ 
				// track achievement
				if (powerup.mType == PowerUpType.SpiritCharge)
				{
					AchievementManager.Instance.CollectAvatarAttackOrb();
				}
				else
				{
					AchievementManager.Instance.CollectBasicOrb();
				}
		    	
				// change state
				AudioManager.Instance.PlayCue("Audio/Cues/OrbCollect", 0, true);
				powerup.mState = PowerUpState.Tracking;
				powerup.mETime = 0;
				powerup.mTargetId = id;
				
				// play the power up destroy emitter
				GetPowerUpHitEmitter(powerup.mType, powerup.mGameObject.transform);
				return;
			}
			
			powerup = powerup.mNext;
		}
    }

	//
	// internal
	//

	private PowerUp
	GetNewPowerUp()
	{
		PowerUp pEff = null;

		// get from unused list
		if (mUnusedPowerUps != null)
		{
			pEff = mUnusedPowerUps;
			mUnusedPowerUps = mUnusedPowerUps.mNext;
		}
		else
		{
			// create new powerup
			pEff = new PowerUp();

			// attach game object
			pEff.mGameObject = GameObject.Instantiate(mPowerUpPrefab);
		}
		
		return pEff;
	}
	
	private void
	ReturnPowerUp(PowerUp powerup)
	{
		// The effect is released here so that a reused power-up gets a fresh emitter from the
		// creation handler.
		if (powerup.mEffect != null)
		{
			powerup.mEffect.Kill();
			powerup.mEffect = null;
		}
	
		// disable model
		powerup.mGameObject.SetActive(false);
	
		// return to unused list
		powerup.mNext = mUnusedPowerUps;
		mUnusedPowerUps = powerup;
	}
	
	private bool
	UpdatePowerUp(PowerUp powerup, float dTime)
	{
		// mETime is advanced before the switch, so every state's checks include this frame's time.
		powerup.mETime += dTime;
		switch (powerup.mState)
		{
			case PowerUpState.InActive:
				break;
				
			case PowerUpState.Spawning:
				// spawn
				if (powerup.mETime < kSpawnTime)
				{
					// The emitter scale swells along a half sine: 1 at the start, 1 + 0.5 = 1.5 at
					// 0.5 s, and back to 1 at kSpawnTime.
					float scale = powerup.mETime / kSpawnTime;
					powerup.mEffect.SetEmitterScale(1.0f + Mathf.Sin(scale * Mathf.PI) * kSpawnScale);
				}
				else
				{
					powerup.mEffect.SetEmitterScale(1.0f);
					powerup.mETime = 0;
					powerup.mState = PowerUpState.Active;
				}
				break;

			case PowerUpState.Active:
				Vector3 p = powerup.mGameObject.transform.position;

				// motion
				p += powerup.mVel * dTime;

				// bounce
				float grY = ArenaManager.Instance.GetGroundYValueAtLocation(p);
				// A power-up is pushed up and reflected about the ground normal only when it moves
				// down or level and its bottom is below the ground. For example, v - 2(v·n)n turns
				// (0,-2,0) into (0,2,0) on flat ground with n = (0,1,0). Power-ups created with
				// zero velocity stay where they are.
				if ((powerup.mVel.y <= 0.0f)
					&& ((p.y - powerup.mRadius) < grY))
				{
					p.y = grY + powerup.mRadius;
					Vector3 norm = ArenaManager.Instance.GetGroundNormalAtLocation(p);
					powerup.mVel = powerup.mVel - 2.0f * Vector3.Dot(powerup.mVel, norm) * norm;
				}
				
				powerup.mGameObject.transform.position = p;
				break;

			case PowerUpState.Tracking:
				Vector3 pos = powerup.mGameObject.transform.position;

				// motion
				pos += powerup.mVel * dTime;
				
				// preserve ground y
				float grY2 = ArenaManager.Instance.GetGroundYValueAtLocation(pos);
				// While tracking, the power-up is only lifted out of the ground, never bounced.
				if ((pos.y - powerup.mRadius) < grY2)
				{
					pos.y = grY2 + powerup.mRadius;
				}
				
				Vector3 tgVec = Vector3.zero;
				// With no target (mTargetId below 0) tgVec stays zero and normalizes to zero, so
				// the steering below keeps the current heading.
				float tgDist = 999999.9f;
				
				// get target - if valid
				if (powerup.mTargetId >= 0)
				{
					BeyBlade target = BladeManager.Instance.GetBladeById(powerup.mTargetId);
				
					// snap to the target if we've reached it
					tgVec = target.transform.position - pos;
					tgDist = tgVec.magnitude;
					// Contact is when the centres are closer than the two radii combined.
					if (tgDist < (powerup.mRadius + target.ModelComponent.Radius))
					{
						float tmpLen = 1.0f / tgDist;
						tgVec = tgVec * tmpLen;
					
						// tgVec now points from the power-up to the blade, so this places the
						// power-up on the blade's surface on the side it approached from, at its
						// current height.
						Vector3 pl = target.transform.position + tgVec * -target.ModelComponent.Radius;
						pl.y = pos.y;
						pos = pl;
						
						// destroy the power up emitter
						if (powerup.mEffect != null)
						{
							powerup.mEffect.Stop(true);
							powerup.mEffect = null;
						}
						
						// play the power up absorb emitter at the blade rather than at the powerup
						GetPowerUpHitEmitter(powerup.mType, target.CenterInFrontEmitter.transform);
        	
						powerup.mState = PowerUpState.Absorbing;
						powerup.mETime = 0;

						// ability charged notification
						if (powerup.mType == PowerUpType.AbilityAttack ||
				        	powerup.mType == PowerUpType.AbilityDefense ||
				        	powerup.mType == PowerUpType.AbilityStamina)
				        {
							AudioManager.Instance.PlayCue("Audio/Cues/OrbAbsorbBasic", 0, true);
							// Every client plays the sound, but only the client whose local blade
							// is the target grants the boost.
							if (powerup.mTargetId == BladeManager.Instance.GetLocalBlade().Id)
							{
								BladeManager.Instance.GetLocalBlade().Attributes.GiveAbilityBoost();
							}
				        }
				        else if (powerup.mType == PowerUpType.SpiritCharge)
				        {			        
							AudioManager.Instance.PlayCue("Audio/Cues/OrbAbsorbSpirit", 0, true);
				        
				        	// special absorb sound + increases spirit boost amount
							if (powerup.mTargetId == BladeManager.Instance.GetLocalBlade().Id)
							{
								BladeManager.Instance.GetLocalBlade().Attributes.GiveSpiritAbilityBoost();
							}
				        }
					}
				}

				// bend towards target
				float velLen = powerup.mVel.magnitude;
				// A power-up that starts from rest keeps a near-zero velocity here, so the blend
				// below is half the target direction and it heads straight for the blade.
				if (velLen > 0.001f)
				{
					float tmpLen = 1.0f / velLen;
					powerup.mVel = powerup.mVel * tmpLen;
				}
				tgVec.Normalize();
				// Each update turns the heading halfway toward the target before renormalizing.
				powerup.mVel = 0.5f * powerup.mVel + 0.5f * tgVec;
				powerup.mVel.Normalize();

				// scale up velocity
				powerup.mVel *=  Mathf.Clamp(powerup.mETime * kTrackingSpeed, 1.0f, 50.0f);

				// write back pos and set orientation
				powerup.mGameObject.transform.position = pos;
				Quaternion quat = new Quaternion();
				quat.SetLookRotation(powerup.mVel.normalized);
				powerup.mGameObject.transform.rotation = quat;
				break;
				
			case PowerUpState.Absorbing:
				// Absorbing only waits. After more than one second, the power-up is reported done
				// and moves to the dying list.
				if (powerup.mETime > 1.0f)
				{
					return false;
				}
				break;
		}

		return true;
	}

    private Effect
	GetPowerUpEmitter( PowerUpType type, Transform transform )
	{
		switch( type )
		{
			case PowerUpType.AbilityAttack:
		        return(EffectManager.Instance.PlayEffect(mEffects[1],Vector3.zero,Quaternion.identity,transform, null));
			case PowerUpType.AbilityDefense:
		        return(EffectManager.Instance.PlayEffect(mEffects[5],Vector3.zero,Quaternion.identity,transform, null));
			case PowerUpType.AbilityStamina:
		        return(EffectManager.Instance.PlayEffect(mEffects[7],Vector3.zero,Quaternion.identity,transform, null));
			case PowerUpType.SpiritCharge:
		        return(EffectManager.Instance.PlayEffect(mEffects[3],Vector3.zero,Quaternion.identity,transform, null));
		}
		// NumEffectIds, or any value not listed above, gets no emitter.
		return(null);
    }

	private Effect
	GetPowerUpHitEmitter( PowerUpType type, Transform transform )
	{
		switch( type )
		{
			case PowerUpType.AbilityAttack:
		        return(EffectManager.Instance.PlayEffect(mEffects[0],Vector3.zero,Quaternion.identity,transform, null));
			case PowerUpType.AbilityDefense:
		        return(EffectManager.Instance.PlayEffect(mEffects[4],Vector3.zero,Quaternion.identity,transform, null));
			case PowerUpType.AbilityStamina:
		        return(EffectManager.Instance.PlayEffect(mEffects[6],Vector3.zero,Quaternion.identity,transform, null));
			case PowerUpType.SpiritCharge:
		        return(EffectManager.Instance.PlayEffect(mEffects[2],Vector3.zero,Quaternion.identity,transform, null));
		}
		return(null);
    }

	/// <summary>
	/// mRadius defaults to 0.25, but the creation handler sets it to 0.125. An mTargetId of -1
	/// means there is no target to track.
	/// </summary>
	public class PowerUp
	{
		public GameObject mGameObject;
		public Effect mEffect;
		public Vector3 mVel = Vector3.zero;
		public float mRadius = 0.25f;
		public PowerUpType mType;
		public PowerUp mNext;
		public float mETime = 0.0f;
		public int mTargetId = -1;
		public PowerUpState mState;
		public int mId;
	}	
}
