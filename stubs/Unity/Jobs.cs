// Stand-in for Unity.Jobs (Unity package): jobs run on the loop thread when scheduled; an exception in a job is logged.
using System;
using UnityEngine;

namespace Unity.Jobs
{
    /// <summary>A job run once.</summary>
    public interface IJob
    {
        void Execute();
    }

    /// <summary>A job run once per index.</summary>
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    /// <summary>Handle of a scheduled job (the job has already run).</summary>
    public struct JobHandle
    {
        public void Complete()
        {
        }
    }

    /// <summary>Schedule for IJob.</summary>
    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob
        {
            try
            {
                jobData.Execute();
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
            return default;
        }
    }

    /// <summary>Schedule for IJobParallelFor.</summary>
    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
        {
            try
            {
                for (int i = 0; i < arrayLength; i++)
                {
                    jobData.Execute(i);
                }
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
            return default;
        }
    }
}
