/*
 * An EnemyWave asset lists the unit definitions a wave may draw on and a point budget.
 * CalculateWave fills a WaveHolder's FlagsToSpawn with squads, grouped per unit into FlagHolder
 * entries, until that budget is spent. Each pass of its loop first tops every definition up to its
 * minimum flag count. It then randomly adds at most one squad per definition, each squad costing
 * PointsPerUnit times its size. WaveHolder also carries per-wave status and spawn timing fields,
 * and each ProtoFlag records one squad with its spawned flag and a minute and second.
 */
using System;
 using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "Wave_", menuName = "SoltaVex/New Enemy Wave", order = 1)]
    public class EnemyWave : ScriptableObject
    {
        public List<AudioClip> WaveSounds = new List<AudioClip>();
        [Serializable]
        public class Definition
        {
            public UnitObject Enemy;
            public bool OverrideSquadSize;
            public bool IsBoss;
            public bool OverrideFlagNumbers;
            public int MinNumberOfFlags;
            public int MaxNumberOfFlags;
            public int MinSquadSizeOverride = -1;
            public int MaxSquadSizeOverride = -1;
        }

        public List<Definition> Definitions;
        public int Points;
        public int PointMultiplier = 1;
        public bool SpawnAtOnce;
        public List<string> AudioClips;

        
        public void CalculateWave(WaveHolder holder)
        {
            // The budget and definitions are read from holder.Wave, not from this asset.
            var pointsLeft = holder.Wave.Points;
            int fails = 0;

            // The loop ends when the budget reaches zero or below, or after 1000 failures; a
            // failure is counted only when a definition is already at its MaxNumberOfFlags.
            while (pointsLeft > 0 && fails < 1000)
            {
                foreach (var definition in holder.Wave.Definitions)
                {
                    var unit = definition.Enemy;
                    // Squads of a unit that already has a FlagHolder are appended to that holder
                    // rather than creating a second one.
                    var sameUnitHolder = holder.FlagsToSpawn.FirstOrDefault(n => n.Unit == unit);
                    for (int i = 0; i < definition.MinNumberOfFlags; i++)
                    {
                        var inflags = holder.FlagsToSpawn
                            .SelectMany(n => n.Flags.Where(f => f.Unit == unit))
                            .Count();
                        // The count is taken again on every iteration, so with a minimum of 3 and
                        // one existing flag the loop adds two squads. This top-up does not check
                        // the remaining budget, so it can push pointsLeft below zero.
                        if (definition.OverrideFlagNumbers && definition.MinNumberOfFlags > 0)
                        {
                            if (inflags < definition.MinNumberOfFlags)
                            {
                                var squadSize = 0;
                                if (definition.OverrideSquadSize)
                                {
                                    // Random.Range with integers excludes the maximum, hence the
                                    // +1; a range of 2 to 4 yields 2, 3 or 4.
                                    squadSize = UnityEngine.Random.Range(definition.MinSquadSizeOverride, definition.MaxSquadSizeOverride+1);
                                }
                                else
                                {
                                    squadSize = UnityEngine.Random.Range(unit.MinSquadSize, unit.MaxSquadSize+1);
                                }
                                
                                pointsLeft -= unit.PointsPerUnit * squadSize;

                                if (sameUnitHolder != null)
                                {
                                    sameUnitHolder.Flags.Add(new ProtoFlag()
                                        {SquadSize = squadSize, Unit = definition.Enemy });
                                }
                                else
                                {
                                    var newHolder = new FlagHolder()
                                    {
                                        Unit = unit,
                                        Flags = new List<ProtoFlag>()
                                        {
                                            new ProtoFlag()
                                                {SquadSize = squadSize, Unit = definition.Enemy }
                                        }
                                    };

                                    holder.FlagsToSpawn.Add(newHolder);
                                }
                            }
                        }
                    }
                }

                foreach (var definition in holder.Wave.Definitions)
                {
                    var unit = definition.Enemy;
                    var dice = UnityEngine.Random.value;
                    // A roll above 0.6 skips the definition, so each definition adds a squad with
                    // about a 60 percent chance per pass.
                    if (dice > 0.6f)
                        continue;
                    
                    // Random additions stop once the budget is negative; a budget of exactly zero
                    // still lets the rest of the current pass add squads.
                    if (pointsLeft < 0)
                        continue;

                    var sameUnitHolder = holder.FlagsToSpawn.FirstOrDefault(n => n.Unit == unit);

                    var inflags = holder.FlagsToSpawn
                        .SelectMany(n => n.Flags.Where(f => f.Unit == unit))
                        .Count();

                    if (definition.OverrideFlagNumbers)
                    {
                        // A definition already at its maximum adds a failure instead of a squad.
                        if (inflags >= definition.MaxNumberOfFlags)
                        {
                            fails++;
                            continue;
                        }
                    }

                    var squadSize = 0;
                    if(definition.OverrideSquadSize)
                    {
                        squadSize = UnityEngine.Random.Range(definition.MinSquadSizeOverride, definition.MaxSquadSizeOverride+1);
                    }
                    else
                    {
                        squadSize = UnityEngine.Random.Range(unit.MinSquadSize, unit.MaxSquadSize+1);
                    }
                    
                    pointsLeft -= unit.PointsPerUnit * squadSize;
                    
                    if (sameUnitHolder != null)
                    {
                        sameUnitHolder.Flags.Add(new ProtoFlag()
                            {SquadSize = squadSize, Unit = definition.Enemy });
                    }
                    else
                    {
                        var newHolder = new FlagHolder()
                        {
                            Unit = unit,
                            Flags = new List<ProtoFlag>()
                            {
                                new ProtoFlag()
                                    {SquadSize = squadSize, Unit = definition.Enemy }
                            }
                        };

                        holder.FlagsToSpawn.Add(newHolder);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-wave record combining the wave asset, the squads CalculateWave produced, and status and
    /// spawn timing fields.
    /// </summary>
    [Serializable]
    
    
    public class WaveHolder
    {
        public EnemyWave Wave;
        public List<FlagHolder> FlagsToSpawn = new List<FlagHolder>();
        public string Id;
        public bool Active;
        public bool Finished;
        public int SpawnRate;
        public int NextSpawn;

        public bool IsEndless;
    }

    /// <summary>
    /// Groups all squads of one unit type.
    /// </summary>
    [Serializable]
    public class FlagHolder
    {
        public UnitObject Unit;
        public List<ProtoFlag> Flags;
    }
    [Serializable]
    public class ProtoFlag
    {
        public UnitObject Unit;
        public int SquadSize;
        public bool Spawned;
        public int Second;
        public int Minute;
    }
}
