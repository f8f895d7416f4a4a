/*
 * Builds each enemy wave's flags from a point budget, gives every flag a minute and second, and
 * spawns the flags as the game clock ticks. SetStart runs from Start when AutoStart is set. It
 * lets SetEndless swap Waves for random endless picks, records LastWave, then runs CalculateWave
 * and SetWaveTimes on every wave, so consecutive waves get consecutive minutes. With AutoSpawn,
 * CheckSpawn and CheckEnd run every second. CheckSpawn moves the Active mark to the next wave at
 * clock second 1 and spawns the flags due that second. CheckEnd appends a wave each minute in
 * endless mode, or raises victory otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class EnemyWaveManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the instance that woke last is the one other code reaches.
        /// </summary>
        public static EnemyWaveManager Instance;

        /// <summary>
        /// Played in list order: CheckSpawn moves the Active mark one holder further each time the
        /// clock reaches second 1, and in endless mode SetEndless rebuilds the list and CheckEnd
        /// keeps appending to it.
        /// </summary>
        public List<WaveHolder> Waves;

        public bool AutoSpawn = true;
        public bool AutoStart = true;

        public SpawnArea SpawnArea;

        /// <summary>
        /// Gates victory in non-endless play; in endless mode CheckEnd replaces it with each
        /// appended wave.
        /// </summary>
        public WaveHolder LastWave;

        /// <summary>
        /// Copied from the nightmare mode by SetEndless; when no manager or mode exists it keeps
        /// its serialized value.
        /// </summary>
        public bool IsEndless;

        /// <summary>
        /// One slot of the opening endless sequence; SetEndless adds one random holder from each
        /// slot, in slot order.
        /// </summary>
        [Serializable]
        public class WaveHolderChoice
        {
            public List<WaveHolder> Holders = new List<WaveHolder>();
        }
        
        public List<WaveHolderChoice> BaseEndlessWaves = new List<WaveHolderChoice>();
        /// <summary>
        /// Templates for the waves CheckEnd appends each minute; only their Wave is reused, in a
        /// fresh holder.
        /// </summary>
        public List<WaveHolder> EndlessWaves = new List<WaveHolder>();
        
        /// <summary>
        /// Next minute index handed out by SetWaveTimes; it starts at 0 and grows by one per timed
        /// wave, including endless waves added later.
        /// </summary>
        private int waveMinuteCounter;

        public bool OverrideFateLevels;
        public List<int> FateLevelsOverride = new List<int>();
        public double StrengthMultiplier = 1;
        private bool ended;
        private int _lastIndex;

        public EnemyWave ActiveWave => Waves.FirstOrDefault(n => n.Active)?.Wave;
        
        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            if (AutoSpawn)
            {
                ActionsManager.instance.Time.OnSecondTickCallback += CheckSpawn;
                ActionsManager.instance.Time.OnSecondTickCallback += CheckEnd;
            }

            if (AutoStart)
            {
                SetStart();
            }
        }

        /// <summary>
        /// SetEndless must run before LastWave is read, because in endless mode it clears and
        /// refills Waves.
        /// </summary>
        public void SetStart()
        {
            SetEndless();
            
            if (Waves != null && Waves.Count > 0)
            {
                LastWave = Waves.Last();
            }

            WaveSet();
        }

        private void SetEndless()
        {
            if (NightmareModeManager.instance == null)
            {
                return;
            }

            if (NightmareModeManager.instance.Mode == null)
            {
                return;
            }

            IsEndless = NightmareModeManager.instance.Mode.IsEndless;

            if (IsEndless)
            {
                Waves.Clear();
                foreach (var choice in BaseEndlessWaves)
                {
                    var holder = choice.Holders.GetRandomElement();
                    Waves.Add(holder);
                }
            }
        }

        /// <summary>
        /// Every wave is filled before any is timed, and timing goes in list order, so on a first
        /// call wave 0 gets minute 0, wave 1 minute 1, and so on.
        /// </summary>
        private void WaveSet()
        {
            foreach (var w in Waves)
            {
                CalculateWave(w);
                w.FlagsToSpawn.Shuffle();
            }

            foreach (var w in Waves)
            {
                SetWaveTimes(w);
            }
        }

        /// <summary>
        /// Spreads a wave's flags over one minute. Integer division: 12 flags give 60 / 12 = 5
        /// seconds apart, 80 flags give 0 and are raised to 1. A wave with no flags only takes up
        /// its minute.
        /// </summary>
        private void SetWaveTimes(WaveHolder wave)
        {
            var allFlags = wave.FlagsToSpawn.SelectMany(n => n.Flags).ToList();
            allFlags.Shuffle();

            float seconds = allFlags.Count > 0 ? 60 / allFlags.Count : 60;
            if (seconds < 1)
            {
                seconds = 1;
            }

            // Starts at 1 and is advanced before use, so 12 flags (5 s apart) get seconds 6, 11,
            // ..., 56, and the twelfth, at 61, is clamped to 59.
            var currentSecond = 1;
            int counter = 0;
            foreach (var f in allFlags)
            {
                counter++;
                f.Minute = waveMinuteCounter;
                currentSecond = (int)(currentSecond + seconds);

                // With 80 flags at 1 s spacing the k-th flag gets second 1 + k, so flags 58 to 80
                // all share second 59.
                if (currentSecond > 59)
                {
                    currentSecond = 59;
                }

                // SpawnAtOnce replaces the spread with batches by flag count: flags 1 to 9 at
                // second 5, 10 to 19 at 10, 20 to 29 at 20, the rest at 30.
                if (wave.Wave.SpawnAtOnce)
                {
                    if (counter < 10)
                    {
                        currentSecond = 5;
                    }
                    else if (counter < 20)
                    {
                        currentSecond = 10;
                    }
                    else if (counter < 30)
                    {
                        currentSecond = 20;
                    }
                    else
                    {
                        currentSecond = 30;
                    }
                }
                
                f.Second = currentSecond;
            }

            // Incremented even for a wave with no flags, so such a wave still occupies a minute.
            waveMinuteCounter += 1;
        }

        private void OnDestroy()
        {
            if (AutoSpawn)
            {
                ActionsManager.instance.Time.OnSecondTickCallback -= CheckSpawn;
                ActionsManager.instance.Time.OnSecondTickCallback -= CheckEnd;
            }
        }

        private void CheckEnd(int currentsecond)
        {
            // At second 59 each minute an endless run appends and times one new wave, so the list
            // grows by one wave per minute ahead of CheckSpawn's switch at second 1.
            if (IsEndless && currentsecond == 59)
            {
                var template = EndlessWaves.GetRandomElement();
                // The new holder shares the template's Wave and is marked IsEndless, which makes
                // CheckSpawn use the endless boost cards when it starts.
                var newWave = new WaveHolder();
                newWave.Wave = template.Wave;
                newWave.IsEndless = true;
                Waves.Add(newWave);

                CalculateWave(Waves.Last());
                LastWave = Waves.Last();
                LastWave.FlagsToSpawn.Shuffle();
                SetWaveTimes(LastWave);
            }
            else if (!IsEndless)
            {
                // Victory needs the last wave to have spawned every flag and the AI player to own
                // no flags; ended keeps it from firing again.
                if (!ended && LastWave.Finished &&
                    NewBattlefield.Instance.GetAiBattlePlayer().OwnedFlags.Count == 0)
                {
                    ended = true;
                    ActionsManager.instance.Game.CallOnLevelVictory();
                }
            }
        }

        private void CheckSpawn(int second)
        {
            // Reads Clock.Instance.CurrentSecond rather than the tick argument; wave switching
            // happens here once a minute, before this tick's flags are spawned.
            if (Clock.Instance.CurrentSecond == 1)
            {
                var lastW = Waves.FirstOrDefault(n => n.Active);
                var nextValidW = false;
                WaveHolder nextW = null;
                
                // Deactivates the running wave and activates the one after it; when the running
                // wave is the last, nothing is activated and spawning stops.
                if (lastW != null)
                {
                    lastW.Active = false;
                    var index = Waves.IndexOf(lastW);
                    if (index < Waves.Count - 1)
                    {
                        nextValidW = true;
                        nextW = Waves[index + 1];
                        
                        nextW
                            .Active = true;
                    }
                }

                // With no active wave, the first wave starts only if it has not finished, so it is
                // not replayed after the last wave has been deactivated.
                if (lastW == null && !Waves[0].Finished)
                {
                    nextValidW = true;
                    nextW = Waves[0];
                    nextW.Active = true;
                }

                if (nextValidW)
                {
                    // Each card in the mode's EndlessBoostCards is used with argument 1 every time
                    // an IsEndless wave starts.
                    if (nextW.IsEndless)
                    {
                        foreach (var c in NightmareModeManager.instance.Mode.EndlessBoostCards)
                        {
                            c.OnCardUse(1);
                        }
                    }

                    // Both the logs and CallOnWaveSpawned run only when a GameLog exists; boss is
                    // true when any definition in the wave is a boss.
                    if (GameLog.instance != null)
                    {
                        bool boss = false;
                        if (nextW.Wave.Definitions.Any(n => n.IsBoss))
                        {
                            GameLog.instance.AddLog("BossSpawned", GameLog.LogColor.purple, null);
                            boss = true;
                        }
                        ActionsManager.instance.Game.CallOnWaveSpawned(boss);

                        GameLog.instance.AddLog("WaveSpawned", GameLog.LogColor.white, null);
                    }
                    
                    // A WaveSounds effect always plays; a clip from the sound library is added
                    // only when the wave lists AudioClips.
                    SoundManager.Instance.RandomSoundEffect(nextW.Wave.WaveSounds);
                    if (nextW.Wave.AudioClips != null && nextW.Wave.AudioClips.Count > 0)
                    {
                        var clips = SoundManager.Instance.GetLibraryClips(ActiveWave.AudioClips);
                        SoundManager.Instance.RandomSoundEffect(clips);
                    }
                }
            }

            // Runs every tick: spawns the flags of the first active, unfinished wave whose Second
            // equals this tick's second.
            var activeWave = Waves.FirstOrDefault(n => n.Active && !n.Finished);
            if (activeWave != null)
            {
                var EnemiesToSpawn = activeWave.FlagsToSpawn.SelectMany(n => n.Flags).Where(n => n.Second == second)
                    .ToList();

                foreach (var en in EnemiesToSpawn)
                {
                    SpawnFlag(en, activeWave);
                    en.Spawned = true;
                }

                // A wave is Finished once none of its flags is unspawned; a wave with no flags
                // finishes on its first active tick.
                if (activeWave.FlagsToSpawn.SelectMany(n => n.Flags).Where(n => !n.Spawned).ToList().Count == 0)
                {
                    activeWave.Finished = true;
                }
            }
        }

        private void ActivateWave(int minute)
        {

        }

        /// <summary>
        /// Places the flag's unit at a random spawn point, sizes it to SquadSize, and sets
        /// NextSpawn to the current second plus SpawnRate, reset to 0 past 59 (55 + 10 gives 0, not
        /// 5).
        /// </summary>
        private void SpawnFlag(ProtoFlag flag, WaveHolder activeWave)
        {
            SpawnArea.SpawnFlag(flag.Unit, SpawnArea.SpawnPoints.GetRandomElement().transform.position, false, true)
                .SetupUnits(flag.Unit, flag.SquadSize);
            flag.Spawned = true;
            activeWave.NextSpawn = Clock.Instance.CurrentSecond + activeWave.SpawnRate;
            if (activeWave.NextSpawn > 59)
            {
                activeWave.NextSpawn = 0;
            }
        }

        /// <summary>
        /// Spends the wave's Points in rounds of two passes. The first tops up each
        /// OverrideFlagNumbers definition to MinNumberOfFlags regardless of points, so PointsLeft
        /// can go negative. The second gives each definition a 60% chance of one more flag while
        /// PointsLeft is not negative, unless it is at MaxNumberOfFlags under the override. A flag
        /// costs PointsPerUnit times a squad size; the +1 makes Range's exclusive maximum
        /// inclusive, so 2 per unit and squads of 3 to 5 cost 6 to 10.
        /// </summary>
        public void CalculateWave(WaveHolder holder)
        {
            int PointsLeft = holder.Wave.Points;

            int safeCounter = 0;
            // safeCounter rises when a definition is at its maximum flags or a round spends no
            // points, so it ends the loop when no points can be spent.
            while (PointsLeft > 0 && safeCounter < 1000)
            {
                int pointsAtRoundStart = PointsLeft;
                foreach (var d in holder.Wave.Definitions)
                {
                    var unit = d.Enemy;
                    // Looked up once per definition, so when no holder exists each minimum flag
                    // added below gets its own FlagHolder; the counts sum flags over all holders,
                    // so the minimum still holds.
                    var existingHolder = holder.FlagsToSpawn.FirstOrDefault(n => n.Unit == unit);

                    for (int i = 0; i < d.MinNumberOfFlags; i++)
                    {
                        var currentFlags = holder.FlagsToSpawn.SelectMany(n => n.Flags.Where(f => f.Unit == unit)).Count();

                        if (d.OverrideFlagNumbers && d.MinNumberOfFlags > 0 && currentFlags < d.MinNumberOfFlags)
                        {
                            int squadSize = 0;
                            if (d.OverrideSquadSize)
                            {
                                squadSize = UnityEngine.Random.Range(d.MinSquadSizeOverride, d.MaxSquadSizeOverride + 1);
                            }
                            else
                            {
                                squadSize = UnityEngine.Random.Range(unit.MinSquadSize, unit.MaxSquadSize + 1);
                            }
                            
                            PointsLeft -= unit.PointsPerUnit * squadSize;

                            if (existingHolder != null)
                            {
                                existingHolder.Flags.Add(new ProtoFlag() { SquadSize = squadSize, Unit = d.Enemy });
                            }
                            else
                            {
                                var newHolder = new FlagHolder()
                                {
                                    Unit = unit,
                                    Flags = new List<ProtoFlag>()
                                    {
                                        new ProtoFlag()
                                        {
                                            SquadSize = squadSize,
                                            Unit = d.Enemy
                                        }
                                    }
                                };
                                holder.FlagsToSpawn.Add(newHolder);
                            }
                        }
                    }
                }
                foreach (var d in holder.Wave.Definitions)
                {
                    var unit = d.Enemy;

                    var chance = UnityEngine.Random.value;
                    // Example: 10 points and one definition costing 6 to 10 per flag; a success
                    // with squad 4 at 2 per unit leaves 2, the next success drives it to at most
                    // -4 and the loop ends, while a failed roll spends nothing and counts toward
                    // safeCounter.
                    if (chance <= 0.6 && PointsLeft >= 0)
                    {
                        var existingHolder = holder.FlagsToSpawn.FirstOrDefault(n => n.Unit == unit);
                        var currentFlags = holder.FlagsToSpawn.SelectMany(n => n.Flags.Where(f => f.Unit == unit)).Count();

                        if (d.OverrideFlagNumbers && currentFlags >= d.MaxNumberOfFlags)
                        {
                            safeCounter += 1;
                            continue;
                        }
                        int squadSize = 0;

                        if (d.OverrideSquadSize)
                        {

                            squadSize = UnityEngine.Random.Range(d.MinSquadSizeOverride, d.MaxSquadSizeOverride + 1);
                        }
                        else
                        {
                            squadSize = UnityEngine.Random.Range(unit.MinSquadSize, unit.MaxSquadSize + 1);
                        }
                        
                        PointsLeft -= unit.PointsPerUnit * squadSize;

                        if (existingHolder != null)
                        {
                            existingHolder.Flags.Add(new ProtoFlag()
                            {
                                SquadSize = squadSize, Unit = d.Enemy
                            });
                        }
                        else
                        {
                            var newHolder = new FlagHolder()
                            {
                                Unit = unit,
                                Flags = new List<ProtoFlag>()
                                {
                                    new ProtoFlag()
                                    {
                                        SquadSize = squadSize,
                                        Unit = d.Enemy
                                    }
                                }
                            };
                            holder.FlagsToSpawn.Add(newHolder);
                        }
                    }
                }
                if (PointsLeft == pointsAtRoundStart)
                {
                    safeCounter += 1;
                }
            }
        }
    }
}
