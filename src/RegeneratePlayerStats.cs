/*
 * Regenerates energy, confidence and boyfriend happiness over real time, including time that
 * passes while the game is closed. Each stat is a RegeneratedStat that pays one fixed delta every
 * N minutes, and N is scaled by a modifier that boyfriend and consumable boosts lower. Awake
 * builds the three regenerators. Start restores their next due times from the profile and turns
 * any overdue time into a backlog held in initialDelta. Update pays that backlog once PlayerStats
 * or BFManager is found, then pays new units as they fall due. Save, hooked to
 * Profile.onAboutToSave, writes the due times and boost state back in the format that Start and
 * the constructor parse.
 */
using UnityEngine;
using System;
using System.Globalization;

// Keeps track of our player stats.  If the game gets closed it will regenerate those stats
// based on how long the game has been closed.
[AddComponentMenu("Scripts/Player/Regenerate Player Stats")]
public class RegeneratePlayerStats : MonoBehaviour
{
    /// <summary>
    /// Schedules one stat: mNextUpdate is the moment the next unit is due, and each interval lasts
    /// mMinutesPerUnit times mModifier minutes.
    /// </summary>
    public class RegeneratedStat
    {
        private float mDeltaPerUnit = 1.0f;
        private float mMinutesPerUnit = 1.0f;
        /// <summary>
        /// Starts at 1.0; a boyfriend boost takes off 0.10 and a consumable boost takes off 0.50,
        /// so a 5-minute unit takes 4.5 minutes with the first, 2.5 with the second and 2 with
        /// both.
        /// </summary>
        private float mModifier = 1.0f;
        /// <summary>
        /// Backlog of units earned while the game was closed, set by Start and cleared by the owner
        /// once paid.
        /// </summary>
        private float mInitialDelta = 0.0f;
        private DateTime mNextUpdate;

        private bool mBFBoost;
        private bool mConsumableBoost;

        private DateTime mConsumableBoostTimeStamp;

        /// <summary>
        /// Restores boost state from the profile keys that Save writes: the boyfriend flag as
        /// True/False text and the consumable timestamp in dd/MM/yyyy HH:mm:ss. A missing timestamp
        /// becomes one two days old, which leaves the consumable boost off and ready to use again.
        /// </summary>
        public RegeneratedStat(float deltaPerUnit, float minutesPerUnit, string bfBoostName, string consumableBoostName)
        {
            if (Profile.Instance != null)
            {
                string BFBoostStr = Profile.Instance.GetString(bfBoostName);
                string ConsumableBoostTimeStampStr = Profile.Instance.GetString(consumableBoostName);
                
                bool boyfriendBoost = string.IsNullOrEmpty(BFBoostStr) ? false : Boolean.Parse(BFBoostStr);
                DateTime consumableBoostTimeStamp = string.IsNullOrEmpty(ConsumableBoostTimeStampStr) ? 
                    Tools.GetCurrentTime().AddDays(-2) : 
                    DateTime.ParseExact(ConsumableBoostTimeStampStr, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                Initialize(deltaPerUnit, minutesPerUnit, boyfriendBoost, consumableBoostTimeStamp);
            }
            else
            {
                Initialize(deltaPerUnit, minutesPerUnit, false, Tools.GetCurrentTime().AddDays(-2));
                Debug.LogError("NULL Profile.Instance");
            }
        }

        /// <summary>
        /// For stats without boosts; Initialize sets the modifier to 1.0.
        /// </summary>
        public RegeneratedStat(float deltaPerUnit, float minutesPerUnit, float modifier)
        {
            Initialize(deltaPerUnit, minutesPerUnit, false, Tools.GetCurrentTime().AddDays(-2));
        }

        /// <summary>
        /// The modifier changes only when the state changes, so repeated calls with the same value
        /// never stack the 0.10 adjustment.
        /// </summary>
        public void SetBFBoostActive(bool inValue)
        {
            if (inValue && !mBFBoost)
            {
                mBFBoost = true;
                mModifier -= 0.10f;
            }
            else if (!inValue && mBFBoost)
            {
                mBFBoost = false;
                mModifier += 0.10f;
            }
        }

        /// <summary>
        /// Turning the boost on needs more than a full day since the last activation timestamp. On
        /// success the timestamp becomes now, so the boost lasts one day and cannot be restarted
        /// until that day has passed. Turning it off keeps the timestamp, which keeps that one-day
        /// wait in place.
        /// </summary>
        public void SetConsumableBoostActive(bool inValue)
        {
            if (inValue && !mConsumableBoost && Tools.GetCurrentTime().CompareTo(mConsumableBoostTimeStamp.AddDays(1)) > 0)
            {
                mConsumableBoostTimeStamp = Tools.GetCurrentTime();
                mConsumableBoost = true;
                mModifier -= 0.50f;
            }
            else if (!inValue && mConsumableBoost)
            {
                mConsumableBoost = false;
                mModifier += 0.50f;
            }
        }

        /// <summary>
        /// Rebuilds the modifier from 1.0 instead of adjusting the current value, then treats a
        /// consumable timestamp less than one day old as a boost still running.
        /// </summary>
        private void Initialize(float deltaPerUnit, float minutesPerUnit, bool bfBoost, DateTime consumableBoostTimeStamp)
        {
            mDeltaPerUnit = deltaPerUnit;
            mMinutesPerUnit = minutesPerUnit;
            mBFBoost = bfBoost;
            mConsumableBoostTimeStamp = consumableBoostTimeStamp;

            mModifier = 1.0f;
            if (bfBoost)
            {
                mModifier -= 0.10f;
            }

            // check timestamp
            if (Tools.GetCurrentTime().CompareTo(mConsumableBoostTimeStamp.AddDays(1)) < 0)
            {
                mConsumableBoost = true;
                mModifier -= 0.50f;
            }
        }

        // public
        public float modifier { get { return mModifier; } set { mModifier = value; } }
        public bool BFBoost { get { return mBFBoost; } set { mBFBoost = value; } }
        public bool ConsumableBoost { get { return mConsumableBoost; } set { mConsumableBoost = value; } }
        public DateTime ConsumableBoostTimestamp { get { return mConsumableBoostTimeStamp; } set { mConsumableBoostTimeStamp = value; } }

        public float initialDelta { get { return mInitialDelta; } set { mInitialDelta = value; } }
        public DateTime nextUpdate { get { return mNextUpdate; } }

        /// <summary>
        /// Effective interval in minutes. A modifier change does not move an already scheduled
        /// mNextUpdate; it only affects intervals computed afterwards.
        /// </summary>
        private float actualMinutesPerUnit { get { return mMinutesPerUnit * mModifier; } }

        /// <summary>
        /// Takes the saved due time as separate date and time tokens; a missing or unparsable one
        /// starts a fresh full interval from now.
        /// </summary>
        public void Start(string dateString, string timeString)
        {
            if (string.IsNullOrEmpty(dateString) || string.IsNullOrEmpty(timeString))
            {
                mNextUpdate = Tools.GetCurrentTime().AddMinutes(actualMinutesPerUnit);
            }
            else
            {
                try
                {
                    mNextUpdate = DateTime.ParseExact(dateString + " " + timeString, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Bad value?  Reset it.
                    mNextUpdate = Tools.GetCurrentTime().AddMinutes(actualMinutesPerUnit);
                }
            }

            TimeSpan delta = mNextUpdate - Tools.GetCurrentTime();
            // A due time still in the future is kept, so the time left on a unit when the game
            // closed carries over unchanged.
            if (delta.Ticks < 0)
            {
                double totalMinutes = delta.TotalMinutes * -1;
                // Units fell due at the saved time and every unit after it: 11 minutes late at 5
                // minutes per unit gives 3 (at +0, +5 and +10), and the next is due in 4 minutes.
                mInitialDelta = ((int)(totalMinutes / actualMinutesPerUnit) + 1) * mDeltaPerUnit;

                double partialUnitMinutes = totalMinutes % actualMinutesPerUnit;

                mNextUpdate = Tools.GetCurrentTime().AddMinutes(actualMinutesPerUnit - partialUnitMinutes);
            }
        }

        /// <summary>
        /// Pays at most one unit per call, even if several are overdue. It advances mNextUpdate
        /// from the previous due time rather than from now, so the schedule does not drift with
        /// frame timing. delta is 0 when nothing is due.
        /// </summary>
        public void Update(ref float delta)
        {
            delta = 0;
            if ((mNextUpdate - Tools.GetCurrentTime()).Ticks < 0)
            {
                delta = mDeltaPerUnit;
                mNextUpdate = mNextUpdate.AddMinutes(actualMinutesPerUnit);
            }

            // Also ends an expired consumable boost, which adds the 0.50 back to the modifier.
            if (mConsumableBoost)
            {
                if (Tools.GetCurrentTime().CompareTo(mConsumableBoostTimeStamp.AddDays(1)) > 0)
                {
                    SetConsumableBoostActive(false);
                }
            }
        }

        /// <summary>
        /// Minutes needed to regenerate a given amount, returned as a positive number. 10 energy at
        /// 1 per 5 minutes gives 50. 0.5 happiness at -0.01 per 0.4 minutes gives 0.5 / -0.01 * 0.4
        /// = -20, returned as 20. A zero delta per unit returns 0 instead of dividing.
        /// </summary>
        public float GetMinutesToRegenerateRange(float delta)
        {
            float time = 0.0f;
            if (mDeltaPerUnit != 0)
            {
                time = delta / mDeltaPerUnit * actualMinutesPerUnit;
            }
            return Mathf.Abs(time);
        }

        /// <summary>
        /// Restarts a full interval from now, discarding any progress toward the current unit.
        /// </summary>
        public void ResetNextUpdate()
        {
            mNextUpdate = Tools.GetCurrentTime().AddMinutes(actualMinutesPerUnit);
        }
    }

    /// <summary>
    /// Built in Awake rather than serialized, so they are hidden from the Inspector.
    /// </summary>
    [HideInInspector]
    public RegeneratedStat energyRegen;
    [HideInInspector]
    public RegeneratedStat confidenceRegen;
    [HideInInspector]
    public RegeneratedStat boyfriendHappinessRegen;

    /// <summary>
    /// Read once in Awake, so changes made after Awake do not reach the regenerators.
    /// </summary>
    public float minutesPerEnergyUnit = 5.0f;
    public float minutesPerConfidenceUnit = 1.0f;
    public float minutesPerHappiness = 0.4f;
    public int maxMoneyWhileOffline = 1000;

    /// <summary>
    /// Looked up lazily in Update. Unity's null test treats a destroyed PlayerStats as missing, so
    /// it is looked up again after being destroyed.
    /// </summary>
    private PlayerStats stats;
    private BFManager bfManagerRef;

    public static RegeneratePlayerStats sInstance = null;
    public static RegeneratePlayerStats Instance { get { return sInstance; } }

    /// <summary>
    /// Write-only; replaces the regenerator's whole modifier, including any boost reductions
    /// already applied to it.
    /// </summary>
    public float BFEnergyModifier
    {
        set
        {
            if (energyRegen != null)
            {
                energyRegen.modifier = value;
            }
            else
            {
                Debug.LogError("NULL energyRegen.  Check:" + Tools.GetHierarchy(this.gameObject));
            }
        }
    }

    public float BFConfidenceModifier
    {
        set
        {
            if (confidenceRegen != null)
            {
                confidenceRegen.modifier = value;
            }
            else
            {
                Debug.LogError("NULL confidenceRegen.  Check:" + Tools.GetHierarchy(this.gameObject));
            }
        }
    }

    /// <summary>
    /// A second copy removes itself, as a second PlayerStats does, so only the first instance
    /// holds regenerators.
    /// </summary>
    private void Awake()
    {
        // sInstance is assigned in Start, not here, so this check only sees an instance whose
        // Start has already run.
        if (sInstance != null)
        {
            DestroyImmediate(this);
            return;
        }

        energyRegen = new RegeneratedStat(1.0f, minutesPerEnergyUnit, "EnergyBFBoost", "EnergyConsumableBoost");
        confidenceRegen = new RegeneratedStat(1.0f, minutesPerConfidenceUnit, "ConfidenceBFBoost", "ConfidenceConsumableBoost");
        // Happiness goes down: -0.01 every 0.4 minutes is -0.025 a minute, or -1.5 an hour.
        boyfriendHappinessRegen = new RegeneratedStat(-0.01f, minutesPerHappiness, 1.0f);
    }

    // Use this for initialization
    private void Start()
    {
        if (sInstance == null)
        {
            sInstance = this;
        }

        // Unsubscribed in OnDestroy so the profile no longer calls Save on a destroyed component.
        Profile.onAboutToSave += Save;

        string saveString = Profile.Instance.GetString("RegeneratePlayerStats");
        // No saved string means a first run: every stat starts a full interval from now, with no
        // backlog.
        if (saveString == string.Empty)
        {
            energyRegen.Start(null, null);
            confidenceRegen.Start(null, null);
            boyfriendHappinessRegen.Start(null, null);
        }
        else
        {
            // Each saved timestamp has one space between its date and time, so three timestamps
            // split into six tokens: a date/time pair per stat, in the order Save writes them.
            string[] tokens = saveString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (tokens.Length > 5)
            {
                energyRegen.Start(tokens[0], tokens[1]);
                confidenceRegen.Start(tokens[2], tokens[3]);
                boyfriendHappinessRegen.Start(tokens[4], tokens[5]);
            }
        }
    }

    private void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }

        Profile.onAboutToSave -= Save;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!stats)
        {
            stats = PlayerStats.Instance;

            if (stats)
            {
                // The backlog is paid once, on the frame PlayerStats is first found; the int cast
                // drops any fraction, so 3.0 becomes 3.
                if (energyRegen.initialDelta > 0.0f)
                {
                    stats.AddEnergy((int)energyRegen.initialDelta, true);
                    energyRegen.initialDelta = 0.0f;
                }

                if (confidenceRegen.initialDelta > 0.0f)
                {
                    stats.AddConfidence((int)confidenceRegen.initialDelta, true);
                    confidenceRegen.initialDelta = 0.0f;
                }
            }
            else
            {
                Debug.Log("missing PlayerStats.");
            }
        }

        // The happiness backlog is negative, so this tests for non-zero rather than positive.
        // BFManager is looked up here only while that backlog is unpaid.
        if (bfManagerRef == null && boyfriendHappinessRegen.initialDelta != 0.0f)
        {
            bfManagerRef = BFManager.Instance;
            if (bfManagerRef)
            {
                bfManagerRef.AddHappiness(boyfriendHappinessRegen.initialDelta);
                boyfriendHappinessRegen.initialDelta = 0.0f;
            }
        }

        // Happiness ticks whenever BFManager exists, whether or not PlayerStats has been found.
        if (BFManager.Instance)
        {
            float boyfriendDelta = 0;
            boyfriendHappinessRegen.Update(ref boyfriendDelta);
            if (boyfriendDelta != 0.0f)
            {
                BFManager.Instance.AddHappiness(boyfriendDelta);
            }
        }

        // Energy and confidence units wait, unpaid, until PlayerStats exists.
        if (!stats)
        {
            return;
        }

        float energyDelta = 0.0f;
        energyRegen.Update(ref energyDelta);
        if (energyDelta != 0.0f)
        {
            stats.AddEnergy((int)energyDelta, true);
        }

        float confidenceDelta = 0.0f;
        confidenceRegen.Update(ref confidenceDelta);
        if (confidenceDelta != 0.0f)
        {
            stats.AddConfidence((int)confidenceDelta, true);
        }
    }

    /// <summary>
    /// Writes each nextUpdate in the same invariant dd/MM/yyyy HH:mm:ss format that Start parses.
    /// Boost flags and timestamps go under the keys the constructor reads, so a later launch
    /// resumes the same schedule and boosts.
    /// </summary>
    private void Save(Profile pro)
    {
        if (energyRegen != null && confidenceRegen != null && boyfriendHappinessRegen != null)
        {
            string output = energyRegen.nextUpdate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " " +
                confidenceRegen.nextUpdate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " " +
                boyfriendHappinessRegen.nextUpdate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            Profile.Instance.Set("RegeneratePlayerStats", output);

            Profile.Instance.Set("EnergyModifier", energyRegen.modifier.ToString());
            Profile.Instance.Set("EnergyBFBoost", energyRegen.BFBoost.ToString());
            Profile.Instance.Set("EnergyConsumableBoost", energyRegen.ConsumableBoostTimestamp.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));

            Profile.Instance.Set("ConfidenceModifier", confidenceRegen.modifier.ToString());
            Profile.Instance.Set("ConfidenceBFBoost", confidenceRegen.BFBoost.ToString());
            Profile.Instance.Set("ConfidenceConsumableBoost", confidenceRegen.ConsumableBoostTimestamp.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
        }
        else
        {
            Debug.LogError("NULL energyRegen/confidenceRegen/boyfriendHappinessRegen.  Check: " + Tools.GetHierarchy(this.gameObject));
        }
    }
}
