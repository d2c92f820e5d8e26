/*
 * Maps a mediator action id to the 2D measurement UI object that action needs. The
 * document-control action builds an OperationMode2d. The three tree actions each build a tree
 * control over the project's UI.
 */
using System.Windows.Forms;
using VectorDraw.Generics;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Geometry;
using exnMsrmntsBaseUI;
using exnLib;
using exnMsrmnts2d;
using exnMediatorLib;

namespace norriVel
{
	public class Msrmnts2dUIIntf : MsrmntsBaseUIIntfc
	{
		public Msrmnts2dUIIntf(MediatorBase mediatorBase, IProjectDomainExt proj) : base(mediatorBase, proj)
		{

		}

		/// <summary>
		/// Any other action id returns null, so callers must handle a null result. prms is read
		/// only for EXTRACTMTRLS0; a prms that is not a DocCtrl reaches OperationMode2d as null
		/// through the "as" cast.
		/// </summary>
		public override object IntfcExec(ProjMdtrActions actionId, object prms)
		{
			switch (actionId)
			{
				case ProjMdtrActions.EXTRACTMTRLS0:
					return new OperationMode2d(prms as DocCtrl);
				case ProjMdtrActions.FILLMEASURETREE:
					return new Msrmnts2dTreeCtrl(m_Proj.ProjUI);
				case ProjMdtrActions.FILLWBSTREE:
					return new WBSTreeCtrl(m_Proj.ProjUI);
				case ProjMdtrActions.FILLMUMWBSTREE:
					return new MuMWBSTreeCtrl(m_Proj.ProjUI);
				default:
					return null;
			}
		}
	}
}
