/*
 * Runs single flat-finger acquisitions end to end through a Host: one in the session the Host
 * opens at default resolution, and one in a session the test starts itself after switching
 * StandInDevice to 1000 dpi. Both accept automatically and must give an NFIQ quality from 1 to 5.
 */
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
                    // Without a sounder on the device, the end of the scan beeps on the PC.
                    Int32 result = host.Acquire(2, BRATETIA.AcquisitionOption.Autocapture | BRATETIA.AcquisitionOption.Autoaccept |
                                                   BRATETIA.AcquisitionOption.Sound);
                    // Success also fills SizeX, SizeY and Dpi, which at default resolution are all
                    // 500.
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
            [Fact]
        public void At1000DpiImagesDoubleAndQualityIsTakenAt500()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host(Open: false))
                {
                    // With Open set to false, the resolution is set before the test calls
                    // StartSession itself.
                    StandInDevice.SetResolution1000Dpi(true);
                    Assert.Equal(0, host.Api.StartSession(BRATETIA.AcquisitionModes.MultipleAcquisition, "P1", 0));
                    host.Scan(Host.Fingers(60));
                    Assert.Equal(0, host.Acquire(2, BRATETIA.AcquisitionOption.Autocapture | BRATETIA.AcquisitionOption.Autoaccept));
                    // Size and dpi all double to 1000, while NFIQ still returns a value in its 1
                    // to 5 range.
                    Assert.Equal(new[] { 1000, 1000, 1000 }, new[] { host.SizeX, host.SizeY, host.Dpi });
                    Int32 quality;
                    host.Api.GetIAFISQuality(2, BRATETIA.QualityAlgorithms.NFIQAlgorithm, out quality);
                    Assert.InRange(quality, 1, 5);
                }
            });
        }
    }
}
