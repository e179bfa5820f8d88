/*
 * Loads the blade part catalogue (layers as tops, disks as middles, drivers as bottoms) from
 * Resources, serves part lookups and menu cycling over it, and tracks the local and remote
 * BeyBlade in play. Initialize must run before anything else: it fills the per-slot definition
 * arrays, keeps the enabled configurations and registers the CREATE_BLADE network handler, and
 * every lookup indexes those arrays directly. The prev/next methods walk a slot's definitions with
 * wrap-around and filter by unlock state, while GetRandomBlade draws eligible parts by rejection
 * sampling. The nested BladeStats sums level-weighted part stats for one combination and
 * classifies it, reading configurations back through the singleton. The per-frame methods forward
 * to whichever of the two blade slots are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BladeManager
{
    /// <summary>
    /// Identifies which slot a stat source belongs to; only TOP, MIDDLE and BOTTOM get a nonzero
    /// multiplier in StatSource.GetMultiplier, so stats tagged WHOLE or ARENA add nothing to
    /// BladeStats totals.
    /// </summary>
    public enum BladePartType
    {
        TOP = 0,
        MIDDLE = 1,
        BOTTOM = 2,
        WHOLE = 3,
        ARENA = 4
    }

    /// <summary>
    /// Snapshot of one part's six stat values plus the slot it came from, so BladeStats can later
    /// rescale each contribution by that slot's level without reading the part again.
    /// </summary>
    private class StatSource
    {
        public float Attack;
        public float Defense;
        public float Stamina;
        public float Weight;
        public float Agility;
        public float Burst;
        public BladePartType Type;

        public StatSource(BladePart part, BladePartType type)
        {
            Attack = part.Attack;
            Defense = part.Defense;
            Stamina = part.Stamina;
            Weight = part.Weight;
            Agility = part.Agility;
            Burst = part.Burst;
            Type = type;
        }

        /// <summary>
        /// Same copy as the BladePart overload, used for a switch component on a part; the switch
        /// is tagged with its host part's slot, so it is scaled by the host's level.
        /// </summary>
        public StatSource(BladePartSwitch part, BladePartType type)
        {
            Attack = part.Attack;
            Defense = part.Defense;
            Stamina = part.Stamina;
            Weight = part.Weight;
            Agility = part.Agility;
            Burst = part.Burst;
            Type = type;
        }

        /// <summary>
        /// Returns 0.1 times the level bonus of this source's slot; for example a TOP source with
        /// Attack 30 and a level bonus of 2 for topLevel adds 30 × 0.2 = 6 to the attack total.
        /// </summary>
        public float GetMultiplier(int topLevel, int middleLevel, int bottomLevel)
        {
            switch (Type)
            {
                case BladePartType.TOP:
                    return 0.1f * PlayerSaveDataManager.GetLevelBonus(topLevel);
                case BladePartType.MIDDLE:
                    return 0.1f * PlayerSaveDataManager.GetLevelBonus(middleLevel);
                case BladePartType.BOTTOM:
                    return 0.1f * PlayerSaveDataManager.GetLevelBonus(bottomLevel);
            }

            // WHOLE and ARENA sources fall through here, so their stats are multiplied by zero.
            return 0;
        }
    }

    /// <summary>
    /// Aggregated stats for one top/middle/bottom combination. SetStats must be called before the
    /// public fields, GetBladeType or the Get* methods give meaningful values, since they all read
    /// the part references and source list it builds.
    /// </summary>
    public class BladeStats
    {
        public float Attack;
        public float Defense;
        public float Stamina;
        public float Weight;
        public float Agility;
        public float Burst;
        private BladePart mTop;
        private BladePart mMiddle;
        private BladePart mBottom;
        /// <summary>
        /// Rebuilt on every SetStats call; holds one entry per non-null part plus one for each part
        /// whose requested switch index is in range, in top, middle, bottom order.
        /// </summary>
        private List<StatSource> mStatSources = new List<StatSource>();

        /// <summary>
        /// Convenience overload that requests switch index 0 on every part, so any part carrying at
        /// least one BladePartSwitch component gets its first switch's stats added.
        /// </summary>
        public void SetStats(BladePart top, BladePart middle, BladePart bottom)
        {
            SetStats(top, middle, bottom, 0, 0, 0);
        }

        /// <summary>
        /// Adds the stats of the switchIndex-th BladePartSwitch component on the part, counted in
        /// GetComponents order.
        /// </summary>
        private void AddSwitch(BladePart part, int switchIndex, BladePartType type)
        {
            var switches = part.GetComponents<BladePartSwitch>();
            // An out-of-range index, including a negative one or any index on a part without
            // switches, adds nothing instead of throwing.
            if (switchIndex < 0 || switchIndex >= switches.Length)
            {
                return;
            }

            mStatSources.Add(new StatSource(switches[switchIndex], type));
        }

        /// <summary>
        /// Records the three parts, builds the source list and sums each stat as value × multiplier
        /// over all sources, using each present part's own level for its slot. A null part leaves
        /// its slot out entirely, and GetMatchingConfiguration then returns null because it needs
        /// all three.
        /// </summary>
        public void SetStats(BladePart top, BladePart middle, BladePart bottom, 
            int topSwitch, int middleSwitch, int bottomSwitch)
        {
            // Clearing first keeps sources from a previous combination from leaking into this one.
            mStatSources.Clear();

            // Level 1 is the default for a slot whose part is missing; it has no effect there
            // because no source carries that slot's type.
            int topLevel = 1;
            int middleLevel = 1;
            int bottomLevel = 1;

            mTop = top;
            mMiddle = middle;
            mBottom = bottom;
            if (top != null)
            {
                mStatSources.Add(new StatSource(top, BladePartType.TOP));
                // A stored level of 0 is treated as level 1, so a part that was never levelled
                // still gets the level-1 bonus.
                topLevel = (mTop.Level == 0) ? 1 : mTop.Level;

                // The switch is added after its base part, so both share the TOP slot and the same
                // topLevel multiplier.
                AddSwitch(top, topSwitch, BladePartType.TOP);
            }


            if (middle != null)
            {
                mStatSources.Add(new StatSource(middle, BladePartType.MIDDLE));
                middleLevel = (mMiddle.Level == 0) ? 1 : mMiddle.Level;

                AddSwitch(middle, middleSwitch, BladePartType.MIDDLE);
            }

            if (bottom != null)
            {
                mStatSources.Add(new StatSource(bottom, BladePartType.BOTTOM));
                bottomLevel = (mBottom.Level == 0) ? 1 : mBottom.Level;

                AddSwitch(bottom, bottomSwitch, BladePartType.BOTTOM);
            }

            // Each total is a weighted sum; e.g. a top with Attack 10 and a middle with Attack 20,
            // both at level 1 with level-1 bonus b, give 0.1·b·10 + 0.1·b·20 = 3b.
            Attack = mStatSources.Sum(s =>
            {
                return s.Attack * s.GetMultiplier(topLevel, middleLevel, bottomLevel);
            });
            Defense = mStatSources.Sum(s => s.Defense * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
            Stamina = mStatSources.Sum(s => s.Stamina * s.GetMultiplier(topLevel, middleLevel, bottomLevel));

            Weight = mStatSources.Sum(s => s.Weight * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
            Agility = mStatSources.Sum(s => s.Agility * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
            Burst = mStatSources.Sum(s => s.Burst * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
        }


        /// <summary>
        /// The Get* methods recompute one total from the stored sources with caller-supplied
        /// levels, letting a caller preview stats at other levels; the public fields stay
        /// unchanged.
        /// </summary>
        public float GetAttack(int topLevel, int middleLevel, int bottomLevel)
        {
            return mStatSources.Sum(s => s.Attack * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
        }

        public float GetDefense(int topLevel, int middleLevel, int bottomLevel)
        {
            return mStatSources.Sum(s => s.Defense * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
        }

        public float GetStamina(int topLevel, int middleLevel, int bottomLevel)
        {
            return mStatSources.Sum(s => s.Stamina * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
        }

        public float GetWeight(int topLevel, int middleLevel, int bottomLevel)
        {
            return mStatSources.Sum(s => s.Weight * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
        }

        public float GetAgility(int topLevel, int middleLevel, int bottomLevel)
        {
            return mStatSources.Sum(s => s.Agility * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
        }

        public float GetBurst(int topLevel, int middleLevel, int bottomLevel)
        {
            return mStatSources.Sum(s => s.Burst * s.GetMultiplier(topLevel, middleLevel, bottomLevel));
        }

        /// <summary>
        /// A matching configuration's OverrideBladeType wins when it is not NONE; otherwise the
        /// blade is typed by which stat leads the other two by a combined margin over 0.2, tested
        /// in the order attack, defense, stamina.
        /// </summary>
        public Ability.AbilityType GetBladeType()
        {
            var matchingConfig = GetMatchingConfiguration();
            if (matchingConfig != null && matchingConfig.OverrideBladeType != Ability.AbilityType.NONE)
            {
                return matchingConfig.OverrideBladeType;
            }

            // Attack leads when 2·Attack − Defense − Stamina > 0.2; e.g. Attack 3, Defense 2,
            // Stamina 1 gives 6 − 2 − 1 = 3, so ATTACK. Because attack is tested first, it also
            // wins when two tests would pass, as with Attack 3, Defense 3, Stamina 0.
            float diff = Attack - Defense + (Attack - Stamina);
            if (diff > 0.2f)
            {
                return Ability.AbilityType.ATTACK;
            }

            diff = Defense - Attack + (Defense - Stamina);
            if (diff > 0.2f)
            {
                return Ability.AbilityType.DEFEND;
            }

            diff = Stamina - Attack + (Stamina - Defense);
            if (diff > 0.2f)
            {
                return Ability.AbilityType.STAMINA;
            }

            // Reached when no stat leads by more than 0.2; e.g. equal Attack, Defense and Stamina
            // make every difference 0.
            return Ability.AbilityType.BALANCED;
        }

        /// <summary>
        /// Finds the first enabled configuration whose three parts share ObjectNames with the
        /// stored top, middle and bottom; variants are not compared. It reads the singleton's
        /// configuration array, so BladeManager.Initialize must have run.
        /// </summary>
        public BladeConfiguration GetMatchingConfiguration()
        {
            // Returns null when any slot is empty.
            if (mTop != null && mMiddle != null && mBottom != null)
            {
                BladeConfiguration[] configs = BladeManager.Instance.GetBladeConfigurations();
                for (int i = 0; i < configs.Length; ++i)
                {
                    // Only ObjectNames are compared, so if two configurations list the same three
                    // parts, the earlier one in the array is always the match.
                    if (mTop.GetBladePartId().ObjectName == configs[i].GetTopPartId().ObjectName &&
                        mMiddle.GetBladePartId().ObjectName == configs[i].GetMiddlePartId().ObjectName &&
                        mBottom.GetBladePartId().ObjectName == configs[i].GetBottomPartId().ObjectName)
                    {
                        return configs[i];
                    }
                }
            }

            return null;
        }
    }


    /// <summary>
    /// Parent for every part object handed out by the Get*Obj methods and for objects given back
    /// through ReturnBladeObj; created in Initialize.
    /// </summary>
    private GameObject mBladeManagerRootObj;
    /// <summary>
    /// Prefab instantiated by CreateBeyBlade; it must carry a BeyBlade component.
    /// </summary>
    private GameObject mBeyBladeHolder;
    /// <summary>
    /// The two blades in play; the per-frame and clear methods skip whichever slot is null.
    /// </summary>
    BeyBlade mLocalBlade;
    BeyBlade mRemoteBlade;

    /// <summary>
    /// Holds only configurations flagged IsEnabled at load time, in Resources.LoadAll order.
    /// </summary>
    BladeConfiguration[] mConfigurations;

    /// <summary>
    /// Enabled part definitions per slot, sorted with RipFire false before true and then by
    /// PartName descending. They stay null when a slot has no enabled parts, and the lookup methods
    /// below index them without null checks.
    /// </summary>
    private BladePartDef[] mTopDefs = null;
    private BladePartDef[] mMiddleDefs = null;
    private BladePartDef[] mBottomDefs = null;

    /// <summary>
    /// Subset of mMiddleDefs whose disk has RipFire set; it shares the same BladePartDef objects as
    /// the full array.
    /// </summary>
    private BladePartDef[] mMiddleDefsRipFire = null;
    private BladePartDef[] mMiddleDefsNonRipFire = null;

    /// <summary>
    /// Enabled drivers split by RipFire; GetRandomBlade picks from the half that matches the chosen
    /// middle.
    /// </summary>
    private BladePartDef[] mBottomDefsRipFire = null;
    private BladePartDef[] mBottomDefsNonRipFire = null;

    /// <summary>
    /// Sized to the number of loaded assets of each kind, disabled ones included, so a length can
    /// exceed the matching definition array.
    /// </summary>
    private GameObject[] mTopObjs = null;
    private GameObject[] mMiddleObjs = null;
    private GameObject[] mBottomObjs = null;

    private static BladeManager s_Instance = null;
    /// <summary>
    /// Created lazily on first access; the instance is a plain object, so no assets load until
    /// Initialize is called on it.
    /// </summary>
    public static BladeManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BladeManager();
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Loads all part assets, builds the per-slot definition arrays, keeps the enabled
    /// configurations and registers the CREATE_BLADE handler. Every method that touches the
    /// definition or configuration arrays depends on this having run.
    /// </summary>
    public void Initialize()
    {
        // Each call creates a new scene GameObject named BladeManager to act as the parent for
        // part objects.
        mBladeManagerRootObj = new GameObject("BladeManager");

        mBeyBladeHolder = Resources.Load<GameObject>("BladeParts/BeyBladeHolder");

        // Non-RipFire layers sort first (false orders before true), and within each group part
        // names run in descending order; this is the cycling order that GetPrevTop and GetNextTop
        // walk.
        var tops = Resources.LoadAll<BladeLayer>("BladeParts/Layers").OrderBy(p => p.RipFire).ThenByDescending(p => p.PartName).ToArray();

        if (tops != null)
        {
            List<BladePartDef> topDefs = new List<BladePartDef>();
            for (int i = 0; i < tops.Length; ++i)
            {
                // Disabled layers are skipped, so they never enter mTopDefs and cannot be selected
                // or looked up.
                if (!tops[i].IsEnabled)
                    continue;

                BladePartDef topDef = new BladePartDef(tops[i]);
                topDefs.Add(topDef);

                // Each BladeVariant component on the asset contributes its Id as a variant, in
                // component order, so variant index 0 is the first component's Id.
                var variants = tops[i].GetComponents<BladeVariant>();
                if (variants != null && variants.Length > 0)
                {
                    for (int j = 0; j < variants.Length; ++j)
                    {
                        topDef.AddVariant(variants[j].Id);
                    }
                }
                else
                {
                    // A part without BladeVariant components still gets one variant, id 0, so
                    // every definition has an entry for the index-0 lookups used throughout.
                    topDef.AddVariant(0);
                }
            }

            // Left null when every layer is disabled.
            if (topDefs.Count > 0)
            {
                mTopDefs = topDefs.ToArray();
            }

            mTopObjs = new GameObject[tops.Length];
        }


        var disks = Resources.LoadAll<BladeDisk>("BladeParts/Disks").OrderBy(p => p.RipFire).ThenByDescending(p => p.PartName).ToArray();

        if (disks != null)
        {
            List<BladePartDef> middleDefs = new List<BladePartDef>();
            List<BladePartDef> middleDefsRipFire = new List<BladePartDef>();
            List<BladePartDef> middleDefsNonRipFire = new List<BladePartDef>();
            for (int i = 0; i < disks.Length; ++i)
            {
                if (!disks[i].IsEnabled)
                    continue;

                BladePartDef middleDef = new BladePartDef(disks[i]);
                middleDefs.Add(middleDef);
                // A RipFire disk goes into both the full list and the RipFire subset as one shared
                // definition object.
                if (disks[i].RipFire)
                {
                    middleDefsRipFire.Add(middleDef);
                }

                var variants = disks[i].GetComponents<BladeVariant>();
                if (variants != null && variants.Length > 0)
                {
                    for (int j = 0; j < variants.Length; ++j)
                    {
                        middleDef.AddVariant(variants[j].Id);
                    }
                }
                else
                {
                    middleDef.AddVariant(0);
                }
            }

            if (middleDefs.Count > 0)
            {
                mMiddleDefs = middleDefs.ToArray();
            }

            if (middleDefsRipFire.Count > 0)
            {
                mMiddleDefsRipFire = middleDefsRipFire.ToArray();
            }

            if (middleDefsNonRipFire.Count > 0)
            {
                mMiddleDefsNonRipFire = middleDefsNonRipFire.ToArray();
            }

            mMiddleObjs = new GameObject[disks.Length];
        }

        var drivers = Resources.LoadAll<BladeDriver>("BladeParts/Drivers").OrderBy(p => p.RipFire).ThenByDescending(p => p.PartName).ToArray();

        if (drivers != null)
        {
            List<BladePartDef> bottomDefs = new List<BladePartDef>();
            List<BladePartDef> bottomDefsRipFire = new List<BladePartDef>();
            List<BladePartDef> bottomDefsNonRipFire = new List<BladePartDef>();
            for (int i = 0; i < drivers.Length; ++i)
            {
                if (!drivers[i].IsEnabled)
                    continue;

                BladePartDef bottomDef = new BladePartDef(drivers[i]);
                bottomDefs.Add(bottomDef);

                // Each enabled driver lands in exactly one of the two RipFire subsets as well as
                // in the full list.
                if (drivers[i].RipFire)
                {
                    bottomDefsRipFire.Add(bottomDef);
                }
                else
                {
                    bottomDefsNonRipFire.Add(bottomDef);
                }



                var variants = drivers[i].GetComponents<BladeVariant>();
                if (variants != null && variants.Length > 0)
                {
                    for (int j = 0; j < variants.Length; ++j)
                    {
                        bottomDef.AddVariant(variants[j].Id);
                    }
                }
                else
                {
                    bottomDef.AddVariant(0);
                }
            }

            if (bottomDefs.Count > 0)
            {
                mBottomDefs = bottomDefs.ToArray();
            }

            if (bottomDefsRipFire.Count > 0)
            {
                mBottomDefsRipFire = bottomDefsRipFire.ToArray();
            }

            if (bottomDefsNonRipFire.Count > 0)
            {
                mBottomDefsNonRipFire = bottomDefsNonRipFire.ToArray();
            }

            mBottomObjs = new GameObject[drivers.Length];
        }

        // Two passes over the loaded configurations: the first counts enabled entries so the array
        // can be sized exactly, and the second copies them in load order.
        int numEnabledConfigs = 0;
        BladeConfiguration[] tempConfigurations = Resources.LoadAll<BladeConfiguration>("BladeParts/Configurations");
        for (int i = 0; i < tempConfigurations.Length; ++i)
        {
            if (tempConfigurations[i].IsEnabled)
            {
                ++numEnabledConfigs;
            }
        }

        mConfigurations = new BladeConfiguration[numEnabledConfigs];
        numEnabledConfigs = 0;
        for (int i = 0; i < tempConfigurations.Length; ++i)
        {
            if (tempConfigurations[i].IsEnabled)
            {
                mConfigurations[numEnabledConfigs] = tempConfigurations[i];
                // The layer, disk and driver referenced by each enabled configuration are
                // initialized here, so every enabled configuration needs all three references set.
                mConfigurations[numEnabledConfigs].Layer.Initialize();
                mConfigurations[numEnabledConfigs].Disk.Initialize();
                mConfigurations[numEnabledConfigs].Driver.Initialize();
                ++numEnabledConfigs;
            }
        }

        // Incoming CREATE_BLADE messages are decoded into a CreateBladeMessage and passed to
        // HandleCreateBladeMessage.
        NetworkMessageManager.Instance.RegisterMessageHandler((byte)NetworkMessageIDs.ID.CREATE_BLADE,
            new CreateBladeMessage(), HandleCreateBladeMessage);
    }

    /// <summary>
    /// Lazy iterator: nothing is read until enumeration, which then yields the Id of each enabled
    /// configuration flagged IsRC, in array order.
    /// </summary>
    public IEnumerable<int> GetRCCodes()
    {
        foreach(var config in mConfigurations)
        {
            if (config.IsRC)
            {
                yield return config.Id;
            }
        }
    }

    /// <summary>
    /// StartUpdate, EndUpdate, SetInterpolatedPos and Update each forward the call to the local
    /// blade first and then the remote one, skipping an empty slot.
    /// </summary>
    public void StartUpdate()
    {
        if (mLocalBlade != null)
        {
            mLocalBlade.StartUpdate();
        }

        if (mRemoteBlade != null)
        {
            mRemoteBlade.StartUpdate();
        }
    }

    public void EndUpdate()
    {
        if (mLocalBlade != null)
        {
            mLocalBlade.EndUpdate();
        }

        if (mRemoteBlade != null)
        {
            mRemoteBlade.EndUpdate();
        }
    }

    public void SetInterpolatedPos(float t)
    {
        if (mLocalBlade != null)
        {
            mLocalBlade.SetInterpolatedPos(t);
        }

        if (mRemoteBlade != null)
        {
            mRemoteBlade.SetInterpolatedPos(t);
        }
    }

    public void Update(float dTime)
    {
        if (mLocalBlade != null)
        {
            mLocalBlade.DoUpdate(dTime);
        }

        if (mRemoteBlade != null)
        {
            mRemoteBlade.DoUpdate(dTime);
        }
    }

    /// <summary>
    /// For each occupied slot, the blade's own Destroy runs before its GameObject is destroyed, and
    /// the slot is then cleared so later per-frame calls skip it.
    /// </summary>
    public void ClearBlades()
    {
        if (mLocalBlade != null)
        {
            mLocalBlade.Destroy();
            DestroyBeyBlade(mLocalBlade);
            mLocalBlade = null;
        }

        if (mRemoteBlade != null)
        {
            mRemoteBlade.Destroy();
            DestroyBeyBlade(mRemoteBlade);
            mRemoteBlade = null;
        }
    }

    /// <summary>
    /// Instantiates the holder prefab, initializes its BeyBlade with the given id, locality and
    /// parts, and leaves it INACTIVE. The blade is not put into the local or remote slot; callers
    /// do that with SetLocalBlade or SetRemoteBlade.
    /// </summary>
    public BeyBlade CreateBeyBlade(int id, bool isLocal, BladeDescription description)
    {
        var beyBladeObj = GameObject.Instantiate(mBeyBladeHolder);
        var beyBlade = beyBladeObj.GetComponent<BeyBlade>();
        beyBlade.Initialize(id, isLocal, description);
        beyBlade.SetState(BeyBlade.BeyBladeState.INACTIVE);

        return beyBlade;
    }

    /// <summary>
    /// DestroyImmediate removes the object at once rather than at the end of the frame.
    /// </summary>
    public void DestroyBeyBlade(BeyBlade blade)
    {
        GameObject.DestroyImmediate(blade.gameObject);
    }

    public void SetLocalBlade(BeyBlade blade)
    {
        mLocalBlade = blade;
    }

    public BeyBlade GetLocalBlade()
    {
        return mLocalBlade;
    }

    public void SetRemoteBlade(BeyBlade blade)
    {
        mRemoteBlade = blade;
    }
    public BeyBlade GetRemoteBlade()
    {
        return mRemoteBlade;
    }
    /// <summary>
    /// Any argument other than the local blade, including null or an unrelated blade, yields the
    /// local blade.
    /// </summary>
    public BeyBlade GetOtherBlade(BeyBlade blade)
    {
        if (blade == mLocalBlade)
        {
            return mRemoteBlade;
        }
        else
        {
            return mLocalBlade;
        }
    }

    /// <summary>
    /// Returns the remote blade for any id that is not the local blade's, without checking the
    /// remote blade's id; the local slot must be filled.
    /// </summary>
    public BeyBlade GetBladeById(int id)
    {
        if (mLocalBlade.Id == id)
        {
            return mLocalBlade;
        }

        return mRemoteBlade;
    }

    /// <summary>
    /// Returns the internal array itself, so changes to its elements affect later lookups.
    /// </summary>
    public BladeConfiguration[] GetBladeConfigurations()
    {
        return mConfigurations;
    }

    // Layers

    public int GetNumBladeTops()
    {
        return mTopDefs.Length;
    }

    /// <summary>
    /// Walks mTopDefs backwards from the entry named like id, wrapping from index 0 to the end, and
    /// returns the first acceptable part. With allBlades true, contest and RC layers are skipped
    /// and variant 0 is returned when time content is unlocked, the layer is not time-locked, or
    /// any of its variants is unlocked. With allBlades false, the first unlocked variant of a layer
    /// is returned.
    /// </summary>
    public BladePartId GetPrevTop(BladePartId id, bool allBlades)
    {
        for (int i = 0; i < mTopDefs.Length; ++i)
        {
            if (mTopDefs[i].ObjectName == id.ObjectName)
            {
                // Example with four defs and the current one at index 0: the walk visits 3, 2 and
                // 1, then stops on returning to 0.
                int prevIndex = i - 1;
                if (prevIndex < 0)
                {
                    prevIndex = mTopDefs.Length - 1;
                }

                // The loop ends after one full lap back to the start, so the current layer itself
                // is never returned by the walk.
                while (prevIndex != i)
                {
                    if (allBlades)
                    {
						BladePartDef blade = mTopDefs[prevIndex];
						BladePart bladePart = blade.Part;
						BladePartId partId = blade.GetPartIdWithVariantIndex(0);

						bool timeLocked = bladePart.TimeLocked;
						// When the save data reports time content unlocked, per-part time locks
						// are ignored.
						bool lockTL = !PlayerSaveDataManager.Instance.TimeUnlocked;

						if (!bladePart.ContestPart && !bladePart.RC)
						{
							if (!lockTL)
							{
								return partId;
							}

							if (!timeLocked)
							{
								return partId;
							}
							else 
							{
								// A time-locked layer is still offered if the player has any of
								// its variants unlocked, but variant 0 is returned even when a
								// different variant is the unlocked one.
								bool variantUnlocked = false;
								for (int j = 0; j < blade.NumVariants; ++j)
								{
									var variantId = blade.GetPartIdWithVariantIndex(j);
									if (PlayerSaveDataManager.Instance.IsPartUnlocked(variantId))
									{
										variantUnlocked = true;
									}
								}

								if (variantUnlocked)
								{
									return partId;
								}
							}
						}
                    }
                    else
                    {

                        // Returns the first unlocked variant in index order rather than variant 0;
                        // contest and RC layers are not excluded on this path.
                        for (int j = 0, len = mTopDefs[prevIndex].NumVariants; j < len; ++j)
                        {
                            if (PlayerSaveDataManager.Instance.IsPartUnlocked(mTopDefs[prevIndex].GetPartIdWithVariantIndex(j)))
                            {
                                    return mTopDefs[prevIndex].GetPartIdWithVariantIndex(j);
                            }
                        }


                    }

                    prevIndex--;
                    if (prevIndex < 0)
                    {
                        prevIndex = mTopDefs.Length - 1;
                    }
                }
            }
        }

        // Reached when id names no enabled layer or when the lap found no other acceptable layer;
        // the first layer's variant 0 is returned.
        return mTopDefs[0].GetPartIdWithVariantIndex(0);
    }

    /// <summary>
    /// Mirror of GetPrevTop walking forward and wrapping from the last index to 0, with the same
    /// acceptance rules and the same first-layer result on failure.
    /// </summary>
    public BladePartId GetNextTop(BladePartId id, bool allBlades)
    {
        for (int i = 0; i < mTopDefs.Length; ++i)
        {
            if (mTopDefs[i].ObjectName == id.ObjectName)
            {
                int nextIndex = i + 1;
                if (nextIndex >= mTopDefs.Length)
                {
                    nextIndex = 0;
                }

                while (nextIndex != i)
                {

                    if (allBlades)
                    {
						BladePartDef blade = mTopDefs[nextIndex];
						BladePart bladePart = blade.Part;
						BladePartId partId = blade.GetPartIdWithVariantIndex(0);

						bool timeLocked = bladePart.TimeLocked;
						bool lockTL = !PlayerSaveDataManager.Instance.TimeUnlocked;

						if (!bladePart.ContestPart && !bladePart.RC)
						{
							if (!lockTL)
							{
								return partId;
							}

							if (!timeLocked)
							{
								return partId;
							}
							else
							{
								bool variantUnlocked = false;
								for (int j = 0; j < blade.NumVariants; ++j)
								{
									var variantId = blade.GetPartIdWithVariantIndex(j);
									if (PlayerSaveDataManager.Instance.IsPartUnlocked(variantId))
									{
										variantUnlocked = true;
									}
								}

								if (variantUnlocked)
								{
									return partId;
								}
							}
						}
                    }
                    else
                    {

                        for (int j = 0, len = mTopDefs[nextIndex].NumVariants; j < len; ++j)
                        {
                            if (PlayerSaveDataManager.Instance.IsPartUnlocked(mTopDefs[nextIndex].GetPartIdWithVariantIndex(j)))
                            {
                                    return mTopDefs[nextIndex].GetPartIdWithVariantIndex(j);
                            }
                        }


                    }

                    nextIndex++;
                    

                    if (nextIndex >= mTopDefs.Length)
                    {
                        nextIndex = 0;
                    }


                }
            }
        }

        return mTopDefs[0].GetPartIdWithVariantIndex(0);
    }

    /// <summary>
    /// Falls back to the first layer when no enabled layer has id's ObjectName; only the name is
    /// compared, not the variant.
    /// </summary>
    public BladeLayer GetBladeTop(BladePartId id)
    {
        for (int i = 0; i < mTopDefs.Length; ++i)
        {
            if (mTopDefs[i].ObjectName == id.ObjectName)
            {
                return mTopDefs[i].Part as BladeLayer;
            }
        }

        return mTopDefs[0].Part as BladeLayer;
    }

    /// <summary>
    /// The index must lie in 0..GetNumBladeTops()-1; no range check is made.
    /// </summary>
    public BladeLayer GetBladeTop(int index)
    {
        return mTopDefs[index].Part as BladeLayer;
    }

    public BladePartDef GetBladeTopDef(int index)
    {
        return mTopDefs[index];
    }

    /// <summary>
    /// Creates a fresh copy of the matching layer, names it after id.ObjectName, initializes it
    /// before applying id's variant, parents it under the manager root and activates it. Because
    /// GetBladeTop falls back to the first layer, an unknown id yields a copy of that layer named
    /// after the unknown id.
    /// </summary>
    public GameObject GetBladeTopObj(BladePartId id)
    {
        var obj = GameObject.Instantiate(GetBladeTop(id)).gameObject;
        obj.name = id.ObjectName;
        var bladePart = obj.GetComponent<BladePart>();
        bladePart.Initialize();
        bladePart.SetVariant(id.VariantId);
        obj.transform.parent = mBladeManagerRootObj.transform;
        obj.SetActive(true);

        return obj;
    }

    // Middles

    public int GetNumBladeMiddles()
    {
        return mMiddleDefs.Length;
    }

    /// <summary>
    /// Random.Range with float bounds includes both ends, so ATTACK, DEFEND and STAMINA each cover
    /// a quarter of the range and BALANCED takes the rest, including an exact 1.0.
    /// </summary>
    public Ability.AbilityType GetRandomAbilityType()
    {

        float rand = UnityEngine.Random.Range(0.0f, 1.0f);

        if(rand >= 0.0f && rand < 0.25f)
        {
            return Ability.AbilityType.ATTACK;
        }
       
        if (rand >= 0.25f && rand < 0.5f)
        {
            return Ability.AbilityType.DEFEND;
        }

        if (rand >= 0.5f && rand < 0.75f)
        {
            return Ability.AbilityType.STAMINA;
        }

        return Ability.AbilityType.BALANCED;
    }
    /// <summary>
    /// True only when all three slot ObjectNames are equal; variants and other configuration fields
    /// are not compared.
    /// </summary>
    public bool DoBladeConfigsMatch(BladeConfiguration config1, BladeConfiguration config2)
    {
        bool result = true;
        if(config1.GetTopPartId().ObjectName != config2.GetTopPartId().ObjectName)
        {
            result = false;
        }
        if (config1.GetMiddlePartId().ObjectName != config2.GetMiddlePartId().ObjectName)
        {
            result = false;
        }
        if (config1.GetBottomPartId().ObjectName != config2.GetBottomPartId().ObjectName)
        {
            result = false;
        }

        return result;

    }
    /// <summary>
    /// Same backward wrap-around walk as GetPrevTop, but in both modes disks whose RipFire flag
    /// differs from ripFire, or that are placeholders, are stepped over. In the allBlades false
    /// mode contest disks are also skipped. When no other disk qualifies, or id names no enabled
    /// disk, id is returned unchanged.
    /// </summary>
    public BladePartId GetPrevMiddle(BladePartId id, bool allBlades, bool ripFire = false)
    {
        for (int i = 0; i < mMiddleDefs.Length; ++i)
        {
            if (mMiddleDefs[i].ObjectName == id.ObjectName)
            {
                int prevIndex = i - 1;
                if (prevIndex < 0)
                {
                    prevIndex = mMiddleDefs.Length - 1;
                }

                while (prevIndex != i)
                {
                    if (allBlades)
                    {
						// A skipped disk moves and wraps the index here because the continue
						// bypasses the shared decrement at the bottom of the loop; if that lands
						// back on the start, the loop condition ends the lap.
						if (mMiddleDefs[prevIndex].Part.RipFire != ripFire || mMiddleDefs[prevIndex].Part.IsPlaceholder)
						{
							prevIndex--;
							if (prevIndex < 0)
							{
								prevIndex = mMiddleDefs.Length - 1;
							}
							continue;
						}

						BladePartDef blade = mMiddleDefs[prevIndex];
						BladePart bladePart = blade.Part;
						BladePartId partId = blade.GetPartIdWithVariantIndex(0);

                        bool timeLocked = bladePart.TimeLocked;
                        bool lockTL = !PlayerSaveDataManager.Instance.TimeUnlocked;

                        if (!bladePart.ContestPart && !bladePart.RC)
                        {
                            if (!lockTL)
                            {
                                return partId;
                            }

                            if (!timeLocked)
                            {
                                return partId;
                            }
                            else
                            {
                                bool variantUnlocked = false;
                                for (int j = 0; j < blade.NumVariants; ++j)
                                {
                                    var variantId = blade.GetPartIdWithVariantIndex(j);
                                    if (PlayerSaveDataManager.Instance.IsPartUnlocked(variantId))
                                    {
                                        variantUnlocked = true;
                                    }
                                }
                                if (variantUnlocked)
                                {
                                    return partId;
                                }
                            }
                        }
                    }
                    else
                    {
						if (mMiddleDefs[prevIndex].Part.RipFire != ripFire || mMiddleDefs[prevIndex].Part.IsPlaceholder)
						{
							prevIndex--;
							if (prevIndex < 0)
							{
								prevIndex = mMiddleDefs.Length - 1;
							}
							continue;
						}

						// Only ContestPart is filtered on this path; RC disks stay selectable
						// through their unlocked variants.
						if (!mMiddleDefs[prevIndex].Part.ContestPart)
						{
                            for (int j = 0, len = mMiddleDefs[prevIndex].NumVariants; j < len; ++j)
                            {
                                if (PlayerSaveDataManager.Instance.IsPartUnlocked(mMiddleDefs[prevIndex].GetPartIdWithVariantIndex(j)))
                                {
                                    return mMiddleDefs[prevIndex].GetPartIdWithVariantIndex(j);
                                }
                            }
                        }


                    }

					prevIndex--;
                    if (prevIndex < 0)
                    {
                        prevIndex = mMiddleDefs.Length - 1;
                    }
                }
            }
        }

        // Unlike the top walk, failure hands back the caller's id rather than a default part.
        return id;
    }

    /// <summary>
    /// Forward counterpart of GetPrevMiddle with the same filters and the same unchanged-id result
    /// on failure.
    /// </summary>
    public BladePartId GetNextMiddle(BladePartId id, bool allBlades, bool ripFire = false)
    {
        for (int i = 0; i < mMiddleDefs.Length; ++i)
        {
            if (mMiddleDefs[i].ObjectName == id.ObjectName)
            {
                int nextIndex = i + 1;
                if (nextIndex >= mMiddleDefs.Length)
                {
                    nextIndex = 0;
                }

                while (nextIndex != i)
                {
                    
                    if (allBlades)
                    {
						if (mMiddleDefs[nextIndex].Part.RipFire != ripFire || mMiddleDefs[nextIndex].Part.IsPlaceholder)
						{
							nextIndex++;
							if (nextIndex >= mMiddleDefs.Length)
							{
								nextIndex = 0;
							}
							continue;
						}

						BladePartDef blade = mMiddleDefs[nextIndex];
						BladePart bladePart = blade.Part;
						BladePartId partId = blade.GetPartIdWithVariantIndex(0);

						bool timeLocked = bladePart.TimeLocked;
                        bool lockTL = !PlayerSaveDataManager.Instance.TimeUnlocked;

                        if (!bladePart.ContestPart && !bladePart.RC)
                        {
                            if (!lockTL)
                            {
                                return partId;
                            }

                            if (!timeLocked)
                            {
                                return partId;
                            }
                            else
                            {
                                bool variantUnlocked = false;
                                for (int j = 0; j < blade.NumVariants; ++j)
                                {
                                    var variantId = blade.GetPartIdWithVariantIndex(j);
                                    if (PlayerSaveDataManager.Instance.IsPartUnlocked(variantId))
                                    {
                                        variantUnlocked = true;
                                    }
                                }
                                if (variantUnlocked)
                                {
                                    return partId;
                                }
                            }
                        }
                    }
                    else
                    {
						if (mMiddleDefs[nextIndex].Part.RipFire != ripFire || mMiddleDefs[nextIndex].Part.IsPlaceholder)
						{
							nextIndex++;
							if (nextIndex >= mMiddleDefs.Length)
							{
								nextIndex = 0;
							}
							continue;
						}

						if (!mMiddleDefs[nextIndex].Part.ContestPart)
						{
                            for (int j = 0, len = mMiddleDefs[nextIndex].NumVariants; j < len; ++j)
                            {
                                if (PlayerSaveDataManager.Instance.IsPartUnlocked(mMiddleDefs[nextIndex].GetPartIdWithVariantIndex(j)))
                                {
                                    return mMiddleDefs[nextIndex].GetPartIdWithVariantIndex(j);
                                }
                            }
                        }


                    }

					nextIndex++;
                    if (nextIndex >= mMiddleDefs.Length)
                    {
                        nextIndex = 0;
                    }
                }
            }
        }

        return id;
    }

    /// <summary>
    /// Falls back to the first enabled disk when the name is not found.
    /// </summary>
    public BladeDisk GetBladeMiddle(BladePartId id)
    {
        for (int i = 0; i < mMiddleDefs.Length; ++i)
        {
            if (mMiddleDefs[i].ObjectName == id.ObjectName)
            {
                return mMiddleDefs[i].Part as BladeDisk;
            }
        }

        return mMiddleDefs[0].Part as BladeDisk;
    }

    public BladeDisk GetBladeMiddle(int index)
    {
        return mMiddleDefs[index].Part as BladeDisk;
    }

    public BladePartDef GetBladeMiddleDef(int index)
    {
        return mMiddleDefs[index];
    }

    /// <summary>
    /// Same instantiation steps as GetBladeTopObj, applied to a disk.
    /// </summary>
    public GameObject GetBladeMiddleObj(BladePartId id)
    {
        var obj = GameObject.Instantiate(GetBladeMiddle(id)).gameObject;
        obj.name = id.ObjectName;
        var bladePart = obj.GetComponent<BladePart>();
        bladePart.Initialize();
        bladePart.SetVariant(id.VariantId);
        obj.transform.parent = mBladeManagerRootObj.transform;
        obj.SetActive(true);

        return obj;
    }

    // Bottoms

    public int GetNumBladeBottoms()
    {
        return mBottomDefs.Length;
    }

    /// <summary>
    /// Backward walk over drivers using the top-walk rules when allBlades is true; otherwise
    /// contest drivers are skipped and the first unlocked variant is returned. No RipFire or
    /// placeholder filtering happens here, and on failure id comes back unchanged.
    /// </summary>
    public BladePartId GetPrevBottom(BladePartId id, bool allBlades)
    {
        for (int i = 0; i < mBottomDefs.Length; ++i)
        {
            if (mBottomDefs[i].ObjectName == id.ObjectName)
            {
                int prevIndex = i - 1;
                if (prevIndex < 0)
                {
                    prevIndex = mBottomDefs.Length - 1;
                }

                while (prevIndex != i)
                {
                    if (allBlades)
                    {
						BladePartDef blade = mBottomDefs[prevIndex];
						BladePart bladePart = blade.Part;
						BladePartId partId = blade.GetPartIdWithVariantIndex(0);

						bool timeLocked = bladePart.TimeLocked;
						bool lockTL = !PlayerSaveDataManager.Instance.TimeUnlocked;

						if (!bladePart.ContestPart && !bladePart.RC)
						{
							if (!lockTL)
							{
								return partId;
							}

							if (!timeLocked)
							{
								return partId;
							}
							else 
							{
								bool variantUnlocked = false;
								for (int j = 0; j < blade.NumVariants; ++j)
								{
									var variantId = blade.GetPartIdWithVariantIndex(j);
									if (PlayerSaveDataManager.Instance.IsPartUnlocked(variantId))
									{
										variantUnlocked = true;
									}
								}

								if (variantUnlocked)
								{
									return partId;
								}
							}
						}
                    }
                    else if (!mBottomDefs[prevIndex].Part.ContestPart)
                    {
                        // Contest drivers never reach this loop; RC drivers can, through an
                        // unlocked variant.
                        for (int j = 0, len = mBottomDefs[prevIndex].NumVariants; j < len; ++j)
                        {
                            if (PlayerSaveDataManager.Instance.IsPartUnlocked(mBottomDefs[prevIndex].GetPartIdWithVariantIndex(j)))
                            {
                                return mBottomDefs[prevIndex].GetPartIdWithVariantIndex(j);
                            }
                        }
                    }

                    prevIndex--;
                    if (prevIndex < 0)
                    {
                        prevIndex = mBottomDefs.Length - 1;
                    }
                }
            }
        }

        return id;
    }

    /// <summary>
    /// Forward counterpart of GetPrevBottom with the same filters and the same result on failure.
    /// </summary>
    public BladePartId GetNextBottom(BladePartId id, bool allBlades)
    {
        for (int i = 0; i < mBottomDefs.Length; ++i)
        {
            if (mBottomDefs[i].ObjectName == id.ObjectName)
            {
                int nextIndex = i + 1;
                if (nextIndex >= mBottomDefs.Length)
                {
                    nextIndex = 0;
                }

                while (nextIndex != i)
                {
                    if (allBlades)
                    {
						BladePartDef blade = mBottomDefs[nextIndex];
						BladePart bladePart = blade.Part;
						BladePartId partId = blade.GetPartIdWithVariantIndex(0);

						bool timeLocked = bladePart.TimeLocked;
						bool lockTL = !PlayerSaveDataManager.Instance.TimeUnlocked;

						if (!bladePart.ContestPart && !bladePart.RC)
						{
							if (!lockTL)
							{
								return partId;
							}

							if (!timeLocked)
							{
								return partId;
							}
							else 
							{
								bool variantUnlocked = false;
								for (int j = 0; j < blade.NumVariants; ++j)
								{
									var variantId = blade.GetPartIdWithVariantIndex(j);
									if (PlayerSaveDataManager.Instance.IsPartUnlocked(variantId))
									{
										variantUnlocked = true;
									}
								}

								if (variantUnlocked)
								{
									return partId;
								}
							}
						}
                    }
                    else if (!mBottomDefs[nextIndex].Part.ContestPart)
                    {
                        for (int j = 0, len = mBottomDefs[nextIndex].NumVariants; j < len; ++j)
                        {
                            if (PlayerSaveDataManager.Instance.IsPartUnlocked(mBottomDefs[nextIndex].GetPartIdWithVariantIndex(j)))
                            {
                                return mBottomDefs[nextIndex].GetPartIdWithVariantIndex(j);
                            }
                        }
                    }

                    nextIndex++;
                    if (nextIndex >= mBottomDefs.Length)
                    {
                        nextIndex = 0;
                    }
                }
            }
        }

        return id;
    }

    /// <summary>
    /// Falls back to the first enabled driver when the name is not found.
    /// </summary>
    public BladeDriver GetBladeBottom(BladePartId id)
    {
        for (int i = 0; i < mBottomDefs.Length; ++i)
        {
            if (mBottomDefs[i].ObjectName == id.ObjectName)
            {
                return mBottomDefs[i].Part as BladeDriver;
            }
        }

        return mBottomDefs[0].Part as BladeDriver;
    }

    public BladeDriver GetBladeBottom(int index)
    {
        return mBottomDefs[index].Part as BladeDriver;
    }

    public BladePartDef GetBladeBottomDef(int index)
    {
        return mBottomDefs[index];
    }

    /// <summary>
    /// Same instantiation steps as GetBladeTopObj, applied to a driver.
    /// </summary>
    public GameObject GetBladeBottomObj(BladePartId id)
    {
        var obj = GameObject.Instantiate(GetBladeBottom(id)).gameObject;
        obj.name = id.ObjectName;
        var bladePart = obj.GetComponent<BladePart>();
        bladePart.Initialize();
        bladePart.SetVariant(id.VariantId);
        obj.transform.parent = mBladeManagerRootObj.transform;
        obj.SetActive(true);

        return obj;
    }

    /// <summary>
    /// Reparents a part object under the manager root and deactivates it; the object is not
    /// destroyed.
    /// </summary>
    public void ReturnBladeObj(GameObject obj)
    {
        obj.transform.parent = mBladeManagerRootObj.transform;
        obj.SetActive(false);
    }



    /// <summary>
    /// Fills the three ids from a random level-1 blade, each at variant 0.
    /// </summary>
    public void GetRandomParts(ref BladePartId top, ref BladePartId middle, ref BladePartId bottom)
    {
        var description = GetRandomBlade(1);
        top = description.Top;
        middle =description.Middle;
        bottom = description.Bottom;

    }


    /// <summary>
    /// Picks each slot by rejection sampling, drawing random definitions until one is not excluded.
    /// The loops have no other exit, so every slot needs at least one eligible part. All three
    /// parts come back at variant 0 with the given level in each slot.
    /// </summary>
    public BladeDescription GetRandomBlade(int level)
    {
        BladePartDef topPart;
        // Because && binds tighter than ||, the exclusion reads (time content locked and part
        // time-locked) or contest or RC or placeholder.
        do
        {
            topPart = mTopDefs[UnityEngine.Random.Range(0, mTopDefs.Length)];
        }
        while (!PlayerSaveDataManager.Instance.TimeUnlocked && topPart.Part.TimeLocked || topPart.Part.ContestPart || topPart.Part.RC || topPart.Part.IsPlaceholder);

        BladePartDef middlePart;
        // A fused layer takes the disk definition whose ObjectName is Placeholder instead of a
        // random disk; Single throws unless exactly one such definition exists.
        if ((topPart.Part as BladeLayer).FusedLayer)
        {
            middlePart = mMiddleDefs.Where(m => m.ObjectName == "Placeholder").Single();
        }
        else
        {
            do
            {
                middlePart = mMiddleDefs[UnityEngine.Random.Range(0, mMiddleDefs.Length)];
            }
            while (!PlayerSaveDataManager.Instance.TimeUnlocked && middlePart.Part.TimeLocked || middlePart.Part.ContestPart || middlePart.Part.RC || middlePart.Part.IsPlaceholder);
        }

        BladePartDef bottomPart;
        do
        {
            // The driver pool follows the middle's RipFire flag, so a RipFire disk only pairs with
            // a RipFire driver; the matching subset array must have been filled in Initialize.
            if (middlePart.Part.RipFire)
            {
                bottomPart = mBottomDefsRipFire[UnityEngine.Random.Range(0, mBottomDefsRipFire.Length)];
            }
            else
            {
                bottomPart = mBottomDefsNonRipFire[UnityEngine.Random.Range(0, mBottomDefsNonRipFire.Length)];
            }
        }
        while (!PlayerSaveDataManager.Instance.TimeUnlocked && bottomPart.Part.TimeLocked || bottomPart.Part.ContestPart || bottomPart.Part.RC || bottomPart.Part.IsPlaceholder);

        
        return new BladeDescription(topPart.GetPartIdWithVariantIndex(0), middlePart.GetPartIdWithVariantIndex(0),
            bottomPart.GetPartIdWithVariantIndex(0), level, level, level);
    }

    /// <summary>
    /// Linear search over enabled configurations; null when no Id matches.
    /// </summary>
    public BladeConfiguration GetBladeConfiguration(int id)
    {
        for (int i = 0; i < mConfigurations.Length; ++i)
        {
            if (mConfigurations[i].Id == id)
            {
                return mConfigurations[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the disk of the first enabled configuration whose top id equals top's id under
    /// BladePartId's == operator, or null when none does. GetBladeMiddle resolves the
    /// configuration's middle by name and falls back to the first disk.
    /// </summary>
    public BladeDisk GetMiddleThatGoesWithTopConfiguration(BladeLayer top)
    {
        var topPartId = top.GetBladePartId();
        for(int i = 0; i < mConfigurations.Length; ++i)
        {
            if (mConfigurations[i].GetTopPartId() == topPartId)
            {
                return GetBladeMiddle(mConfigurations[i].GetMiddlePartId());
            }
        }

        return null;
    }

    /// <summary>
    /// Same search as GetMiddleThatGoesWithTopConfiguration, returning the configuration's driver
    /// instead.
    /// </summary>
    public BladeDriver GetBottomThatGoesWithTopConfiguration(BladeLayer top)
    {
        var topPartId = top.GetBladePartId();
        for (int i = 0; i < mConfigurations.Length; ++i)
        {
            if (mConfigurations[i].GetTopPartId() == topPartId)
            {
                return GetBladeBottom(mConfigurations[i].GetBottomPartId());
            }
        }

        return null;
    }

    /// <summary>
    /// Instantiates a copy of the whole blade hierarchy, then pairs copied and original BladePart
    /// components by index in GetComponentsInChildren order. Each copy is marked as copied from its
    /// original, initialized and given the original's current variant, in that order. When the
    /// counts differ or there are no parts, the plain instantiated copy is returned without this
    /// setup.
    /// </summary>
    public GameObject CopyBlade(GameObject blade)
    {
        var copyGO = GameObject.Instantiate(blade);
        var copyParts = copyGO.GetComponentsInChildren<BladePart>();
        var origParts = blade.GetComponentsInChildren<BladePart>();
        if (copyParts != null && copyParts.Length > 0 && origParts != null && origParts.Length == copyParts.Length)
        {
            for(int i = 0; i < copyParts.Length; ++i)
            {
                copyParts[i].SetWasCoppied(origParts[i]);
                copyParts[i].Initialize();
                copyParts[i].SetVariant(origParts[i].GetCurrentVariant());
            }
        }

        return copyGO;
    }

    /// <summary>
    /// Maps a layer's ObjectName to its PartName; a miss returns a prefixed message string rather
    /// than null.
    /// </summary>
    public string GetTopPartName(string gameObjectName)
    {
        for (int i = 0; i < mTopDefs.Length; ++i)
        {
            if (mTopDefs[i].ObjectName == gameObjectName)
            {
                return mTopDefs[i].Part.PartName;
            }
            
        }

        return "InvalidPartName: " + gameObjectName;
    }

    /// <summary>
    /// Reverse of GetTopPartName; if several layers share a PartName, the first in sort order wins.
    /// </summary>
    public string GetTopObjectName(string partName)
    {
        for (int i = 0; i < mTopDefs.Length; ++i)
        {
            if (mTopDefs[i].Part.PartName == partName)
            {
                return mTopDefs[i].ObjectName;
            }

        }

        return "InvalidObjectName: " + partName;
    }

    /// <summary>
    /// The middle and bottom name lookups repeat this pattern over their own arrays, each returning
    /// a prefixed message string on a miss.
    /// </summary>
    public string GetMiddlePartName(string gameObjectName)
    {
        for (int i = 0; i < mMiddleDefs.Length; ++i)
        {
            if (mMiddleDefs[i].ObjectName == gameObjectName)
            {
                return mMiddleDefs[i].Part.PartName;
            }

        }

        return "InvalidPartName: " + gameObjectName;
    }

    public string GetMiddleObjectName(string partName)
    {
        for (int i = 0; i < mMiddleDefs.Length; ++i)
        {
            if (mMiddleDefs[i].Part.PartName == partName)
            {
                return mMiddleDefs[i].ObjectName;
            }

        }

        return "InvalidPartName: " + partName;
    }

    public string GetBottomPartName(string gameObjectName)
    {
        for (int i = 0; i < mBottomDefs.Length; ++i)
        {
            if (mBottomDefs[i].ObjectName == gameObjectName)
            {
                return mBottomDefs[i].Part.PartName;
            }

        }

        return "InvalidPartName: " + gameObjectName;
    }

    public string GetBottomObjectName(string partName)
    {
        for (int i = 0; i < mBottomDefs.Length; ++i)
        {
            if (mBottomDefs[i].Part.PartName == partName)
            {
                return mBottomDefs[i].ObjectName;
            }

        }

        return "InvalidPartName: " + partName;
    }

    /// <summary>
    /// Creates the blade described by a CREATE_BLADE message, decides whether it is controlled
    /// here, stores it in the local or remote slot and, on a non-client once both slots are filled,
    /// starts the battle intro.
    /// </summary>
    private void HandleCreateBladeMessage(NetworkMessageBase baseMessage)
    {
        var message = (CreateBladeMessage)baseMessage;
        bool local = true;
        // A blade is remote when it is blade 0 arriving on a client, or blade 1 on a multiplayer
        // server; every other case, including both blades in a non-multiplayer session, is marked
        // local.
        if (message.mBladeId == 0 && NetworkConnectionManager.Instance.IsClient() ||
            message.mBladeId == 1 && NetworkConnectionManager.Instance.IsMultiplayer()&& NetworkConnectionManager.Instance.IsServer())
        {
            local = false;
        }

        var beyBlade = Instance.CreateBeyBlade(message.mBladeId, local,
            new BladeDescription(message.mTopId, message.mMiddleId, message.mBottomId,
            message.mTopLevel, message.mMiddleLevel, message.mBottomLevel));

        // On a client blade 0 goes to the remote slot and any other id to the local slot;
        // elsewhere the mapping is reversed, so blade 0 fills the local slot.
        if (NetworkConnectionManager.Instance.IsClient())
        {
            if (message.mBladeId == 0)
            {
                Instance.SetRemoteBlade(beyBlade);
            }
            else
            {
                Instance.SetLocalBlade(beyBlade);
            }
        }
        else
        {
            if (message.mBladeId == 0)
            {
                Instance.SetLocalBlade(beyBlade);
            }
            else
            {
                Instance.SetRemoteBlade(beyBlade);
            }
        }

        // Only a non-client moves the game on. In multiplayer the state change is sent as a
        // network message carrying the current arena id; otherwise the local state machine
        // switches directly.
        if (Instance.GetLocalBlade() != null && Instance.GetRemoteBlade() != null && !NetworkConnectionManager.Instance.IsClient())
        {
            if (NetworkConnectionManager.Instance.IsMultiplayer())
            {
                NetworkMessageManager.Instance.SendMessage(NetworkMessageIDs.ID.STATE_CHANGE,
                    new StateChangeMessage((byte)BaseState.StateType.BATTLEINTRO,
                    ArenaManager.Instance.GetCurrentArenaId()), true);
            }
            else
            {
                GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLEINTRO);
            }
            
        }
    }



    /// <summary>
    /// Returns the descriptions grouped as attack-leaning, then stamina-leaning, then
    /// defense-leaning, then the rest, keeping input order within each group. A description joins a
    /// group only when that stat is strictly greater than both others, so a tie such as Attack 4,
    /// Defense 4, Stamina 1 lands in the last group. The input list is changed: each entry is set
    /// to null as it is moved.
    /// </summary>
    public List<BladeDescription> SortBladesAccordingToType(List<BladeDescription> descs)
    {
        List<BladeDescription> result = new List<BladeDescription>();

        var attacks = new int[descs.Count];
        var defends = new int[descs.Count];
        var staminas = new int[descs.Count];
        
        // Totals are plain sums of the three parts' stats with no level scaling, stored as ints.
        for (int i = 0; i < descs.Count; ++i)
        {
            var top = GetBladeTop(descs[i].Top);
            var middle = GetBladeMiddle(descs[i].Middle);
            var bottom = GetBladeBottom(descs[i].Bottom);
            attacks[i] = top.Attack + middle.Attack + bottom.Attack;
            defends[i] = top.Defense + middle.Defense + bottom.Defense;
            staminas[i] = top.Stamina + middle.Stamina + bottom.Stamina;
        }

        // Example: Attack 5, Defense 3, Stamina 3 is taken in this pass; nulling the entry stops
        // later passes from adding it again.
        for(int i = 0; i < descs.Count; ++i)
        {
            if (descs[i] != null && attacks[i] > defends[i] && attacks[i] > staminas[i])
            {
                result.Add(descs[i]);
                descs[i] = null;
            }
        }

        for (int i = 0; i < descs.Count; ++i)
        {
            if (descs[i] != null && staminas[i] > attacks[i] && staminas[i] > defends[i])
            {
                result.Add(descs[i]);
                descs[i] = null;
            }
        }

        for (int i = 0; i < descs.Count; ++i)
        {
            if (descs[i] != null && defends[i] > attacks[i] && defends[i] > staminas[i])
            {
                result.Add(descs[i]);
                descs[i] = null;
            }
        }

        // Entries still non-null had no strictly leading stat and are appended last.
        for (int i = 0; i < descs.Count; ++i)
        {
            if (descs[i] != null)
            {
                result.Add(descs[i]);
                descs[i] = null;
            }
        }

        return result;
    }
}
