using HostStandIn;
using MapInfo.MiPro.Samples.AdvancedPackTableAddIn;
using Xunit;

namespace AdvancedPackTableAddIn.Tests
{
    public class AdvancedPackTableTests
    {
        [Fact]
        public void CanExecuteNeedsAnOpenNativeWritableTable()
        {
            var host = new Host();
            host.Tables.Add(new Table("Roads") { ReadOnly = true });
            host.Tables.Add(new Table("Query1") { Native = false });
            var command = new AdvancedPackTableCommand(host);

            // Neither table qualifies: Roads is read-only and Query1 is not native.
            Assert.False(command.CanExecute(null));

            host.Tables.Add(new Table("Parcels"));
            // A new Table is native and writable by default, so this one is enough.
            Assert.True(command.CanExecute(null));
        }

        [Fact]
        public void GetMbResStringReadsTheMbPrefixedString()
        {
            Assert.Equal("Advanced Pack Table", AdvancedPackTable.GetMbResString("IDS_ADDIN_NAME"));
            // A name with no define gives an empty string, not an exception.
            Assert.Equal("", AdvancedPackTable.GetMbResString("IDS_NO_SUCH_DEFINE"));
        }
    }
}
