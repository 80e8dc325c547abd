using CaldaVel.BL;
using Xunit;

namespace CaldaVel.Tests
{
    public class BarcodeTests
    {
        [Fact]
        public void SipIsTheFirstEightCharacters()
        {
            var manager = new TestCovidManager();
            Assert.Equal("12345678", manager.GetSipByBarCode("12345678AB0325"));
            Assert.Equal("1234", manager.GetSipByBarCode("1234"));
        }
    }
}
