/*
 * Runs one acquisition from the command line. It takes an object ID from the first argument and
 * opens a multiple-acquisition session, passing "PERSON-1", with English as the language. It then
 * calls Acquire with segmentation, autocapture and autoaccept, and for a successful slap prints
 * each available segment's box and NFIQ quality. Every path that gets past StartSession ends in
 * StopSession. The exit code is the value Acquire returned, or Ret_Failure when the session does
 * not start.
 */
using System;
using System.Globalization;
using MELVENIX;

namespace MELVENIX.Example
{
    /// <summary>
    /// A host that takes one object (default 23, right four fingers) and prints the result.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static Int32 Main(String[] args)
        {
            // UInt32.Parse throws on text that is not an unsigned number, so a bad argument ends
            // the program before any API call.
            UInt32 ObjectID = args.Length > 0 ? UInt32.Parse(args[0]) : 23;
            BRATETIA Api = new BRATETIA();
            Api.SetLanguage(new CultureInfo("en"));

            // A failure here returns at once, so Acquire and StopSession are not reached.
            if (Api.StartSession(BRATETIA.AcquisitionModes.MultipleAcquisition, "PERSON-1", 0) != BRATETIA.ReturnCodes.Ret_Success)
                return Fail(Api, "StartSession");

            // This buffer holds 25,000,000 bytes (5000 × 5000) and goes to Acquire, whose out
            // values SizeX, SizeY and Dpi are printed next.
            Byte[] Image = new Byte[5000 * 5000];
            Int32 SizeX, SizeY, Dpi;
            Int32 Result = Api.Acquire(ObjectID, BRATETIA.AcquisitionOption.Segmentation | BRATETIA.AcquisitionOption.Autocapture |
                                       BRATETIA.AcquisitionOption.Autoaccept, Image, out SizeX, out SizeY, out Dpi);
            Console.WriteLine("Acquire: result {0}, image {1}x{2} at {3} dpi", Result, SizeX, SizeY, Dpi);
            // Only Ret_Failure prints the error, and Fail's return value is dropped here, so Main
            // still stops the session and returns Result. A result other than success or failure
            // skips both branches, and a success on a non-slap object prints no segments.
            if (Result == BRATETIA.ReturnCodes.Ret_Failure)
                Fail(Api, "Acquire");
            else if (Result == BRATETIA.ReturnCodes.Ret_Success && BRATETIA.IsSlap(ObjectID))
            {
                // Four-finger slaps have four segments, the other slaps two.
                Int32 Segments = (ObjectID == 22 || ObjectID == 23) ? 4 : 2;
                // For object 23 this asks for indices 0 to 3. The first index whose call does not
                // return Ret_Success ends the loop, and segments that come back unavailable are
                // skipped without output.
                for (Int32 Index = 0; Index < Segments; Index++)
                {
                    Boolean Available;
                    Int32 Left, Top, Right, Bottom, Reason, Quality, SegmSizeX, SegmSizeY, SegmDpi;
                    if (Api.GetSegmentationResult(Index, BRATETIA.QualityAlgorithms.NFIQAlgorithm, out Available, out Left, out Top, out Right, out Bottom,
                                                  out Reason, out Quality, null, out SegmSizeX, out SegmSizeY, out SegmDpi) != BRATETIA.ReturnCodes.Ret_Success)
                        break;
                    if (Available)
                        Console.WriteLine("Finger {0}: box {1},{2}-{3},{4}, NFIQ {5}", Index, Left, Top, Right, Bottom, Quality);
                }
            }

            Api.StopSession();
            return Result;
        }

        /// <summary>
        /// Prints the failing call's name with the API's error message and code, and returns
        /// Ret_Failure so the StartSession path can hand it back as the exit code.
        /// </summary>
        private static Int32 Fail(BRATETIA Api, String Call)
        {
            Console.WriteLine("{0} failed: {1} (error {2})", Call, Api.GetErrorMessage(), Api.GetErrorCode());
            return BRATETIA.ReturnCodes.Ret_Failure;
        }
    }
}
