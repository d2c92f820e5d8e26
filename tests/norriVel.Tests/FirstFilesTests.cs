using System;
using Xunit;

namespace norriVel.Tests
{
	public class FirstFilesTests
	{
		[Fact]
		public void NewNodeSpecIsAnUnsetNonWorkPackageNode()
		{
			var spec = new WPTreeNodeSpec();
			Assert.Equal(0, spec.msrmntNodeType);
			Assert.Equal(-1, spec.msrmntType);
			Assert.False(spec.IsWP);
			Assert.Equal(Guid.Empty, spec.wpGID);
		}
	}
}
