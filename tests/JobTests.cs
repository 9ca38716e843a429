using System.IO;
using System.Windows.Forms;
using BLECustomerFWUNew.Resx;
using Xunit;
using static BLECustomerFWUNew.Tests.Host;

namespace BLECustomerFWUNew.Tests
{
    /// <summary>
    /// One test a job, through the start as the program joins its pages.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartOpensTheWelcomePageForAReadyPC()
        {
            using (Host host = new Host())
            {
                host.Start(Settings());
                FormWelcome page = Page<FormWelcome>();
                Assert.Equal("IXTELIN OROCHI V2 FIRMWARE UPDATER", On(page, () => page.Text));
                Assert.Equal(ResourceStr.welcomenote, Text(page, "labelPleaseNote"));
                Assert.True(Enabled(page, "buttonNext"));
                Assert.Equal("1", host.Get("displayrequest"));
            }
        }
    }
}
