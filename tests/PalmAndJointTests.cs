/*
 * Runs four palm and joint acquisitions in one Host session, each time scanning a drawn image,
 * clicking Accept and checking what comes back. The Palm helper draws a bare body for the lower
 * palm and the rolled thenar, and adds four finger strips for the upper palm. Quality is read with
 * GetIAFISQuality and the GB algorithm, and host.Segment gives the box and availability of each
 * processed area.
 */
using System;
using System.Drawing;
using Xunit;

namespace MELVENIX.Tests
{
    public class PalmAndJointTests
    {

        /// <summary>A palm: a ridged body, with fingers above it when Fingers is set.</summary>
        private static string Palm(bool Fingers)
        {
            return Host.Draw(1000, 1000, (g, w, h) =>
            {
                // Without fingers the body covers y 150 to 850; with fingers it moves down to y
                // 500 to 950, 20 pixels below the strips, which end at y 480.
                Host.Ridges(g, new Rectangle(150, Fingers ? 500 : 150, 700, Fingers ? 450 : 700));
                // Strips start at x 170, 345, 520 and 695 and are 110 wide, so neighbours lie 65
                // pixels apart and the left-to-right check further down can hold.
                if (Fingers)
                    for (int i = 0; i < 4; i++)
                        Host.Ridges(g, new Rectangle(170 + i * 175, 60, 110, 420));
            });
        }

        [Fact]
        public void PalmsThenarAndJointsAreProcessedIntoTheirAreas()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    UInt32 quality = BRATETIA.AcquisitionOption.PalmPrintQualityCalculation;
                    Boolean available;
                    Int32 gb;

                    // Lower palm: quality and the interdigital area at the top of the palm.
                    host.Scan(Palm(false));
                    Assert.Equal(0, host.Click("btnAccept").Acquire(28, BRATETIA.AcquisitionOption.Autocapture | quality | BRATETIA.AcquisitionOption.Segmentation));
                    Assert.Equal(0, host.Api.GetIAFISQuality(28, BRATETIA.QualityAlgorithms.GBAlgorithm, out gb));
                    Assert.InRange(gb, 1, 100);
                    // Every Segment call in this file passes false last and drops the three middle
                    // outs; only the box and its availability are checked.
                    Rectangle interdigital = host.Segment(0, out available, out _, out _, out _, false);
                    Assert.True(available);
                    Assert.InRange(interdigital.Top, 300, 450);

                    // Upper palm: four fingers, then the interdigital and phalanges areas.
                    host.Scan(Palm(true));
                    Assert.Equal(0, host.Click("btnAccept").Acquire(27, BRATETIA.AcquisitionOption.Autocapture | quality | BRATETIA.AcquisitionOption.Segmentation));
                    Rectangle previous = Rectangle.Empty;
                    for (Int32 i = 0; i < 4; i++)
                    {
                        Rectangle finger = host.Segment(i, out available, out _, out _, out _, false);
                        Assert.True(available);
                        // Starting from Rectangle.Empty, whose Right is 0, each finger box must
                        // start right of the one before, so slots 0 to 3 run left to right without
                        // overlap.
                        Assert.True(finger.Left > previous.Right && finger.Bottom < 1300);
                        previous = finger;
                    }

                    // Rolled thenar: a palm area of its own, with its quality.
                    host.Scan(Palm(false));
                    Assert.Equal(0, host.Click("btnAccept").Acquire(34, quality));
                    Assert.Equal(0, host.Api.GetIAFISQuality(34, BRATETIA.QualityAlgorithms.GBAlgorithm, out gb));
                    Assert.InRange(gb, 1, 100);

                    // Rolled joint of the right index: distal and middle phalanges from the top down.
                    host.Scan(Host.Draw(400, 1250, (g, w, h) => Host.Ridges(g, new Rectangle(120, 100, 160, 1050))));
                    Assert.Equal(0, host.Click("btnAccept").Acquire(36, BRATETIA.AcquisitionOption.Segmentation));
                    Rectangle distal = host.Segment(0, out available, out _, out _, out _, false);
                    Assert.True(available);
                    Rectangle middle = host.Segment(1, out available, out _, out _, out _, false);
                    Assert.True(available);
                    // Distal must start above middle and may overlap it by at most 2 pixels: a
                    // distal bottom of 600 passes with a middle top of 598 and fails with 597.
                    Assert.True(distal.Bottom <= middle.Top + 2 && distal.Top < middle.Top);
                }
            });
        }
    }
}
