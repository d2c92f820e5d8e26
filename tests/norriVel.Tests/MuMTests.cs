using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using exnLib;
using exnMsrmnts2d;
using ILVSLib;
using ILVSLib.Notifications;
using Xunit;

namespace norriVel.Tests
{
	/// <summary>
	/// Stands in the tests for the browser engine that Mono lacks (its WebBrowser drops the page):
	/// every object of the engine keeps the properties set on it, so DocumentText reads back the
	/// HTML that BrowserCtrl.UpdateBrowser gave, until a navigation (BrowserCtrl.Navigate) drops the page.
	/// </summary>
	internal class PageKeeper : RealProxy
	{
		private readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		private readonly PageKeeper m_Root;

		private PageKeeper(Type t, PageKeeper root) : base(t)
		{
			m_Root = root ?? this;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			MethodInfo m = (MethodInfo)call.MethodBase;
			string prop = m.Name.Substring(m.Name.IndexOf('_') + 1);
			object ret = null;
			if (m.Name == "Go")
				m_Root.m_Props.Remove("Document");
			else if (m.Name.StartsWith("set_"))
				m_Props[prop] = call.Args[0];
			else if (m.Name.StartsWith("get_") && !m_Props.TryGetValue(prop, out ret) && m.ReturnType.IsInterface)
				ret = m_Props[prop] = new PageKeeper(m.ReturnType, m_Root).GetTransparentProxy();
			else if (ret == null && m.ReturnType.IsValueType && m.ReturnType != typeof(void))
				ret = Activator.CreateInstance(m.ReturnType);
			return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
		}

		public static WebBrowser Into(BrowserCtrl b)
		{
			WebBrowser wb = TestApp.Find<WebBrowser>(b);
			FieldInfo host = typeof(WebBrowserBase).GetField("webHost", BindingFlags.Instance | BindingFlags.NonPublic);
			host.SetValue(wb, new PageKeeper(host.FieldType, null).GetTransparentProxy());
			return wb;
		}
	}

	/// <summary>The MuM panel (MuMWBSTreeCtrl) with its long-text browser, docked and floating (MuMTextFrm).</summary>
	public class MuMTests
	{
		private static readonly BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		private static object Field(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
				if (t.GetField(name, All) is FieldInfo f)
					return f.GetValue(o);
			return null;
		}

		[Fact]
		public void FocusedItemsTextReachesTheDockedOrFloatingBrowser()
		{
			using (TestApp app = new TestApp())
			{
				// The page is kept from before the panel loads: at start it is focused row 0's (no text).
				WebBrowser docked = null;
				app.Panels.ControlAdded += (s, e) => docked = PageKeeper.Into(TestApp.Find<BrowserCtrl>(e.Control));
				MuMWBSTreeCtrl mum = app.Panel<MuMWBSTreeCtrl>(ProjMdtrActions.FILLMUMWBSTREE);
				TreeList tl = TestApp.Find<TreeList>(mum);
				SplitContainerControl split = TestApp.Find<SplitContainerControl>(mum);
				Assert.Contains("<body>", docked.DocumentText);

				// The sample's one long text (work item A.1, position 01.001) as an HTML page.
				tl.FocusedNode = TestApp.NodeByKey(tl, ModelTests.Id(2, 2));
				Assert.Contains("<h1>01.001</h1>", docked.DocumentText);
				Assert.Contains("<p>Masonry walls of perforated clay blocks, 25 cm thick, laid in cement mortar 1:3.</p>", docked.DocumentText);
				Assert.Equal(SplitPanelVisibility.Both, split.PanelVisibility);
				// A measurement row has no text: the page is cleared.
				tl.FocusedNode = tl.FocusedNode.Nodes[0];
				Assert.DoesNotContain("<p>", docked.DocumentText);

				// Undock: the text moves to the floating window, the tree fills the panel.
				tl.FocusedNode = tl.FocusedNode.ParentNode;
				MuMTextFrm frm = (MuMTextFrm)Field(mum, "m_MuMTextFrm");
				WebBrowser floating = PageKeeper.Into(frm.BrowserCtrl);
				BarItem dock = ((BarManager)Field(mum, "bmMain")).Items.Cast<BarItem>().Single(i => i.Id == (int)exnMsrmnts2dIdx.bbiMuMTextView);
				mum.GetType().GetMethod("bb_ItemClick", All).Invoke(mum, new object[] { mum, new ItemClickEventArgs(dock) });
				Assert.True(frm.Visible);
				Assert.Same(app.MainForm, frm.Owner);
				Assert.Equal(SplitPanelVisibility.Panel1, split.PanelVisibility);
				Assert.Contains("Masonry walls of perforated clay blocks", floating.DocumentText);

				// The host replaces the panel for a while: the window hides, then comes back.
				NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.aboutToBeRpldByDsgnbleCtrl, app.Proj.ProjGID, "MuM"));
				Assert.False(frm.Visible);
				NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.DsgnbleCtrlWasRemoved, app.Proj.ProjGID, "MuM"));
				Assert.True(frm.Visible);

				// Move to a measurement, dock again with the floating window's own button (its empty page is docked), undock, then close the floating window: the docked browser is back.
				tl.FocusedNode = tl.FocusedNode.Nodes[0];
				frm.GetType().GetMethod("bbiDockUndock_ItemClick", All).Invoke(frm, new object[] { frm, null });
				Assert.False(frm.Visible);
				Assert.DoesNotContain("<p>", docked.DocumentText);
				Assert.Equal(SplitPanelVisibility.Both, split.PanelVisibility);
				mum.GetType().GetMethod("bb_ItemClick", All).Invoke(mum, new object[] { mum, new ItemClickEventArgs(dock) });
				Application.DoEvents();
				frm.Close();
				Assert.True(frm.IsDisposed);
				Assert.Equal(SplitPanelVisibility.Both, split.PanelVisibility);
				Assert.Null(Field(mum, "m_MuMTextFrm"));
			}
		}
	}
}
