/*
 * Holds one titled message together with its severity type, for use in ActionStateCollection.
 */
using System;

namespace MelreVio.App.Core.StateCollection
{
	public class ActionState
    {
        public ActionState(string title,string message,ActionStateType type)
        {
			Title = title;
			Message = message;
			Type = type;
        }
		public string Title { get; set; }
		public string Message { get; set; }
		public ActionStateType Type { get; set; }
	}
	
}
