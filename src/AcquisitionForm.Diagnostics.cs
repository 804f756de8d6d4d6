/*
 * Turns the scanner's diagnostic bit masks into on-screen feedback for the acquisition form, and
 * names the object being scanned. GetScannedObjectName maps the numeric ID of the current scanned
 * object to a localized label. DisplayDiagnostic compares the current scanner mask LastDiagnostic
 * and segmentation mask PostProcessDiag with the copies saved at its previous call. It adds or
 * removes list entries only for bits that changed, updates the dry/wet label, colours the list by
 * the worst active condition, and may send one preloaded message to an attached LCD. It then saves
 * the current masks, so each call depends on the masks having been saved by the call before it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GBMSAPI_NET.GBMSAPI_NET_LibraryFunctions;

namespace MELVENIX
{
    /// <summary>
    /// This form is shown while acquisition is in progress
    /// </summary>
    internal partial class AcquisitionForm : Form
    {
        /// <summary>
        /// Returns the localized display name for ScannedObject.ScannedObjectID, or an empty string
        /// for any ID that has no case, such as 0, 32 or anything above 107. Cases are matched by
        /// value, so their order in the switch has no effect. For example, ID 85 yields the
        /// Rolled_Thenar_Left text even though it sits between the cases for 33 and 34.
        /// </summary>
        private String GetScannedObjectName()
        {
            // Every branch, including default, assigns Name, so it is always set before the
            // return.
            string Name;
            switch (ScannedObject.ScannedObjectID)
            {
                // IDs 1 to 10 are the flat single-finger keys, right hand first from thumb to
                // little. IDs 11 to 20 repeat the same order for the rolled keys.
                case 1: Name = MSGUIRef.GetLocalizedString("Flat_Right_Thumb"); break;
                case 2: Name = MSGUIRef.GetLocalizedString("Flat_Right_Index"); break;
                case 3: Name = MSGUIRef.GetLocalizedString("Flat_Right_Middle"); break;
                case 4: Name = MSGUIRef.GetLocalizedString("Flat_Right_Ring"); break;
                case 5: Name = MSGUIRef.GetLocalizedString("Flat_Right_Little"); break;
                case 6: Name = MSGUIRef.GetLocalizedString("Flat_Left_Thumb"); break;
                case 7: Name = MSGUIRef.GetLocalizedString("Flat_Left_Index"); break;
                case 8: Name = MSGUIRef.GetLocalizedString("Flat_Left_Middle"); break;
                case 9: Name = MSGUIRef.GetLocalizedString("Flat_Left_Ring"); break;
                case 10: Name = MSGUIRef.GetLocalizedString("Flat_Left_Little"); break;
                case 11: Name = MSGUIRef.GetLocalizedString("Rolled_Right_Thumb"); break;
                case 12: Name = MSGUIRef.GetLocalizedString("Rolled_Right_Index"); break;
                case 13: Name = MSGUIRef.GetLocalizedString("Rolled_Right_Middle"); break;
                case 14: Name = MSGUIRef.GetLocalizedString("Rolled_Right_Ring"); break;
                case 15: Name = MSGUIRef.GetLocalizedString("Rolled_Right_Little"); break;
                case 16: Name = MSGUIRef.GetLocalizedString("Rolled_Left_Thumb"); break;
                case 17: Name = MSGUIRef.GetLocalizedString("Rolled_Left_Index"); break;
                case 18: Name = MSGUIRef.GetLocalizedString("Rolled_Left_Middle"); break;
                case 19: Name = MSGUIRef.GetLocalizedString("Rolled_Left_Ring"); break;
                case 20: Name = MSGUIRef.GetLocalizedString("Rolled_Left_Little"); break;
                // IDs 21 to 23 are the multi-finger flat keys. IDs 24 and 25 appear further down,
                // after the palm IDs 26 to 31.
                case 21: Name = MSGUIRef.GetLocalizedString("Flat_Two_Thumbs"); break;
                case 22: Name = MSGUIRef.GetLocalizedString("Flat_Left_Four_Fingers"); break;
                case 23: Name = MSGUIRef.GetLocalizedString("Flat_Right_Four_Fingers"); break;
                case 26: Name = MSGUIRef.GetLocalizedString("Left_Upper_Half_Palm"); break;
                case 27: Name = MSGUIRef.GetLocalizedString("Right_Upper_Half_Palm"); break;
                case 28: Name = MSGUIRef.GetLocalizedString("Left_Lower_Half_Palm"); break;
                case 29: Name = MSGUIRef.GetLocalizedString("Right_Lower_Half_Palm"); break;
                case 30: Name = MSGUIRef.GetLocalizedString("Left_Writers_Palm"); break;
                case 31: Name = MSGUIRef.GetLocalizedString("Right_Writers_Palm"); break;
                case 24: Name = MSGUIRef.GetLocalizedString("Left_Slap_2"); break;
                case 25: Name = MSGUIRef.GetLocalizedString("Right_Slap_2"); break;
                case 33: Name = MSGUIRef.GetLocalizedString("Flat_Two_Indexes"); break;
                case 85: Name = MSGUIRef.GetLocalizedString("Rolled_Thenar_Left"); break;
                case 34: Name = MSGUIRef.GetLocalizedString("Rolled_Thenar_Right"); break;
                // In the joint, center, tip, up and down groups, the left-hand keys take the
                // higher five IDs of each block of ten. For example, 40 to 44 are left and 35 to
                // 39 are right.
                case 40: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Left_Thumb"); break;
                case 41: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Left_Index"); break;
                case 42: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Left_Middle"); break;
                case 43: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Left_Ring"); break;
                case 44: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Left_Little"); break;
                case 35: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Right_Thumb"); break;
                case 36: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Right_Index"); break;
                case 37: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Right_Middle"); break;
                case 38: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Right_Ring"); break;
                case 39: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Right_Little"); break;
                case 50: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Left_Thumb"); break;
                case 51: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Left_Index"); break;
                case 52: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Left_Middle"); break;
                case 53: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Left_Ring"); break;
                case 54: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Left_Little"); break;
                case 45: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Right_Thumb"); break;
                case 46: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Right_Index"); break;
                case 47: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Right_Middle"); break;
                case 48: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Right_Ring"); break;
                case 49: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Left_Side_Right_Little"); break;
                case 60: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Left_Thumb"); break;
                case 61: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Left_Index"); break;
                case 62: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Left_Middle"); break;
                case 63: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Left_Ring"); break;
                case 64: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Left_Little"); break;
                case 55: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Right_Thumb"); break;
                case 56: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Right_Index"); break;
                case 57: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Right_Middle"); break;
                case 58: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Right_Ring"); break;
                case 59: Name = MSGUIRef.GetLocalizedString("Plain_Joint_Right_Side_Right_Little"); break;
                case 70: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Left_Thumb"); break;
                case 71: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Left_Index"); break;
                case 72: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Left_Middle"); break;
                case 73: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Left_Ring"); break;
                case 74: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Left_Little"); break;
                case 65: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Right_Thumb"); break;
                case 66: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Right_Index"); break;
                case 67: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Right_Middle"); break;
                case 68: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Right_Ring"); break;
                case 69: Name = MSGUIRef.GetLocalizedString("Rolled_Joint_Center_Right_Little"); break;
                case 80: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Left_Thumb"); break;
                case 81: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Left_Index"); break;
                case 82: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Left_Middle"); break;
                case 83: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Left_Ring"); break;
                case 84: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Left_Little"); break;
                case 75: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Right_Thumb"); break;
                case 76: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Right_Index"); break;
                case 77: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Right_Middle"); break;
                case 78: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Right_Ring"); break;
                case 79: Name = MSGUIRef.GetLocalizedString("Rolled_Tip_Right_Little"); break;
                case 91: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Left_Thumb"); break;
                case 92: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Left_Index"); break;
                case 93: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Left_Middle"); break;
                case 94: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Left_Ring"); break;
                case 95: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Left_Little"); break;
                case 86: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Right_Thumb"); break;
                case 87: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Right_Index"); break;
                case 88: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Right_Middle"); break;
                case 89: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Right_Ring"); break;
                case 90: Name = MSGUIRef.GetLocalizedString("Rolled_Up_Right_Little"); break;
                case 101: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Left_Thumb"); break;
                case 102: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Left_Index"); break;
                case 103: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Left_Middle"); break;
                case 104: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Left_Ring"); break;
                case 105: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Left_Little"); break;
                case 96: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Right_Thumb"); break;
                case 97: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Right_Index"); break;
                case 98: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Right_Middle"); break;
                case 99: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Right_Ring"); break;
                case 100: Name = MSGUIRef.GetLocalizedString("Rolled_Down_Right_Little"); break;
                // The hypothenar keys use 106 and 107, the highest IDs mapped here.
                case 106: Name = MSGUIRef.GetLocalizedString("Rolled_Hypothenar_Left"); break;
                case 107: Name = MSGUIRef.GetLocalizedString("Rolled_Hypothenar_Right"); break;
                // An unmapped ID produces an empty string rather than an exception or a lookup of
                // some fallback key.
                default: Name = ""; break;
            }
            return Name;
        }

        /// <summary>
        /// Refreshes the diagnostic list, the dry/wet label, the list colour and the LCD message
        /// from the current masks. Scanner bits are tested against LastDiagnostic and segmentation
        /// bits against PostProcessDiag. Each list entry is edge-triggered by XOR with the stored
        /// previous mask: it is added once when its bit turns on and removed once when it turns
        /// off. Nothing happens to it while the bit stays unchanged.
        /// </summary>
        private void DisplayDiagnostic()
        {
            // One local is reused for every entry. Each block builds a new DiagnosticItem, so no
            // item object is shared between blocks.
            DiagnosticItem Item;
            // Holds the number of the preloaded LCD message to show, with 0 meaning none. Only
            // segmentation bits that turned on during this call set it. The first one set wins,
            // because later blocks write it only while it is still 0.
            byte PRLMessage = 0;

            // Display roll and scanner diagnostics
            // Display if diagnostic bit is set and previous bit was not set
            // Clear will diagnostic if bit has gone from set to clear

            // Display errors in Red
            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00000001))
            {
                // Example: a previous mask of 0x00000003 and a current mask of 0x00000002 give XOR
                // 0x00000001. This block runs and, because bit 0x1 is now clear, removes the
                // surface entry, while the failure entry at 0x2 is left untouched.
                Item = new DiagnosticItem(0x00000001,
                    MSGUIRef.GetLocalizedString("Diag_Scanner_Surface_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Scanner_Surface_Long"));

                // The XOR test only says that the bit changed. This second test on the current
                // mask decides whether it turned on or off.
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00000001))
                {
                    // The entry is added because the bit has just turned on. Unchanged bits skip
                    // the whole block, so the entry is not added again on later calls while the
                    // bit stays set.
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    // Remove is given a freshly built item, so it finds the listed entry only if
                    // DiagnosticItem equality treats items with the same contents as equal. If
                    // nothing matches, the list is left as it is.
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00000002))
            {
                // The scanner failure bit 0x2 uses the same add-on-set, remove-on-clear pattern as
                // the surface bit, and it also counts as an error when the list colour is chosen.
                Item = new DiagnosticItem(0x00000002,
                    MSGUIRef.GetLocalizedString("Diag_Scanner_Failure_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Scanner_Failure_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00000002))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00000004))
            {
                // Bits 0x4, 0x8 and 0x10 follow the same pattern. All three are in the error group
                // used for the red colour below.
                Item = new DiagnosticItem(0x00000004,
                    MSGUIRef.GetLocalizedString("Diag_Composition_Slow_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Composition_Slow_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00000004))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00000008))
            {
                Item = new DiagnosticItem(0x00000008,
                    MSGUIRef.GetLocalizedString("Diag_Finger_Sliding_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Finger_Sliding_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00000008))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00000010))
            {
                Item = new DiagnosticItem(0x00000010,
                    MSGUIRef.GetLocalizedString("Diag_External_Light_Short"),
                    MSGUIRef.GetLocalizedString("Diag_External_Light_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00000010))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // The roll bits sit higher in the mask at 0x00020000, 0x00040000 and 0x00080000, and
            // all three are treated as errors for colouring.
            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00020000))
            {
                Item = new DiagnosticItem(0x00020000,
                    MSGUIRef.GetLocalizedString("Diag_Improper_Roll_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Improper_Roll_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00020000))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00040000))
            {
                Item = new DiagnosticItem(0x00040000,
                    MSGUIRef.GetLocalizedString("Diag_Too_Fast_Roll_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Too_Fast_Roll_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00040000))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00080000))
            {
                Item = new DiagnosticItem(0x00080000,
                    MSGUIRef.GetLocalizedString("Diag_Too_Narrow_Roll_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Too_Narrow_Roll_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00080000))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Flat finger out of region messages
            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00000020))
            {
                // The four flat out-of-region bits, 0x20 to 0x100, share one long text and differ
                // only in their short text. Each bit is still added and removed as its own entry,
                // built with its own bit value.
                Item = new DiagnosticItem(0x00000020,
                    MSGUIRef.GetLocalizedString("Diag_Finger_Out_Region_Left_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Flat_Finger_Out_Region_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00000020))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00000040))
            {
                Item = new DiagnosticItem(0x00000040,
                    MSGUIRef.GetLocalizedString("Diag_Finger_Out_Region_Right_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Flat_Finger_Out_Region_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00000040))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00000080))
            {
                Item = new DiagnosticItem(0x00000080,
                    MSGUIRef.GetLocalizedString("Diag_Finger_Out_Region_Top_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Flat_Finger_Out_Region_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00000080))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00000100))
            {
                // This displaced-down entry reuses the flat out-of-region long text rather than
                // having its own.
                Item = new DiagnosticItem(0x00000100,
                    MSGUIRef.GetLocalizedString("Diag_Finger_Displaced_Down_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Flat_Finger_Out_Region_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00000100))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Roll finger out of region messages
            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00100000))
            {
                // The roll out-of-region bits, 0x00100000 to 0x00800000, reuse the same short
                // texts as the flat ones but carry direction-specific long texts. They count as
                // warnings, not errors.
                Item = new DiagnosticItem(0x00100000,
                    MSGUIRef.GetLocalizedString("Diag_Finger_Out_Region_Left_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Roll_Finger_Out_Region_Left_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00100000))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00200000))
            {
                Item = new DiagnosticItem(0x00200000,
                    MSGUIRef.GetLocalizedString("Diag_Finger_Out_Region_Right_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Roll_Finger_Out_Region_Right_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00200000))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00400000))
            {
                Item = new DiagnosticItem(0x00400000,
                    MSGUIRef.GetLocalizedString("Diag_Finger_Out_Region_Top_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Roll_Finger_Out_Region_Top_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00400000))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x00800000))
            {
                Item = new DiagnosticItem(0x00800000,
                    MSGUIRef.GetLocalizedString("Diag_Finger_Displaced_Down_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Roll_Finger_Displaced_Down_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x00800000))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            if (BRATETIA.CheckMask(LastDiagnostic ^ PrevDiagnostic, 0x20000000))
            {
                // Bit 0x20000000 is coloured as a warning below, unlike the roll bits at
                // 0x00020000 to 0x00080000, which are errors.
                Item = new DiagnosticItem(0x20000000,
                    MSGUIRef.GetLocalizedString("Diag_Too_Short_Vert_Roll_Short"),
                    MSGUIRef.GetLocalizedString("Diag_Too_Short_Vert_Roll_Long"));
                if (BRATETIA.CheckMask(LastDiagnostic, 0x20000000))
                {
                    lstDiag.Items.Add(Item);
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Unlike the list entries above, the dry and wet checks read only the current mask.
            // They run on every call while the condition holds, so the label is rewritten and the
            // LCD icon is sent again each time.
            if (BRATETIA.CheckMask(LastDiagnostic, BRATETIA.VerificationDiagnosticMask.GB_DIAG_TOO_DRY))
            {
                // The text is set even when panDryWet is hidden; only the label's visibility
                // depends on the panel.
                lblDryWet.Text = MSGUIRef.GetLocalizedString("Diag_Dry_Finger_Short");
                if (panDryWet.Visible)
                {
                    lblDryWet.Visible = true;
                    // If a LCD is attached and LiveScan isn't using it to show progress
                    // show the diagnostic on that.
                    if (LCDPresent && !Acquiring)
                        GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetWetDryFingerDiagnosticIconOnStopScreen(78);
                }
            }

            // If both the dry and wet bits are set, this block runs second, so the wet text
            // replaces the dry text. The LCD then receives the dry icon call followed by the wet
            // icon call.
            if (BRATETIA.CheckMask(LastDiagnostic, 0x02000000) )
            {
                lblDryWet.Text = MSGUIRef.GetLocalizedString("Diag_Wet_Finger_Short");
                if (panDryWet.Visible)
                {
                    lblDryWet.Visible = true;
                    // If a LCD is attached and LiveScan isn't using it to show progress
                    // show the diagnostic on that.
                    if (LCDPresent && !Acquiring)
                        GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetWetDryFingerDiagnosticIconOnStopScreen(79);
                }
            }

            // Clear the dry/wet label if it's visible and no message
            if (!BRATETIA.CheckMask(LastDiagnostic, BRATETIA.VerificationDiagnosticMask.GB_DIAG_TOO_DRY) 
                && !BRATETIA.CheckMask(LastDiagnostic, 0x02000000)
                && panDryWet.Visible)
            {
                // The label is hidden only while the panel is visible. With the panel hidden, the
                // label keeps the text and visibility it already had.
                lblDryWet.Visible = false;
            }

            // Segmentation diagnostics

            // Plain four fingers
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag, 
                PostProcessDiagnostic.Diag_InvalidPattern))
            {
                // The segmentation blocks apply the same edge test to PostProcessDiag against
                // PrevPostProcessDiag. They use one localized key for both the short and the long
                // text.
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_InvalidPattern,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Invalid_Pattern"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Invalid_Pattern"));
                // The set-or-clear direction is read from the current PostProcessDiag, just as the
                // scanner blocks read LastDiagnostic.
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_InvalidPattern))
                {
                    lstDiag.Items.Add(Item);
                    // This is set without checking for 0 because it is the first block that writes
                    // PRLMessage, so the value is still 0 here. Moving this block below another
                    // writer would change which message takes priority.
                    PRLMessage = 25;
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Plain Four Fingers Incomplete
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag, 
                PostProcessDiagnostic.Diag_IncompletePattern))
            {
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_IncompletePattern,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Incomplete_Pattern"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Incomplete_Pattern"));
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_IncompletePattern))
                {
                    lstDiag.Items.Add(Item);
                    // Example: if the incomplete pattern and inclination bits both turn on in the
                    // same call, this block sets 24 and the inclination block keeps it. The LCD is
                    // then sent 24, not 23.
                    if (PRLMessage == 0)
                        PRLMessage = 24;
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Finger inclination
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag,
                PostProcessDiagnostic.Diag_Inclination))
            {
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_Inclination,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Finger_Inclination"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Finger_Inclination"));
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_Inclination))
                {
                    lstDiag.Items.Add(Item);
                    // A bit that was already set on the previous call skips this block, so it
                    // cannot claim PRLMessage. Only conditions that are new in this call compete
                    // for the LCD message.
                    if (PRLMessage == 0)
                        PRLMessage = 23;
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Suspicious slaps
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag,
                PostProcessDiagnostic.Diag_SegmAmbiguousSlap))
            {
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_SegmAmbiguousSlap,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Ambiguous_Slap"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Ambiguous_Slap"));
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_SegmAmbiguousSlap))
                {
                    lstDiag.Items.Add(Item);
                    // Ambiguous slap is coloured as an error, but its LCD message still ranks
                    // below the pattern and inclination messages, because only the order of the
                    // blocks decides which message wins.
                    if (PRLMessage == 0)
                        PRLMessage = 71;
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Incomplete Slaps
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag,
                PostProcessDiagnostic.Diag_SegmIncompleteSlap))
            {
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_SegmIncompleteSlap,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Incomplete_Slap"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Incomplete_Slap"));
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_SegmIncompleteSlap))
                {
                    lstDiag.Items.Add(Item);
                    if (PRLMessage == 0)
                        PRLMessage = 72;
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Incomplete Slaps
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag,
                PostProcessDiagnostic.Diag_SegmPossibleIncompleteSlap))
            {
                // This block tests the possible-incomplete-slap bit. That bit is coloured as a
                // warning, while the incomplete-slap bit in the previous block is an error.
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_SegmPossibleIncompleteSlap,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Possible_Incomplete_Slap"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Possible_Incomplete_Slap"));
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_SegmPossibleIncompleteSlap))
                {
                    lstDiag.Items.Add(Item);
                    if (PRLMessage == 0)
                        PRLMessage = 73;
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Left/Right mixups
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag,
                PostProcessDiagnostic.Diag_LeftRightMixup))
            {
                // A confirmed left/right mixup is an error, whereas the possible mixup in the next
                // block is only a warning.
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_LeftRightMixup,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Left_Right_Mixup"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Left_Right_Mixup"));
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_LeftRightMixup))
                {
                    lstDiag.Items.Add(Item);
                    if (PRLMessage == 0)
                        PRLMessage = 66;
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Possible Left/Right mixups
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag,
                PostProcessDiagnostic.Diag_PossibleLeftRightMixup))
            {
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_PossibleLeftRightMixup,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Possible_Left_Right_Mixup"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Possible_Left_Right_Mixup"));
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_PossibleLeftRightMixup))
                {
                    lstDiag.Items.Add(Item);
                    if (PRLMessage == 0)
                        PRLMessage = 67;
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Missing Phalanges
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag,
                PostProcessDiagnostic.Diag_MissingPhalange))
            {
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_MissingPhalange,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Missing_Phalange"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Missing_Phalange"));
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_MissingPhalange))
                {
                    lstDiag.Items.Add(Item);
                    // Missing phalange, missing interdigital and incomplete pattern all set
                    // message 24. Whichever of the three wins, the LCD receives the same message.
                    if (PRLMessage == 0)
                        PRLMessage = 24;
                }
                else
                {
                    // A bit that turns off only removes its entry and never sets PRLMessage. A
                    // call in which segmentation bits only clear sends no LCD message.
                    lstDiag.Items.Remove(Item);
                }
            }

            // Missing interdiagital
            if (BRATETIA.CheckMask(PostProcessDiag ^ PrevPostProcessDiag,
                PostProcessDiagnostic.Diag_MissingInterdigital))
            {
                Item = new DiagnosticItem(PostProcessDiagnostic.Diag_MissingInterdigital,
                    MSGUIRef.GetLocalizedString("Segm_Diag_Missing_Interdigital"),
                    MSGUIRef.GetLocalizedString("Segm_Diag_Missing_Interdigital"));
                if (BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_MissingInterdigital))
                {
                    lstDiag.Items.Add(Item);
                    if (PRLMessage == 0)
                        PRLMessage = 24;
                }
                else
                {
                    lstDiag.Items.Remove(Item);
                }
            }

            // Set the color of the diagnostic list box
            Color DiagForeColor = SystemColors.Window;

            // Errors
            if (BRATETIA.CheckMask(LastDiagnostic, 0x00000001) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00000002) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00000004) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00000008) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00000010) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00020000) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00040000) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00080000) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_SegmAmbiguousSlap) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_SegmIncompleteSlap) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_LeftRightMixup))
            {
                // Red is chosen if any error bit is currently set, whether or not it changed
                // during this call. The test reads the live masks, not the entries in the list.
                DiagForeColor = Color.Red;
            }

            // Warnings
            if (BRATETIA.CheckMask(LastDiagnostic, 0x00000020) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00000040) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00000080) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00000100) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00100000) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00200000) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00400000) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x00800000) ||
                BRATETIA.CheckMask(LastDiagnostic, 0x20000000) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_InvalidPattern) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_IncompletePattern) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_Inclination) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_PossibleLeftRightMixup) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_SegmPossibleIncompleteSlap) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_MissingPhalange) ||
                BRATETIA.CheckMask(PostProcessDiag, PostProcessDiagnostic.Diag_MissingInterdigital))
            {
                // Yellow is used only when no error bit is set, so errors take precedence. With no
                // bit from either group set, the list keeps the system window colour.
                if (DiagForeColor != Color.Red)
                    DiagForeColor = Color.Yellow;
            }

            // The chosen colour is applied as the list's background, so the whole list box turns
            // red or yellow rather than just its text.
            lstDiag.BackColor = DiagForeColor;
            // If a LCD is attached and LiveScan isn't using it to show progress
            // show the diagnostic on that.
            if (LCDPresent && !Acquiring && PRLMessage != 0)
                GBMSAPI_NET_ExternalDevicesControlRoutines.GBMSAPI_NET_VUI_LCD_SetPreloadedMessageOnStopScreen(PRLMessage, 1);

            // Saving the masks last makes the next call compare against what this call displayed.
            // Without this, entries for bits that stay set would be added again on every call.
            // Saving earlier would make every XOR test above see no change.
            PrevDiagnostic = LastDiagnostic;
            // The segmentation mask is saved the same way. Both saves run even when nothing
            // changed, which leaves the stored values as they were.
            PrevPostProcessDiag = PostProcessDiag;
        }
    }
}
