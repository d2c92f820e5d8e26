namespace exnLib
{
	/// <summary>
	/// An undoable step of the drawing mode. ActionsList.CreateAction(type, prms) makes one with
	/// Activator.CreateInstance(type, prms): the action takes the state it can restore in its
	/// constructor, and Actions.Add(action, layer) records it in the list it belongs to once the
	/// change is done.
	/// </summary>
	public interface IAction
	{
		/// <summary>The list the action is recorded in (its parent list).</summary>
		exnMsrmntsBaseUI.IActionsList Actions { get; }

		/// <summary>Puts back the state taken when the action was created.</summary>
		void Undo();
	}
}
