/*
 * Drives single acquisitions through Host and checks what the API returns and reports: setter
 * validation, output and segment image sizes, segment order and availability, live segment
 * evaluation, the sequence check across objects, roll preview with artefacts, and the scanner
 * options the dialog derives. Each test runs on the shared UI thread through Ui.Run and opens a
 * fresh Host. Each test first configures the API, then draws the image the device will scan with
 * Scan, then queues any operator steps with When or Click. Acquire comes last, and it requires
 * every queued step to have run. Segment and GetErrorCode read results of the last call, so they
 * follow the call they check.
 */
using System;
using System.Drawing;
using GBMSAPI_NET;
using Xunit;

namespace MELVENIX.Tests
{
    public class AcquisitionTests
    {
        /// <summary>
        /// Autocapture plus Autoaccept lets an acquisition finish with no operator step queued,
        /// which most tests here rely on.
        /// </summary>
        private const UInt32 Auto = BRATETIA.AcquisitionOption.Autocapture | BRATETIA.AcquisitionOption.Autoaccept;

        [Fact]
        public void ImageSizeIsClampedToTheDeviceAndCutsTheImage()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    // Setters return 0 on success and Ret_Failure otherwise; GetErrorCode then
                    // gives the reason, read right after the refused 5000 x 1000 request.
                    Assert.Equal(0, host.Api.SetImageSize(2, 300, 400));
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.SetImageSize(23, 5000, 1000));
                    Assert.Equal(BRATETIA.ErrorCodes.BRATETIA_ERR_Invalid_Parameter, host.Api.GetErrorCode());
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.SetContrastThresholds(2, 200, 100));
                    // The range 1..6 is refused before SetQualityAlgorithm picks GBAlgorithm, and
                    // 1..60 is accepted after it, so the algorithm is chosen first.
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.SetQualityThresholds(2, 1, 6));
                    Assert.Equal(0, host.Api.SetQualityAlgorithm(BRATETIA.QualityAlgorithms.GBAlgorithm));
                    Assert.Equal(0, host.Api.SetQualityThresholds(2, 1, 60));
                    // Object 24 has two segments, so Index 2 is refused by each segment setter.
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.SetSegmentImageSize(24, 2, 300, 300));
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.SetSegmentQualityThresholds(24, 2, 1, 60));
                    // Index 3 lies past object 24's two segments as well, so the unavailability
                    // setter refuses it like the size and threshold setters.
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.SetSegmentUnavailabilityReason(24, 3, BRATETIA.UnavailabilityReason.Amputated));

                    // Fingers(60) draws one finger: slot width 800 / 3 = 266 px at x 266, 750 * 60
                    // / 100 = 450 px tall from y 125.
                    host.Scan(Host.Fingers(60));
                    Assert.Equal(0, host.Acquire(2, Auto));
                    Assert.Equal(new Size(300, 400), new Size(host.SizeX, host.SizeY));
                    host.Scan(Host.Fingers(60, 60, 60, 50));
                    // The expected 1600 x 1000 is not the refused 5000 x 1000, so the failed
                    // SetImageSize call did not apply its size to object 23.
                    Assert.Equal(0, host.Acquire(23, Auto | BRATETIA.AcquisitionOption.Segmentation));
                    Assert.Equal(new Size(1600, 1000), new Size(host.SizeX, host.SizeY));
                }
            });
        }

        [Fact]
        public void RolledFingerIsRolledAcrossAndAccepted()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    host.Scan(Host.Fingers(60));
                    // Only Autoaccept is passed, without Autocapture, yet no operator step is
                    // queued; the frame is expected at the drawn image's 800 x 750.
                    Assert.Equal(0, host.Acquire(12, BRATETIA.AcquisitionOption.Autoaccept));
                    Assert.Equal(new Size(800, 750), new Size(host.SizeX, host.SizeY));
                    Int32 quality;
                    // NFIQ grades run from 1 to 5, so any value in that range passes; a 0 or 6
                    // would show an unset or unmapped grade.
                    Assert.Equal(0, host.Api.GetIAFISQuality(12, BRATETIA.QualityAlgorithms.NFIQAlgorithm, out quality));
                    Assert.InRange(quality, 1, 5);
                }
            });
        }

        [Fact]
        public void SlapIsSegmentedIntoFingers()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    // Four slots of 800 / 9 = 88 px put the fingers at x 88, 264, 440 and 616,
                    // 450, 487, 450 and 337 px tall from y 125, the shortest rightmost.
                    host.Scan(Host.Fingers(60, 65, 60, 45));
                    Assert.Equal(0, host.Acquire(23, Auto | BRATETIA.AcquisitionOption.Segmentation));
                    // Rectangle.Empty has Right 0, so the first box only has to start past the
                    // image's left edge.
                    Rectangle previous = Rectangle.Empty;
                    for (Int32 i = 0; i < 4; i++)
                    {
                        Boolean available; Int32 reason, quality; Size size;
                        Rectangle box = host.Segment(i, out available, out reason, out quality, out size);
                        Assert.True(available);
                        Assert.InRange(quality, 1, 5);
                        // No segment size was set on object 23, so every segment image is expected
                        // at 500 x 500.
                        Assert.Equal(new Size(500, 500), size);
                        // Index to little, left to right on a right hand.
                        Assert.True(box.Left > previous.Right);
                        previous = box;
                    }
                }
            });
        }
            [Fact]
        public void DeclaredUnavailableFingerIsLeftOutAndTheOthersKeepTheirSizes()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    // Reason and size are set before the scan; finger 1 is also drawn with height
                    // 0, so its slot in the image is empty too.
                    Assert.Equal(0, host.Api.SetSegmentUnavailabilityReason(23, 1, BRATETIA.UnavailabilityReason.Amputated));
                    Assert.Equal(0, host.Api.SetSegmentImageSize(23, 3, 300, 300));
                    host.Scan(Host.Fingers(60, 0, 60, 45));
                    Assert.Equal(0, host.Acquire(23, Auto | BRATETIA.AcquisitionOption.Segmentation));
                    Boolean available; Int32 reason, quality; Size size;
                    host.Segment(1, out available, out reason, out quality, out size);
                    Assert.False(available);
                    Assert.Equal(BRATETIA.UnavailabilityReason.Amputated, reason);
                    // Segment 2 got no size of its own and keeps 500 x 500, so setting segment 3
                    // to 300 x 300 touched only that segment.
                    host.Segment(2, out available, out reason, out quality, out size);
                    Assert.Equal(new Size(500, 500), size);
                    host.Segment(3, out available, out reason, out quality, out size);
                    Assert.True(available);
                    Assert.Equal(new Size(300, 300), size);
                }
            });
        }

        [Fact]
        public void LiveSegmentationReleasesAutocaptureOnlyForACompleteSlap()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    UInt32 live = Auto | BRATETIA.AcquisitionOption.LiveSegmentsEval;
                    host.Scan(Host.Fingers(60, 65, 60, 45));
                    // A complete four-finger slap with no thresholds set passes live evaluation
                    // and finishes without any operator step.
                    Assert.Equal(0, host.Acquire(23, live));
                    Boolean available; Int32 reason, quality; Size size;
                    host.Segment(0, out available, out reason, out quality, out size);
                    Assert.True(available);

                    // Quality the live segments cannot reach: autocapture stays blocked until the
                    // timeout frees it, and the result is then left to the operator.
                    Assert.Equal(0, host.Api.SetLiveSegmEvalTimeout(1));
                    // Each of the four segments of object 23 gets the range 1 to 1.
                    for (Int32 i = 0; i < 4; i++) Assert.Equal(0, host.Api.SetSegmentQualityThresholds(23, i, 1, 1));
                    bool timedOut = false;
                    // The steps run in order: once Repeat is enabled, the message list is checked
                    // for the timeout entry and Skip is pressed; the confirmation that follows is
                    // answered OK, which yields Ret_SkipImage.
                    host.When(() => Host.Enabled("btnRepeat"), () =>
                    {
                        timedOut = Host.Find<System.Windows.Forms.ListView>("listViewMessages").FindItemWithText("Live segment evaluation timed out") != null;
                        Host.Find<System.Windows.Forms.Button>("btnSkip").PerformClick();
                    }).When(() => Host.Modal() != null, () => Host.Answer(System.Windows.Forms.DialogResult.OK));
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_SkipImage, host.Acquire(23, live));
                    Assert.True(timedOut);
                }
            });
        }
            [Fact]
        public void SequenceCheckMatchesFingersAcrossObjects()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host(Open: false))
                {
                    // Open: false lets the test set EquipmentMask before it starts the session
                    // itself with SequenceCheck.
                    StandInDevice.EquipmentMask = 0x8;
                    Assert.Equal(0, host.Api.StartSession(BRATETIA.AcquisitionModes.MultipleAcquisition, "P1", BRATETIA.SessionOption.SequenceCheck));
                    // The equipment log entry whose presence the test takes as a failed sequence
                    // check.
                    const string Failed = "LCD_SetPreloadedMessageOnStopScreen 31 0";
                    UInt32 options = Auto | BRATETIA.AcquisitionOption.Segmentation;
                    // Without segmentation a sequence check is impossible.
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Acquire(2, Auto));
                    Assert.Equal(BRATETIA.ErrorCodes.BRATETIA_ERR_Segmentation_Required, host.Api.GetErrorCode());

                    // Fingers taken for the first time are not compared: index and middle, then the right four.
                    host.Scan(Host.Fingers(60, 65, 0, 0));
                    Assert.Equal(0, host.Acquire(25, options));
                    host.Scan(Host.Fingers(60, 65, 60, 45));
                    Assert.Equal(0, host.Acquire(23, options));
                    Assert.DoesNotContain(Failed, StandInDevice.EquipmentLog);
                    host.Api.StopSession();
                    // The new session for the same "P1" reverses the order: the four-finger slap
                    // comes first, so the later two-finger slap of the same index and middle
                    // fingers is checked against it and passes.
                    Assert.Equal(0, host.Api.StartSession(BRATETIA.AcquisitionModes.MultipleAcquisition, "P1", BRATETIA.SessionOption.SequenceCheck));

                    host.Scan(Host.Fingers(60, 65, 60, 45));
                    Assert.Equal(0, host.Acquire(23, options));
                    // The same index and middle fingers again, as a two-finger slap.
                    host.Scan(Host.Fingers(60, 65, 0, 0));
                    Assert.Equal(0, host.Acquire(25, options));
                    Assert.DoesNotContain(Failed, StandInDevice.EquipmentLog);

                    // Other fingers in their place fail the check and wait for the operator.
                    host.Scan(Host.SpacedFingers(11, 50, 50, 0, 0, 0));
                    // The operator repeats once, then breaks and confirms, so Acquire ends with
                    // Ret_BreakSequence.
                    host.Click("btnRepeat").Click("btnBreak").When(() => Host.Modal() != null, () => Host.Answer(System.Windows.Forms.DialogResult.OK));
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_BreakSequence, host.Acquire(25, options));
                    Assert.Contains(Failed, StandInDevice.EquipmentLog);
                }
            });
        }
            [Fact]
        public void RollPreviewEndsByHandAndArtefactsHoldTheResult()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    // A solid stripe across the ridges leaves two artefact columns in the composite.
                    host.Scan(Host.Draw(400, 500, (g, w, h) =>
                    {
                        Host.Ridges(g, new Rectangle(100, 80, 200, 340));
                        g.FillRectangle(Brushes.Black, 190, 120, 20, 260);
                    }));
                    Assert.Equal(0, host.Api.SetArtefactsThresholds(0, 1));
                    string artefacts = null;
                    // Stop ends the preview; when Accept is enabled, the artefact label is read,
                    // then Accept is pressed. Acquire asserts that every step ran, so the result
                    // waited for Accept despite Autoaccept.
                    host.Click("btnStop")
                        .When(() => Host.Enabled("btnAccept"), () => { artefacts = Host.Find<System.Windows.Forms.Label>("lblArtefacsSize").Text; })
                        .Click("btnAccept");
                    Assert.Equal(0, host.Acquire(13, BRATETIA.AcquisitionOption.Autoaccept | BRATETIA.AcquisitionOption.RollPreviewManualStop));
                    Assert.Equal("2", artefacts);
                }
            });
        }
            [Fact]
        public void LeftSlapSegmentIndexesRunFromIndexToLittle()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    // Index 0 names the index finger on both hands; on a left hand it lies rightmost.
                    Assert.Equal(0, host.Api.SetSegmentImageSize(22, 0, 300, 300));
                    // This mirrors the right slap: the shortest finger, 337 px, is leftmost, and
                    // the rightmost slot holds a 450 px finger.
                    host.Scan(Host.Fingers(45, 60, 65, 60));
                    Assert.Equal(0, host.Acquire(22, Auto | BRATETIA.AcquisitionOption.Segmentation));
                    Boolean available; Int32 reason, quality; Size indexSize, littleSize;
                    Rectangle index = host.Segment(0, out available, out reason, out quality, out indexSize);
                    Rectangle little = host.Segment(3, out available, out reason, out quality, out littleSize);
                    // The rightmost box is the index finger at 450 px, taller than the 337 px
                    // little finger on the far left.
                    Assert.True(index.Left > little.Right);
                    Assert.True(index.Height > little.Height);
                    Assert.Equal(new Size(300, 300), indexSize);
                    Assert.Equal(new Size(500, 500), littleSize);
                }
            });
        }

        [Fact]
        public void AcquisitionOptionsMapToTheScannerOptionsItSupports()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    host.Scan(Host.Fingers(60));
                    Assert.Equal(0, host.Acquire(2, Auto | BRATETIA.AcquisitionOption.FullResPreview | BRATETIA.AcquisitionOption.HighSpeedPreview |
                                                    BRATETIA.AcquisitionOption.RollPreviewManualStop));
                    // The four acquisition options yield three scanner bits, read from the
                    // dialog's ScanOptions field after the call.
                    Assert.Equal(0x1u | 0x10u | 0x40u, (UInt32)Host.Field("ScanOptions"));
                    // On rolls no-preview comes before manual preview stop, and autocapture is left out.
                    Assert.Equal(0, host.Acquire(12, Auto | BRATETIA.AcquisitionOption.NoRollPreview | BRATETIA.AcquisitionOption.RollPreviewManualStop));
                    Assert.Equal(0x2u, (UInt32)Host.Field("ScanOptions"));
                    Assert.Equal(0, host.Acquire(12, Auto | BRATETIA.AcquisitionOption.RollPreviewType));
                    // RollPreviewType on its own maps to a different single bit than the
                    // no-preview case above.
                    Assert.Equal(0x8u, (UInt32)Host.Field("ScanOptions"));
                }
            });
        }
    }
}
