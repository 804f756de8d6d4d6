/*
 * Test harness: Ui runs each test body on one STA thread and rethrows its failure or a hang to
 * xunit. Host resets the device and licence, opens a session, draws PNG images for the device to
 * scan, and passes them through an environment variable. Queued operator steps play one at a time
 * on a 40 ms WinForms timer while Api.Acquire blocks the same thread. Static helpers find the
 * acquisition dialog, any modal on top of it, its controls and its private fields by name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GBFINIMG_NET_WRAPPER;
using GBMSAPI_NET;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELVENIX.Tests
{
    /// <summary>Runs test bodies on one long-lived UI thread, as a host's main thread.</summary>
    internal static class Ui
    {
        /// <summary>
        /// Actions are taken in order by the single thread below, so test bodies never overlap.
        /// </summary>
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();

        static Ui()
        {
            // A failing step throws out of Acquire instead of opening the exception dialog.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            // STA is the apartment WinForms needs for its forms; the thread is a background
            // thread, so it does not keep the test process alive.
            Thread thread = new Thread(() => { foreach (Action a in Queue.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action body)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Queue.Add(() => { try { body(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                // Progress names the last step started, which shows where a hung acquisition
                // stopped.
                if (!done.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("UI step hung after " + Host.Progress);
            }
            // The exception caught on the UI thread is rethrown on the xunit thread, with the
            // original kept as the inner exception.
            if (error != null) throw new Exception(error.Message, error);
        }
    }

    /// <summary>
    /// A host with an open session behind the licence check, the stand-in device scanning an
    /// image the test draws, and a script of operator steps played while Acquire runs.
    /// </summary>
    internal class Host : IDisposable
    {
        public BRATETIA Api = new BRATETIA();
        /// <summary>
        /// The buffer Acquire writes every frame into, 3200 * 3000 = 9,600,000 bytes.
        /// </summary>
        public Byte[] Image = new Byte[3200 * 3000];
        public Int32 SizeX, SizeY, Dpi;
        public static string Progress = "";
        private readonly List<string> Drawn = new List<string>();
        private readonly List<KeyValuePair<Func<bool>, Action>> Steps = new List<KeyValuePair<Func<bool>, Action>>();

        public Host(UInt32 SessionOptions = 0, Int32 Mode = BRATETIA.AcquisitionModes.MultipleAcquisition, bool Open = true)
        {
            StandInDevice.Reset();
            // Licence result 0 is set before StartSession; Dispose sets 2 after StopSession.
            NW_GBFINIMG_ProcessImage.StandInSetLicenseResult(0);
            Api.SetLanguage(new CultureInfo("en"));
            if (Open)
                Assert.Equal(0, Api.StartSession(Mode, "P1", SessionOptions));
        }

        public void Dispose()
        {
            Api.StopSession();
            NW_GBFINIMG_ProcessImage.StandInSetLicenseResult(2);
            Environment.SetEnvironmentVariable(StandInDevice.ImageVariable, null);
            // Every path handed to Scan is deleted here, so each drawn image lives as long as its
            // Host.
            Drawn.ForEach(File.Delete);
        }

        /// <summary>Fingers side by side: dark ridges on a light ground, each Heights[i] percent tall.</summary>
        public static string Fingers(params int[] Heights)
        {
            return SpacedFingers(7, Heights);
        }

        public static string SpacedFingers(int RidgeSpacing, params int[] Heights)
        {
            return Draw(800, 750, (g, w, h) =>
            {
                // Heights.Length fingers plus gaps make 2n + 1 slots. For Fingers(60, 65) this
                // gives fw = 800 / 5 = 160, fingers at x 160 and 480, 450 and 487 px tall from y
                // 125.
                int fw = w / (Heights.Length * 2 + 1);
                for (int i = 0; i < Heights.Length; i++)
                    if (Heights[i] > 0)
                        Ridges(g, new Rectangle(fw + i * 2 * fw, h / 6, fw, h * Heights[i] / 100), RidgeSpacing);
            });
        }

        public static string Draw(int w, int h, Action<Graphics, int, int> Paint)
        {
            string path = Path.Combine(Path.GetTempPath(), "melvenix-" + Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bmp = new Bitmap(w, h))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Ground at 230 and ridges at 30 lie on either side of Imaging.DarkLevel 128.
                g.Clear(Color.FromArgb(230, 230, 230));
                Paint(g, w, h);
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        public static void Ridges(Graphics g, Rectangle r, int Spacing = 7)
        {
            using (GraphicsPath clip = new GraphicsPath())
            using (Pen pen = new Pen(Color.FromArgb(30, 30, 30), 3))
            {
                clip.AddEllipse(r);
                g.SetClip(clip);
                // Each line drops 3 px across the finger and is clipped to the ellipse, so the
                // finger shows ridges inside an oval outline.
                for (int y = r.Top; y < r.Bottom; y += Spacing) g.DrawLine(pen, r.Left, y, r.Right, y + 3);
                g.ResetClip();
            }
        }

        public void Scan(string ImagePath)
        {
            // The device reads the image from this environment variable; Dispose clears it.
            Environment.SetEnvironmentVariable(StandInDevice.ImageVariable, ImagePath);
            Drawn.Add(ImagePath);
        }

        /// <summary>When the condition holds during Acquire, the action runs (steps in order).</summary>
        public Host When(Func<bool> Condition, Action Action)
        {
            Steps.Add(new KeyValuePair<Func<bool>, Action>(Condition, Action));
            return this;
        }

        public Host Click(string Button)
        {
            return When(() => Enabled(Button), () => Find<Button>(Button).PerformClick());
        }

        public Int32 Acquire(UInt32 ObjectID, UInt32 Options)
        {
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 40 })
            {
                int next = 0;
                Exception failed = null;
                timer.Tick += (s, e) =>
                {
                    // A failed step ends Acquire with its exception.
                    if (failed != null) { timer.Stop(); throw new Exception("step failed", failed); }
                    // Only the next step's condition is tested, so a later step waits even if its
                    // condition already holds.
                    if (next >= Steps.Count || !Steps[next].Key()) return;
                    Progress = "step " + next + " of object " + ObjectID;
                    Action step = Steps[next++].Value;
                    // Posted, so that a modal dialog the step opens does not stop the script.
                    Dialog.BeginInvoke((Action)(() => { try { step(); } catch (Exception x) { failed = x; } }));
                };
                timer.Start();
                Int32 result = Api.Acquire(ObjectID, Options, Image, out SizeX, out SizeY, out Dpi);
                // Every queued step must have run before Acquire returned; the list is then
                // emptied for the next call.
                Assert.True(next == Steps.Count, "operator steps left: " + (Steps.Count - next));
                Steps.Clear();
                return result;
            }
        }

        /// <summary>
        /// Segment Index of the last acquisition: its box, and through the outs the rest. Areas
        /// without an image of their own (interdigital, phalanges, joints) are read WithImage false.
        /// </summary>
        public Rectangle Segment(Int32 Index, out Boolean Available, out Int32 Reason, out Int32 Quality, out Size ImageSize, bool WithImage = true)
        {
            Int32 l, t, r, b, sx, sy, dpi;
            Assert.Equal(0, Api.GetSegmentationResult(Index, BRATETIA.QualityAlgorithms.NFIQAlgorithm, out Available, out l, out t, out r, out b,
                                                      out Reason, out Quality, WithImage ? new Byte[1000 * 1000] : null, out sx, out sy, out dpi));
            ImageSize = new Size(sx, sy);
            return Rectangle.FromLTRB(l, t, r, b);
        }

        public static Form Dialog
        {
            // Found by type name among the open forms, so it is null when no acquisition dialog is
            // shown.
            get { return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "AcquisitionForm"); }
        }

        /// <summary>The modal dialog on top of the acquisition dialog, if any.</summary>
        public static Form Modal(string TypeName = null)
        {
            // OpenForms lists forms in the order they opened, so the last visible one is the
            // topmost modal.
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name != "AcquisitionForm" &&
                                                                         (TypeName == null || f.GetType().Name == TypeName) && f.Visible);
        }

        public static T Find<T>(string Name, Form In = null) where T : Control
        {
            Control[] found = (In ?? Dialog).Controls.Find(Name, true);
            return found.Length == 0 ? null : (T)found[0];
        }

        public static bool Enabled(string Name)
        {
            // False while a modal is open, so a Click step waits until the confirmation is
            // answered.
            return Dialog != null && Modal() == null && Find<Control>(Name).Enabled;
        }

        public static string Message
        {
            get { return Find<Label>("lblMessage").Text; }
        }

        public static object Field(string Name)
        {
            return Dialog.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Dialog);
        }

        public static void Answer(DialogResult Result)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it and returns that
            // result to the caller.
            Modal().DialogResult = Result;
        }
    }
}
