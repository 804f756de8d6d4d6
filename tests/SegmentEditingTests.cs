/*
 * Edits segment boxes the way an operator would during an acquisition, and checks the results once
 * the acquisition ends. Mouse events reach the image through the protected handlers of Control,
 * and context menu items are chosen through reflection on the form's fields. Segment boxes are
 * read from the form's SegmData list through ViewBox. Each test registers a chain of When steps on
 * the Host before calling Acquire, and these steps have run by the time Acquire returns, because
 * the asserts after it read values that the steps set.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MELVENIX.Tests
{
    public class SegmentEditingTests
    {
        /// <summary>
        /// Finds non-public instance members: the protected mouse handlers of Control and the
        /// private menu tracker.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>A mouse event on the image (0 down, 1 move, 2 up), as the operator's mouse gives it.</summary>
        private static void MouseOnImage(int Event, MouseButtons Button, Point At)
        {
            string[] names = { "OnMouseDown", "OnMouseMove", "OnMouseUp" };
            // Event indexes names, so only 0, 1 and 2 are valid; the event is passed straight to
            // the handler of pboxImage with a click count of 1 and a wheel delta of 0.
            typeof(Control).GetMethod(names[Event], Hidden).Invoke(Host.Find<PictureBox>("pboxImage"), new object[] { new MouseEventArgs(Button, 1, At.X, At.Y, 0) });
        }

        /// <summary>Chooses an item of the open context menu: the menu closes and the item acts.</summary>
        private static void Choose(string Menu, Func<MenuItem, bool> Item)
        {
            Menu menu = (Menu)Host.Field(Menu);
            object tracker = typeof(Menu).GetField("tracker", Hidden).GetValue(menu);
            tracker.GetType().GetMethod("Deactivate", Hidden).Invoke(tracker, null);
            // First throws if no item matches, so a menu without the wanted item fails the test at
            // this point.
            menu.MenuItems.Cast<MenuItem>().First(Item).PerformClick();
        }

        /// <summary>The on-screen box of segment slot Index.</summary>
        private static Rectangle ViewBox(int Index)
        {
            // The box is read through the BoundingBox field of slot Index in SegmData at the
            // moment of the call, so a value read before a drag and one read after it can be
            // compared.
            object segment = ((IList)Host.Field("SegmData"))[Index];
            object box = segment.GetType().GetField("BoundingBox").GetValue(segment);
            return (Rectangle)box.GetType().GetField("ViewRect").GetValue(box);
        }

        /// <summary>
        /// Integer division rounds down: a box at (10, 20) sized 5 by 7 gives (12, 23).
        /// </summary>
        private static Point Center(Rectangle r) { return new Point(r.X + r.Width / 2, r.Y + r.Height / 2); }

        [Fact]
        public void SegmentsAreRemovedFoundAgainViewedAndDragged()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    host.Scan(Host.Fingers(60, 65, 60, 45));
                    Point index = Point.Empty;
                    Rectangle little = Rectangle.Empty;
                    Size viewed = Size.Empty;
                    // The locals index, little and viewed are set by these steps and read by later
                    // steps or by the asserts after Acquire. Slot 0 is right-clicked and removed;
                    // a right-click on the same point then opens the find menu instead, whose
                    // Index item brings the segment back.
                    host.When(() => Host.Enabled("btnAccept"), () => { index = Center(ViewBox(0)); MouseOnImage(0, MouseButtons.Right, index); })
                        .When(() => true, () => Choose("popEditSegmMenu", m => m == Host.Field("mnuRemoveSegm")))
                        .When(() => Host.Enabled("btnAccept"), () => MouseOnImage(0, MouseButtons.Right, index))
                        .When(() => true, () => Choose("popFindSegmMenu", m => m.Text == "Index"))
                        .When(() => Host.Enabled("btnAccept"), () => MouseOnImage(0, MouseButtons.Right, Center(ViewBox(1))))
                        .When(() => true, () => Choose("popEditSegmMenu", m => m == Host.Field("mnuViewSegm")))
                        .When(() => Host.Modal("ViewSegmForm") != null, () =>
                        {
                            // The view dialog holds a single PictureBox, and its image size is
                            // kept for the assert before the dialog is answered OK.
                            viewed = Host.Modal().Controls.OfType<PictureBox>().Single().Image.Size;
                            Host.Answer(DialogResult.OK);
                        })
                        .When(() => Host.Enabled("btnAccept"), () =>
                        {
                            little = ViewBox(3);
                            Point grip = Center(little);
                            // A move with no button, a press, a move 20 pixels down and a release
                            // at that point; the asserted shift of slot 3 by exactly 20 comes from
                            // this drag.
                            MouseOnImage(1, MouseButtons.None, grip);
                            MouseOnImage(0, MouseButtons.Left, grip);
                            MouseOnImage(1, MouseButtons.Left, new Point(grip.X, grip.Y + 20));
                            MouseOnImage(2, MouseButtons.Left, new Point(grip.X, grip.Y + 20));
                        })
                        .Click("btnAccept");
                    Assert.Equal(0, host.Acquire(23, BRATETIA.AcquisitionOption.Autocapture | BRATETIA.AcquisitionOption.Segmentation));
                    Assert.Equal(new Size(500, 500), viewed);
                    // little was read before the drag, so the box of slot 3 must now sit exactly
                    // 20 pixels lower.
                    Assert.Equal(little.Y + 20, ViewBox(3).Y);
                    Boolean available;
                    // Slot 0 was removed and then found again, so it must report available.
                    host.Segment(0, out available, out _, out _, out _);
                    Assert.True(available);
                }
            });
        }

        [Fact]
        public void OutsideOfTheBoxIsClearedOnAnAmbiguousSingleFinger()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    // Two fingers where one is expected: the widest is kept, the other cleared by hand.
                    host.Scan(Host.Draw(800, 1000, (g, w, h) =>
                    {
                        Host.Ridges(g, new Rectangle(150, 200, 220, 600));
                        Host.Ridges(g, new Rectangle(450, 250, 120, 500));
                    }));
                    host.Api.SetImageSize(2, 800, 1000);
                    // Right-clicks inside slot 0 and chooses to clear everything outside that box
                    // before accepting.
                    host.When(() => Host.Enabled("btnAccept"), () => MouseOnImage(0, MouseButtons.Right, Center(ViewBox(0))))
                        .When(() => true, () => Choose("popEditSegmMenu", m => m == Host.Field("mnuClearOutside")))
                        .Click("btnAccept");
                    Assert.Equal(0, host.Acquire(2, BRATETIA.AcquisitionOption.Autocapture | BRATETIA.AcquisitionOption.Segmentation));
                    // Only the kept finger's columns hold ridges now.
                    int[] dark = Enumerable.Range(0, host.SizeX).Where(x => Enumerable.Range(0, host.SizeY).Any(y => host.Image[y * host.SizeX + x] < 128)).ToArray();
                    Assert.NotEmpty(dark);
                    // The strips span x 150 to 370 and 450 to 570: the kept one alone spans 220
                    // columns and both together 420, so a span under 260 shows the narrow strip
                    // was cleared.
                    Assert.True(dark.Last() - dark.First() < 260);
                }
            });
        }
    }
}
