using System;

namespace exnMediatorLib.ParameterClasses
{
	/// <summary>The object and the hyperlink to store for it (Set...Hyperlink actions).</summary>
	public class HyperlinkPrms
	{
		public HyperlinkPrms(Guid id, string uri)
		{
			Id = id;
			Uri = uri;
		}

		public Guid Id { get; private set; }
		public string Uri { get; private set; }
	}
}
