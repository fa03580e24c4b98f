/*
 * Pairs an operation's result with the messages gathered while producing it.
 */
namespace MelreVio.App.Core.StateCollection
{
	public class ActionStateResult<T>
    {
		public T Result { get; set; }
		public ActionStateCollection State { get;  set; }
	}
}
