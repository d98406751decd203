using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Runs jobs one after another on a background thread. A job gets the argument it was added
/// with; a job that returns true is not finished and is queued again.
/// </summary>
public static class WorkerThread
{
	class Job
	{
		public Func<object, bool> func;
		public object arg;
	}

	static readonly Queue<Job> sJobs = new Queue<Job>();
	static Thread sThread = null;

	public static void Add(Func<object, bool> func, object arg)
	{
		if (func == null)
			return;

		lock (sJobs)
		{
			sJobs.Enqueue(new Job { func = func, arg = arg });
			if (sThread == null)
			{
				sThread = new Thread(Run);
				sThread.IsBackground = true;
				sThread.Start();
			}
			Monitor.Pulse(sJobs);
		}
	}

	static void Run()
	{
		for (;;)
		{
			Job job;
			lock (sJobs)
			{
				while (sJobs.Count == 0)
					Monitor.Wait(sJobs);
				job = sJobs.Dequeue();
			}

			bool again = false;
			try
			{
				again = job.func(job.arg);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("WorkerThread: " + e);
			}

			if (again)
			{
				lock (sJobs)
				{
					sJobs.Enqueue(job);
				}
			}
		}
	}
}
