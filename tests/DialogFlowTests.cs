/*
 * Walks one manual acquisition of object 7 through each way it can end (Accept, Skip, Break, Back
 * and the form's close box) and checks the return code for each. Options 0 turn off autocapture
 * and autoaccept, so every result comes from the queued clicks and the answers given to the
 * confirmation dialogs.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace MELVENIX.Tests
{
    public class DialogFlowTests
    {
        [Fact]
        public void RepeatSkipBreakBackAndCloseBoxGiveTheirResults()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    host.Scan(Host.Fingers(60));
                    // Manual capture: Stop takes the frame, Repeat scans again, Accept keeps it.
                    host.Click("btnStop").Click("btnRepeat").Click("btnStop").Click("btnAccept");
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Success, host.Acquire(7, 0));

                    // Skip, Back and Break each open a confirmation; answering OK closes it and
                    // sets the matching return code.
                    host.Click("btnSkip").When(() => Host.Modal() != null, () => Host.Answer(DialogResult.OK));
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_SkipImage, host.Acquire(7, 0));

                    // A cancelled confirmation leaves the scan running.
                    host.Click("btnBreak").When(() => Host.Modal() != null, () => Host.Answer(DialogResult.Cancel))
                        .Click("btnBreak").When(() => Host.Modal() != null, () => Host.Answer(DialogResult.OK));
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_BreakSequence, host.Acquire(7, 0));

                    host.Click("btnBack").When(() => Host.Modal() != null, () => Host.Answer(DialogResult.OK));
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_GoBack, host.Acquire(7, 0));

                    // The close box asks to break the sequence.
                    host.When(() => Host.Enabled("btnStop"), () => Host.Dialog.Close())
                        .When(() => Host.Modal() != null, () => Host.Answer(DialogResult.OK));
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_BreakSequence, host.Acquire(7, 0));
                }
            });
        }
    }
}
