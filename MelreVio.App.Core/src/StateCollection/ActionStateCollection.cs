/*
 * Gathers titled messages by severity and answers whether any error, warning or notification
 * exists. Each filtering property builds a new list from States on every read, so edits to those
 * lists do not reach States.
 */
using System.Collections.Generic;
using System.Linq;
namespace MelreVio.App.Core.StateCollection
{
	public class ActionStateCollection 
    {
		/// <summary>
		/// Keeps the given list itself, so later changes made by the caller show up here; a null
		/// list makes every property throw.
		/// </summary>
		public ActionStateCollection(List<ActionState> states)
		{
			this.States = states;
		}
		public ActionStateCollection()
		{
			States = new List<ActionState>();
		}
		public List<ActionState> States { get; set; }
		/// <summary>
		/// Sorts by the enum's underlying value; OrderBy is stable, so states of the same type keep
		/// their insertion order.
		/// </summary>
		public List<ActionState> OrderedStates { get {
			return States.OrderBy(x => x.Type).ToList() ;
			} }
		public bool HasError { get => States.Any(x => x.Type == ActionStateType.Error); }
		public bool HasWarning { get => States.Any(x => x.Type == ActionStateType.Warning); }
		public bool HasNotification { get => States.Any(x => x.Type == ActionStateType.Notification); }
		public List<ActionState> Errors { get => States.Where(x => x.Type == ActionStateType.Error).ToList(); }
		public List<ActionState> Warnings { get => States.Where(x => x.Type == ActionStateType.Warning).ToList(); }
		public List<ActionState> Notifications { get => States.Where(x => x.Type == ActionStateType.Notification).ToList(); }
		public void AddError(string title,string message)
		{
			States.Add(new ActionState(title,message,ActionStateType.Error));
		}
		public void AddWarning(string title, string message)
		{
			States.Add(new ActionState(title, message, ActionStateType.Warning));
		}
		public void AddNotification(string title, string message)
		{
			States.Add(new ActionState(title, message, ActionStateType.Notification));
		}
	}

}
