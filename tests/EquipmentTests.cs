/*
 * Checks the device's equipment with pedal, sound, LEDs and LCD enabled: an LCD button press
 * accepts a capture, the LCD repeat button starts a new scan, and a pedal press held just over 300
 * ms accepts. The test then reads StandInDevice.EquipmentLog for the sound, LCD and indicator
 * entries it expects.
 */
using System;
using System.Diagnostics;
using GBMSAPI_NET;
using Xunit;

namespace MELVENIX.Tests
{
    public class EquipmentTests
    {
        private const string Repeating = "LCD_SetPreloadedMessageOnStopScreen 69 0";

        [Fact]
        public void LcdButtonAndPedalAcceptAndTheDeviceSignals()
        {
            Ui.Run(() =>
            {
                using (Host host = new Host(Open: false))
                {
                    // Pedal, sound, LEDs and LCD.
                    StandInDevice.EquipmentMask = 0xF;
                    Assert.Equal(0, host.Api.StartSession(BRATETIA.AcquisitionModes.MultipleAcquisition, "P1", 0));
                    host.Scan(Host.Fingers(60));
                    UInt32 options = BRATETIA.AcquisitionOption.Autocapture | BRATETIA.AcquisitionOption.Sound;
                    // The LCD button is pressed only once Accept is enabled, so the capture is
                    // already waiting when the press comes.
                    host.When(() => Host.Enabled("btnAccept"), () => StandInDevice.PressLcdButton(24));
                    Assert.Equal(0, host.Acquire(2, options));
                    Assert.Contains("Sound 50 2 1", StandInDevice.EquipmentLog);
                    Assert.Contains("LCD_SetPreloadedMessageOnStopScreen 70 0", StandInDevice.EquipmentLog);
                    Assert.Contains("SetFingerIndicatorVUIState 1023 0", StandInDevice.EquipmentLog);

                    // The LCD's repeat button scans again; a short press of the pedal accepts.
                    Stopwatch held = new Stopwatch();
                    // The pedal goes down only once the repeat entry is in the log and Accept is
                    // enabled again. Conditions are polled on 40 ms ticks, so the press lasts a
                    // little over 300 ms before release.
                    host.When(() => Host.Enabled("btnAccept"), () => StandInDevice.PressLcdButton(32))
                        .When(() => Host.Enabled("btnAccept") && StandInDevice.EquipmentLog.Contains(Repeating), () => { StandInDevice.PedalPressed = true; held.Start(); })
                        .When(() => held.ElapsedMilliseconds > 300, () => StandInDevice.PedalPressed = false);
                    Assert.Equal(0, host.Acquire(2, options));
                    Assert.Contains(Repeating, StandInDevice.EquipmentLog);
                }
            });
        }
    }
}
