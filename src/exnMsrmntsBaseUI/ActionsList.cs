using System;
using System.Collections.Generic;
using exnLib;
using exnMsrmntsBaseUI;
using VectorDraw.Professional.vdObjects;

namespace exnMsrmntsBaseUI
{
	/// <summary>An undo list of the drawing mode: the actions recorded in it, undone last first.</summary>
	public interface IActionsList
	{
		/// <summary>Records a done action, with the layer it changed (null when none).</summary>
		void Add(IAction action, vdLayer layer);
	}
}

namespace exnLib
{
	/// <summary>
	/// An undo list. The sheet's list (DocCtrl.m_ActionsList) has no parent; a list made with a
	/// parent collects the actions of one command and, once added to its parent, is undone there
	/// as one step (all its actions, last first).
	/// </summary>
	public class ActionsList : IActionsList, IAction
	{
		private readonly List<KeyValuePair<IAction, vdLayer>> m_Items = new List<KeyValuePair<IAction, vdLayer>>();

		public ActionsList()
		{
		}

		public ActionsList(IActionsList parentActionsList)
		{
			ParentActionsList = parentActionsList;
		}

		/// <summary>The list this one is undone in as one step (null for the sheet's list).</summary>
		public IActionsList ParentActionsList { get; private set; }

		public bool HasItems
		{
			get { return m_Items.Count > 0; }
		}

		IActionsList IAction.Actions
		{
			get { return ParentActionsList; }
		}

		/// <summary>Makes an action: its constructor takes prms and keeps the state it can restore.</summary>
		public static IAction CreateAction(Type actionType, object prms)
		{
			return (IAction)Activator.CreateInstance(actionType, prms);
		}

		public void Add(IAction action, vdLayer layer)
		{
			// an action saved twice (e.g. by a recalculation and by its command) is recorded once
			if (action == null || action == this || m_Items.Exists(i => i.Key == action))
				return;
			m_Items.Add(new KeyValuePair<IAction, vdLayer>(action, layer));
		}

		public void UndoLast()
		{
			if (m_Items.Count == 0)
				return;
			KeyValuePair<IAction, vdLayer> last = m_Items[m_Items.Count - 1];
			m_Items.RemoveAt(m_Items.Count - 1);
			last.Key.Undo();
			if (last.Value != null && last.Value.Document != null)
				last.Value.Document.Redraw(true);
		}

		/// <summary>Undoes all the actions of the list, last first (the list as one step of its parent).</summary>
		void IAction.Undo()
		{
			while (HasItems)
				UndoLast();
		}
	}

	/// <summary>The actions of one duplication of a selection (all its placements), undone as one step.</summary>
	public class DuplicateFiguresActionsList : ActionsList
	{
		public DuplicateFiguresActionsList(IActionsList parentActionsList) : base(parentActionsList)
		{
		}
	}
}
