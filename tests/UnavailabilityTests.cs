/*
 * Checks that a session built with AskUnavailabilityReason asks for reasons through its dialog: on
 * Skip, where Cancel keeps the scan going, and on Accept of a slap with one finger missing.
 * Reasons are picked by their labels and come back as codes from GetUnavailabilityReason or
 * Segment.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MELVENIX.Tests
{
    public class UnavailabilityTests
    {
        private static Control[] Controls(Control Parent)
        {
            // Depth first, each control comes before its children, so combo boxes nested inside
            // panels of the dialog are found as well.
            return Parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c))).ToArray();
        }

        /// <summary>Picks a reason label in each row of the reason dialog, then answers OK.</summary>
        private static void AnswerReasons(string Reason)
        {
            Form dialog = Host.Modal("UnavailabilityReasonForm");
            foreach (ComboBox box in Controls(dialog).OfType<ComboBox>())
                box.SelectedItem = Reason;
            // Setting DialogResult on a modal form closes it, here with the OK button's result and
            // without clicking the button.
            dialog.DialogResult = Host.Find<Button>("btnOk", dialog).DialogResult;
        }

        [Fact]
        public void ReasonsAreAskedOnSkipAndOnAcceptOfAnIncompleteSlap()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host(BRATETIA.SessionOption.AskUnavailabilityReason))
                {
                    host.Scan(Host.Fingers(60));
                    host.Click("btnSkip").When(() => Host.Modal("UnavailabilityReasonForm") != null, () => AnswerReasons("Bandaged"));
                    // Skip returns Ret_SkipImage, and the Bandaged label is stored as the
                    // Unprintable code.
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_SkipImage, host.Acquire(7, 0));
                    Int32 reason;
                    Assert.Equal(0, host.Api.GetUnavailabilityReason(7, out reason));
                    Assert.Equal(BRATETIA.UnavailabilityReason.Unprintable, reason);

                    // Cancel keeps the scan open; the reasons are asked again on the next Skip.
                    host.Click("btnSkip").When(() => Host.Modal("UnavailabilityReasonForm") != null, () => Host.Answer(DialogResult.Cancel))
                        .When(() => Host.Enabled("btnStop"), () => Host.Find<Button>("btnStop").PerformClick())
                        .Click("btnAccept");
                    Assert.Equal(0, host.Acquire(8, 0));

                    // Three fingers of four, segmented as an incomplete slap: the little finger
                    // gets its reason when the operator accepts.
                    host.Scan(Host.Fingers(60, 65, 60, 0));
                    host.Click("btnAccept").When(() => Host.Modal("UnavailabilityReasonForm") != null, () => AnswerReasons("Amputated"));
                    Assert.Equal(0, host.Acquire(23, BRATETIA.AcquisitionOption.Autocapture | BRATETIA.AcquisitionOption.Segmentation |
                                                     BRATETIA.AcquisitionOption.AutoIncompleteSlapSegm));
                    Boolean available;
                    // Slot 3 has no drawn finger, so it is unavailable with the reason picked in
                    // the dialog, while slot 2 stays available.
                    host.Segment(3, out available, out reason, out _, out _);
                    Assert.False(available);
                    Assert.Equal(BRATETIA.UnavailabilityReason.Amputated, reason);
                    host.Segment(2, out available, out _, out _, out _);
                    Assert.True(available);
                }
            });
        }
    }
}
