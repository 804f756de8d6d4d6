/*
 * Checks the BRATETIA settings and session calls: each refused call returns Ret_Failure and leaves
 * an error code for GetErrorCode and a text in the current language for GetErrorMessage. The tests
 * cover the ranges the setters accept, the after-start callback, opening and stopping sessions,
 * the scanner and license checks, and the version, error texts and logging. Several tests set
 * static values on StandInDevice or NW_GBFINIMG_ProcessImage and then depend on the order of the
 * calls that follow.
 */
using System;
using System.Globalization;
using System.IO;
using GBFINIMG_NET_WRAPPER;
using GBMSAPI_NET;
using log4net;
using log4net.Appender;
using Xunit;

namespace MELVENIX.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettersValidateAndReportLocalizedErrors()
        {
            BRATETIA api = new BRATETIA();
            // A null culture is refused with Invalid_Parameter; English is then set so that
            // message texts further on can be compared.
            Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, api.SetLanguage(null));
            Assert.Equal(BRATETIA.ErrorCodes.BRATETIA_ERR_Invalid_Parameter, api.GetErrorCode());
            Assert.Equal(0, api.SetLanguage(new CultureInfo("en")));
            // 56 is refused, and the message read next is in the English that was just set.
            Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, api.SetInclinationThreshold(56));
            Assert.Equal("Invalid parameter.", api.GetErrorMessage());

            // Too small a window is refused but kept, with negative positions as 0.
            Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, api.SetWindowSizeAndPosition(-5, 10, 800, 900, false));
            Int32 left, top, width, height; Boolean maximized;
            api.GetWindowSizeAndPosition(out left, out top, out width, out height, out maximized);
            Assert.Equal(new[] { 0, 10, 800, 900 }, new[] { left, top, width, height });
            Assert.False(maximized);

            // A first value of 14 is refused; below, -1 is accepted while -2 is not, so -1 is the
            // only negative value that passes here.
            Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, api.SetArtefactsThresholds(14, 7));
            Assert.Equal(0, api.SetArtefactsThresholds(-1, 7));
            Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, api.SetArtefactsThresholds(-2, 7));
            Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, api.SetQualityAlgorithm(3));
            Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, api.SetPatternValidityThreshold(101));
            Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, api.SetLowerPalmCompletenessThresholds(90, 80));
            Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, api.SetLiveSegmEvalTimeout(-1));
            // 0 is accepted even though -1 just above is refused.
            Assert.Equal(0, api.SetLiveSegmEvalTimeout(0));
        }

        [Fact]
        public void AfterStartCallbackThatFailsEndsTheAcquisition()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host())
                {
                    IntPtr seen = IntPtr.Zero;
                    // The callback stores the pointer it receives and returns false, so the 42
                    // given to the setter must come back unchanged.
                    host.Api.SetAfterStartCallback(p => { seen = p; return false; }, new IntPtr(42));
                    host.Scan(Host.Fingers(60));
                    // The false return makes Acquire fail with a code and message of its own.
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Acquire(2, BRATETIA.AcquisitionOption.Autocapture));
                    Assert.Equal(new IntPtr(42), seen);
                    Assert.Equal(BRATETIA.ErrorCodes.BRATETIA_ERR_AfterStartCallback_Failed, host.Api.GetErrorCode());
                    Assert.Equal("The after-start callback failed.", host.Api.GetErrorMessage());
                }
            });
        }

        [Fact]
        public void SessionKeepsTheDialogGeometryAndShowsTheLogoAtStop()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host(Open: false))
                {
                    // With Open set to false, these device settings are in place before the test
                    // opens the session itself.
                    StandInDevice.EquipmentMask = 0x8;
                    StandInDevice.SetResolution1000Dpi(true);
                    // A height of 700 is refused and 800 is accepted at the same width; the second
                    // call's result is not checked, but the geometry read after StopSession shows
                    // it was kept.
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.SetWindowSizeAndPosition(10, 20, 1100, 700, false));
                    host.Api.SetWindowSizeAndPosition(10, 20, 1100, 800, false);
                    Assert.Equal(0, host.Api.StartSession(BRATETIA.AcquisitionModes.SingleAcquisition, "P1", 0));
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.StartSession(BRATETIA.AcquisitionModes.SingleAcquisition, "P1", 0));
                    Assert.Equal(BRATETIA.ErrorCodes.BRATETIA_ERR_Session_Already_Open, host.Api.GetErrorCode());
                    // The device's 1000 dpi feature is reported even by a refused Acquire.
                    Int32 x, y, dpi;
                    // Even with no options and a one-byte buffer, dpi is still written as 1000
                    // from the device setting.
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.Acquire(32, 0, new Byte[1], out x, out y, out dpi));
                    Assert.Equal(1000, dpi);
                    Assert.Equal(0, host.Api.StopSession());
                    // StopSession leaves LCD_SetLogoScreen in EquipmentLog, and a new StartSession
                    // succeeds after it.
                    Assert.Contains("LCD_SetLogoScreen", StandInDevice.EquipmentLog);
                    Int32 left, top, width, height; Boolean maximized;
                    host.Api.GetWindowSizeAndPosition(out left, out top, out width, out height, out maximized);
                    Assert.Equal(new[] { 10, 20, 1100, 800 }, new[] { left, top, width, height });
                    Assert.Equal(0, host.Api.StartSession(BRATETIA.AcquisitionModes.SingleAcquisition, "P1", 0));
                }
            });
        }

        [Fact]
        public void UnlicensedOrBasicScannersAndClosedSessionsAreRefused()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host(Open: false))
                {
                    Int32 x, y, dpi;
                    // No session is open yet, because the Host was built with Open set to false.
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.Acquire(2, 0, new Byte[1], out x, out y, out dpi));
                    Assert.Equal(BRATETIA.ErrorCodes.BRATETIA_ERR_Session_Not_Open, host.Api.GetErrorCode());
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.StartSession(7, "P1", 0));
                    Assert.Equal(BRATETIA.ErrorCodes.BRATETIA_ERR_Invalid_Parameter, host.Api.GetErrorCode());

                    // Each refused StartSession leaves no session open, so the next attempt in
                    // this sequence is free to succeed once the device name and license result
                    // allow it.
                    StandInDevice.DeviceName = "DSB84";
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.StartSession(0, "P1", 0));
                    Assert.Equal(BRATETIA.ErrorCodes.BRATETIA_ERR_Full_Enhanced_SDK_Not_Supported, host.Api.GetErrorCode());

                    StandInDevice.DeviceName = "MSA84";
                    // License result 2 gives the same text as an unsupported scanner, 1 gives a
                    // USB driver error with code 0, and 0 lets the session start.
                    NW_GBFINIMG_ProcessImage.StandInSetLicenseResult(2);
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.StartSession(0, "P1", 0));
                    Assert.Equal("This scanner does not support the full enhanced SDK.", host.Api.GetErrorMessage());
                    NW_GBFINIMG_ProcessImage.StandInSetLicenseResult(1);
                    Assert.Equal(BRATETIA.ReturnCodes.Ret_Failure, host.Api.StartSession(0, "P1", 0));
                    Assert.Equal("USB driver error (0)", host.Api.GetErrorMessage());

                    NW_GBFINIMG_ProcessImage.StandInSetLicenseResult(0);
                    Assert.Equal(0, host.Api.StartSession(0, "P1", 0));
                }
            });
        }

        [Fact]
        public void VersionErrorTextsAndLogs()
        {
            BRATETIA api = new BRATETIA();
            api.SetLanguage(new CultureInfo("en"));
            Int32 major, minor, build, revision;
            api.GetVersion(out major, out minor, out build, out revision);
            // The four parts from GetVersion must equal the version of the assembly that holds
            // BRATETIA.
            Assert.Equal(typeof(BRATETIA).Assembly.GetName().Version, new Version(major, minor, build, revision));

            // The function name is appended in parentheses after the text for the code; an unknown
            // code such as 999 becomes Unknown error with its number.
            Assert.Equal("The scanner was not found. (Init)", api.GetMSAPIErrorMessage("Init",
                BRATETIA.ErrorCodes.GBMSAPI_NET_ERROR_CODE_DEVICE_NOT_FOUND));
            Assert.Equal("Unknown error (999) (Init)", api.GetMSAPIErrorMessage("Init", 999));

            // A new folder named by a GUID keeps BRATETIA.log files from earlier runs out of the
            // line count.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string previous = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                BRATETIA.LogToFile("first");
                BRATETIA.LogToFile("second");
                // LogToFile appends to BRATETIA.log in the current directory, so two calls give
                // two lines, each ending in a dash and the message.
                string[] lines = File.ReadAllLines(Path.Combine(folder, "BRATETIA.log"));
                Assert.Equal(2, lines.Length);
                Assert.EndsWith(" - second", lines[1]);
            }
            finally
            {
                // The current directory is shared by the whole process, so it is restored even
                // when an assert fails.
                Environment.CurrentDirectory = previous;
            }

            MemoryAppender appender = new MemoryAppender();
            // The MemoryAppender is attached to the log4net repository of the Log.Logger assembly
            // and keeps events in logging order; LogError carries its exception as
            // ExceptionObject.
            log4net.Config.BasicConfigurator.Configure(LogManager.GetRepository(typeof(Log.Logger).Assembly), appender);
            Log.Logger.LogInfo("started");
            Log.Logger.LogError("failed", new InvalidOperationException("cause"));
            var events = appender.GetEvents();
            Assert.Equal("started", events[0].RenderedMessage);
            Assert.Equal("cause", events[1].ExceptionObject.Message);
        }
    }
}
