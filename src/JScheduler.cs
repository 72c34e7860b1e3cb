/*
 * Keeps a list of (due time, action) pairs and runs each action once, in the first Update where
 * Time.time has reached its due time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Runs actions after a delay in game time.
    /// </summary>
    public class JScheduler : MonoBehaviour
    {
        static JScheduler _instance;
        readonly List<(float time, Action action)> _jobs = new List<(float time, Action action)>();

        public static JScheduler Instance
        {
            get { return _instance ? _instance : (_instance = new GameObject("JScheduler").AddComponent<JScheduler>()); }
        }

        public void Schedule(float seconds, Action action)
        {
            _jobs.Add((Time.time + seconds, action));
        }

        void Update()
        {
            // Due jobs are copied to a list before any runs, so an action that schedules another,
            // even with zero delay, only queues it for a later frame.
            foreach (var job in _jobs.Where(j => j.time <= Time.time).ToList())
            {
                _jobs.Remove(job);
                job.action();
            }
        }
    }
}
