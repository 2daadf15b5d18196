using Xunit;

namespace QuavoTo.Tests
{
    public class BootTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
