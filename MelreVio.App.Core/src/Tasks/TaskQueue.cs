/*
 * Runs actions one at a time on the thread pool, in arrival order. The lock guards the pending
 * queue and the running task. When a task finishes, its continuation takes the lock and starts the
 * next queued action, or clears IsBusy when none remains. A discarding queue can replace
 * everything pending with one new action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MelreVio.App.Core.Tasks
{
	public class TaskQueue
	{
		readonly Queue<Action> ActionList;
		Task CurrentTask;

		public bool AllowDiscard { get; set; }
		readonly object lockObject = new object();
		public TaskQueue(bool allowDiscard = false)
		{
			AllowDiscard = allowDiscard;
			ActionList = new Queue<Action>();
		}
		public void StartNew(Action act,string taskSource)
		{
			lock (lockObject)
			{
				if (CurrentTask == null)
				{
					RunAction(act, taskSource);
				}
				else
				{
					ActionList.Enqueue(act);
				}
			}
		}

		public bool AnyActionInQueue { get { lock (lockObject) { return ActionList.Any(); } } }
		public bool IsBusy { get; private set; }
		/// <summary>
		/// Only pending actions are dropped; an action that is already running is not stopped.
		/// </summary>
		public void StartNewDiscardAll(Action act, string taskSource)
		{
			if (!AllowDiscard)
				throw new InvalidOperationException("You cannot discard actions on this queue, CHECK CONSTRUCTOR PARAMETER");
			lock (lockObject)
			{
				if (CurrentTask == null)
				{
					RunAction(act, taskSource);
				}
				else
				{
					ActionList.Clear();
					ActionList.Enqueue(act);
				}
			}
		}
		
		
		void RunAction(Action act,string taskSource)
		{
			// IsBusy turns true only inside the task, so just after StartNew it can still read
			// false. The continuation runs even when the action throws, so a failing action does
			// not stall the queue.
			CurrentTask = Task.Run(() =>
			{
				IsBusy = true;
				act.Invoke();

			})
			.ContinueWith(x =>
			{
				lock (lockObject)
				{
					CurrentTask = null;
					if (ActionList.Any())
					{
						var nextAct = ActionList.Dequeue();
						RunAction(nextAct, taskSource);
					}
					else
					{
						IsBusy = false;
					}
				}
			});

		}

	}
}
