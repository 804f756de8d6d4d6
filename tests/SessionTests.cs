using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GBFINIMG_NET_WRAPPER;
using GBMSAPI_NET;
using Xunit;

namespace MELVENIX.Tests
{
    public class SessionTests
    {
        [Fact]
        public void FlatSingleFingerIsAutocapturedAndAccepted()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    host.Scan(Host.Fingers(60));
                    Int32 result = host.Acquire(2, BRATETIA.AcquisitionOption.Autocapture | BRATETIA.AcquisitionOption.Autoaccept);
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Success, result);
                    Assert.Equal(500, host.SizeX);
                    Assert.Equal(500, host.SizeY);
                    Assert.Equal(500, host.Dpi);
                    Int32 quality;
                    Assert.Equal(0, host.Api.GetIAFISQuality(2, BRATETIA.QualityAlgorithms.NFIQAlgorithm, out quality));
                    Assert.InRange(quality, 1, 5);
                }
            });
        }
    }
}
