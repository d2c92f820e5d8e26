using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.XtraBars;
using ILStandardLIB;

namespace exnLib
{
	/// <summary>The commands of the application's bars; each gives a bar item its name and caption.</summary>
	public enum BarMngrItem
	{
		NonDrawingMeasurement, NewMeasurement, ExportWPsToExcel, ExportWPsList, ExportMsrmntsTable, EditMeasurement,
		AnalyzeMeasurements, DuplicateMeasurement, DeleteMeasurement, ContinueMeasurement, ContinueMeasurementNewPart,
		SelectNodeMeasurements, DeselectNodeMeasurements, CopyVisible, Paste, PasteText, Tools, SumMsrmntsTable, ExpandAll,
		CollapseAll, AssignMeasurementToItems, GetHyperlink, OpenHyperlink, CopyMsrmntsToWbsItems, MoveMsrmntsToWbsItems,
		EditMsrmnts, ZoomOnMeasurement, DrawingProperties, GoToSheet, ExportToCSV, EditMsrmnt, AnalyzeMeasurement,
		ContinueTakeOff, SubtractTakeOff, SetMsrmntsSelectionOn, SetMsrmntsSelectionOff, Copy2Drw, PasteMeasurements,
		Export2CXN, Export2CXNSumVisibleMsrmnts, EditHyperlink, GoToHyperlink, EditMeasurements, Test, ZoomOnMsmnt,
		PasteMeasurementValue,
	}

	/// <summary>Categories of bar items: the state that enables them. The name is the BarManagerCategory's name.</summary>
	public enum BarMngrCateg
	{
		Proj, ProjectIsOpen, SelectedText, SheetIsOpen, FocusedNodeIsDrawing, FocusedNodeIsSheet, FocusedNodeIsMeasurement,
	}

	public enum bbPaintStyle
	{
		Standard,
		/// <summary>Caption and image.</summary>
		CaptionGlyph,
	}

	public enum bbType
	{
		Button,
		/// <summary>A caption with a drop-down of the link's Items.</summary>
		SplitText,
		/// <summary>A drop-down of the link's Items.</summary>
		SplitDropDown,
	}

	/// <summary>A bar item to create: its id (what the click handler switches on), name, category and look.</summary>
	public class BarButton
	{
		public int Id { get; set; }
		public string Name { get; set; }
		/// <summary>Name of the bar manager category; made when the manager has none of that name.</summary>
		public string Category { get; set; }
		/// <summary>Caption; without one the caption is the resource text of the name.</summary>
		public string Caption { get; set; }
		public bbPaintStyle PaintStyle { get; set; }
		public bbType Type { get; set; }

		protected virtual string ItemName
		{
			get { return Name ?? ""; }
		}

		/// <summary>The resource key of the caption.</summary>
		protected virtual string CaptionKey
		{
			get { return ItemName; }
		}

		/// <summary>Creates a bar item for each button in the manager, each click going to the handler.</summary>
		public static void AddToBarManager(BarManager bm, BarButton[] buttons, ItemClickEventHandler click)
		{
			foreach (BarButton b in buttons)
			{
				BarItem item = b.Type == bbType.Button ? (BarItem)new BarButtonItem() : new BarSubItem();
				item.Id = b.Id;
				item.Name = b.ItemName;
				item.Caption = b.Caption ?? CaptionOf(b.CaptionKey);
				item.Hint = item.Caption;
				item.PaintStyle = b.PaintStyle == bbPaintStyle.CaptionGlyph ? BarItemPaintStyle.CaptionGlyph : BarItemPaintStyle.Standard;
				if (!string.IsNullOrEmpty(b.Category))
				{
					BarManagerCategory cat = bm.Categories[b.Category];
					if (cat == null)
						bm.Categories.Add(cat = new BarManagerCategory(b.Category, Guid.NewGuid()));
					item.Category = cat;
				}
				if (click != null)
					item.ItemClick += click;
				bm.Items.Add(item);
				bm.MaxItemId = Math.Max(bm.MaxItemId, b.Id + 1);
			}
		}

		/// <summary>
		/// The resource text of an item name; without one the name in words ("bbiEdit__DrawingProperties"
		/// gives "Edit drawing properties").
		/// </summary>
		private static string CaptionOf(string name)
		{
			string key = (name.StartsWith("bbi") ? name.Substring(3) : name).Replace("__", "");
			string text = ilStandardLIB.RsrcMngr.GetStrRsrc(key);
			if (text != key)
				return text;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < key.Length; i++)
			{
				char c = key[i];
				bool lowerRun = i + 1 < key.Length && char.IsLower(key[i + 1]) && !(key[i + 1] == 's' && (i + 2 == key.Length || !char.IsLower(key[i + 2])));
				if (i > 0 && (char.IsUpper(c) || char.IsDigit(c) != char.IsDigit(key[i - 1])) &&
					(!char.IsUpper(key[i - 1]) || lowerRun))
					sb.Append(' ');
				sb.Append(c);
			}
			string[] words = sb.ToString().Split(' ');
			for (int i = 1; i < words.Length; i++)
				if (words[i].Length > 1 && char.IsLower(words[i][1]))
					words[i] = char.ToLower(words[i][0]) + words[i].Substring(1);
			return string.Join(" ", words);
		}
	}

	/// <summary>A bar item for a BarMngrItem: the item decides the name (the one the panels look the button up by).</summary>
	public class BarButtonBririzo : BarButton
	{
		public BarMngrItem Item { get; set; }

		protected override string ItemName
		{
			get { return NameOf(Item); }
		}

		protected override string CaptionKey
		{
			get { return Item.ToString(); }
		}

		/// <summary>The bar item name of a command: "bbiVerb__Object" for the commands of the sheet tree, else the command's name.</summary>
		public static string NameOf(BarMngrItem item)
		{
			switch (item)
			{
				case BarMngrItem.DrawingProperties: return "bbiEdit__DrawingProperties";
				case BarMngrItem.GoToSheet: return "bbiOpenDocument__Sheet";
				case BarMngrItem.PasteMeasurements: return "bbiPaste__Measurements";
				case BarMngrItem.EditMsrmnt: return "bbiEdit2__Measurement";
				case BarMngrItem.AssignMeasurementToItems: return "bbiAssignMeasurementToItems";
				case BarMngrItem.DeleteMeasurement: return "bbiDeleteX__Measurement";
				case BarMngrItem.ContinueTakeOff: return "bbiAdd__ContinuePositive";
				case BarMngrItem.SubtractTakeOff: return "bbiSubtract__ContinueNegative";
				case BarMngrItem.DuplicateMeasurement: return "bbiDuplicateMeasurement";
				case BarMngrItem.GoToHyperlink: return "bbiHyperlink";
				default: return item.ToString();
			}
		}
	}

	/// <summary>A place of a bar item (by its id) on a bar or popup menu; Items are the drop-down of a split item.</summary>
	public class ButtonLink
	{
		public ButtonLink()
		{
		}

		public ButtonLink(int id, bool beginGroup = false)
		{
			ButtonId = id;
			BeginGroup = beginGroup;
		}

		public int ButtonId { get; set; }
		public ButtonLink[] Items { get; set; }
		public bool BeginGroup { get; set; }

		/// <summary>Links the items to the bar (or to the drop-down of parent, when given), in list order.</summary>
		public static void AddToBar(Bar bar, List<ButtonLink> links, BarSubItem parent = null)
		{
			AddLinks(bar.Manager, parent == null ? bar.ItemLinks : parent.ItemLinks, links);
		}

		public static void AddToPopup(PopupMenu popup, List<ButtonLink> links)
		{
			AddLinks(popup.Manager, popup.ItemLinks, links);
		}

		private static void AddLinks(BarManager bm, BarItemLinkCollection target, IEnumerable<ButtonLink> links)
		{
			foreach (ButtonLink link in links)
			{
				BarItem item = null;
				foreach (BarItem i in bm.Items)
					if (i.Id == link.ButtonId)
						item = i;
				if (item == null)
					continue;
				BarSubItem sub = item as BarSubItem;
				if (sub != null && link.Items != null)
				{
					sub.ItemLinks.Clear();
					AddLinks(bm, sub.ItemLinks, link.Items);
				}
				target.Add(item, link.BeginGroup);
			}
		}
	}
}

namespace exnLib
{
	using System.IO;
	using ILVSLib;

	/// <summary>Bar items made at run time.</summary>
	public static class BarMngr
	{
		private static readonly Dictionary<BarSubItem, List<BarItem>> m_Filled = new Dictionary<BarSubItem, List<BarItem>>();

		/// <summary>
		/// Fills the drop-down with one button per entry, replacing the buttons it got before. An entry
		/// is "Tag=...;Caption=..." or a file name (Tag the name, caption the name without folder and
		/// extension); the item's Tag carries the tag for the click handler.
		/// </summary>
		public static void FillDropDown(BarSubItem sub, IEnumerable<string> entries, ItemClickEventHandler click, BarManagerCategory category)
		{
			BarManager bm = sub.Manager;
			List<BarItem> made;
			if (m_Filled.TryGetValue(sub, out made))
				foreach (BarItem old in made)
					bm.Items.Remove(old);
			made = new List<BarItem>();
			m_Filled[sub] = made;
			sub.ItemLinks.Clear();
			foreach (string entry in entries)
			{
				bool tokens = ilLIB.TokenExists("Tag", entry, ";");
				BarButtonItem item = new BarButtonItem();
				item.Tag = tokens ? ilLIB.ReadToken("Tag", entry, ";") : entry;
				item.Caption = tokens ? ilLIB.ReadToken("Caption", entry, ";") : Path.GetFileNameWithoutExtension(entry);
				item.Category = category;
				item.ItemClick += click;
				bm.Items.Add(item);
				made.Add(item);
				sub.ItemLinks.Add(item);
			}
		}
	}
}

namespace exnLib.MainOps
{
	using System.Windows.Forms;

	/// <summary>What the main window does for the bars of its panels.</summary>
	public static class MainFrmOperations
	{
		/// <summary>Shows the manager's bars on the panel and gives each item without a hint its caption as hint.</summary>
		public static void PrepareButtons(Control owner, BarManager bm)
		{
			if (bm.Form == null)
				bm.Form = owner;
			foreach (BarItem item in bm.Items)
				if (string.IsNullOrEmpty(item.Hint))
					item.Hint = item.Caption;
		}
	}
}
