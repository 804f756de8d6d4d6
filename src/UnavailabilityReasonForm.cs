/*
 * Builds, at load time, a two-column table with one name label and one reason drop-down per list
 * item, followed by OK and Cancel, and preselects each item's current reason. On closing with OK,
 * it maps each drop-down's selected index through Reasons and stores the result on the matching
 * item. That relies on ReasonBoxes and UnavailabilityReasonList having the same order and length.
 * Every visible text is localized through the owner form's MSGUIRef.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MELVENIX
{
    /// <summary>
    /// Asks the operator why each listed finger or object could not be captured. OK writes the
    /// chosen reasons back into UnavailabilityReasonList; Cancel or the close box leaves them.
    /// </summary>
    internal class UnavailabilityReasonForm : Form
    {
        /// <summary>
        /// Items are changed in place on OK, so the caller reads the results from the same objects
        /// it put in.
        /// </summary>
        public List<BRATETIA.UnavailabilityReasonListItem> UnavailabilityReasonList = new List<BRATETIA.UnavailabilityReasonListItem>();

        private AcquisitionForm OwnerForm;
        /// <summary>
        /// Holds one box per list item, in list order; index i here pairs with
        /// UnavailabilityReasonList[i] when the form closes.
        /// </summary>
        private List<ComboBox> ReasonBoxes = new List<ComboBox>();
        // The reasons offered, in the order of their labels.
        private static readonly Int32[] Reasons = { BRATETIA.UnavailabilityReason.Amputated, BRATETIA.UnavailabilityReason.Unprintable };

        public UnavailabilityReasonForm(AcquisitionForm Owner)
        {
            this.OwnerForm = Owner;
            this.Text = Owner.MSGUIRef.GetLocalizedString("Specify_Unavailability_Reason");
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.AutoSize = true;
            // GrowAndShrink lets the dialog take the size of the table added in OnLoad.
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        /// <summary>One row for each item of UnavailabilityReasonList, which the caller fills before showing.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            BRATETIA MSGUIRef = OwnerForm.MSGUIRef;
            TableLayoutPanel Table = new TableLayoutPanel();
            Table.AutoSize = true;
            // With two columns, controls fill row by row: first the two headers, then a name and
            // its box for each item, then OK and Cancel on the last row.
            Table.ColumnCount = 2;
            Table.Padding = new Padding(8);
            Table.Controls.Add(new Label { Text = MSGUIRef.GetLocalizedString("Finger"), AutoSize = true });
            Table.Controls.Add(new Label { Text = MSGUIRef.GetLocalizedString("Unavailability_Reason"), AutoSize = true });
            foreach (BRATETIA.UnavailabilityReasonListItem Item in UnavailabilityReasonList)
            {
                Table.Controls.Add(new Label { Text = Item.ObjectName, AutoSize = true, Anchor = AnchorStyles.Left });
                ComboBox cboReason = new ComboBox();
                cboReason.DropDownStyle = ComboBoxStyle.DropDownList;
                cboReason.Width = 160;
                // Entry order must match Reasons: entry 0 stands for Amputated and entry 1 for
                // Unprintable.
                cboReason.Items.Add(MSGUIRef.GetLocalizedString("Amputated"));
                cboReason.Items.Add(MSGUIRef.GetLocalizedString("Bandaged"));
                // A reason not found in Reasons gives -1, which becomes 0 and preselects the first
                // entry. An item whose reason is Unprintable preselects entry 1.
                cboReason.SelectedIndex = Math.Max(0, Array.IndexOf(Reasons, Item.Reason));
                ReasonBoxes.Add(cboReason);
                Table.Controls.Add(cboReason);
            }

            Button btnOk = new Button { Name = "btnOk", Text = MSGUIRef.GetLocalizedString("btnOk"), DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Name = "btnCancel", Text = MSGUIRef.GetLocalizedString("btnCancel"), DialogResult = DialogResult.Cancel };
            Table.Controls.Add(btnOk);
            Table.Controls.Add(btnCancel);
            // Enter presses OK and Escape presses Cancel, and each closes the dialog with its
            // button's DialogResult.
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
            this.Controls.Add(Table);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                for (Int32 i = 0; i < ReasonBoxes.Count; i++)
                    UnavailabilityReasonList[i].Reason = Reasons[ReasonBoxes[i].SelectedIndex];
            }
            base.OnFormClosing(e);
        }
    }
}
