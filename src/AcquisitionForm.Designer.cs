namespace MELVENIX
{
    partial class AcquisitionForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcquisitionForm));
            this.panImageSpace = new System.Windows.Forms.Panel();
            this.panImage = new System.Windows.Forms.Panel();
            this.lblStartMessage = new System.Windows.Forms.Label();
            this.pboxImage = new System.Windows.Forms.PictureBox();
            this.panInfo = new System.Windows.Forms.Panel();
            this.grpScanningOptions = new System.Windows.Forms.GroupBox();
            this.panRotate180 = new System.Windows.Forms.Panel();
            this.chkRotate180 = new System.Windows.Forms.CheckBox();
            this.chkDryFingerImageEnhancement = new System.Windows.Forms.CheckBox();
            this.btnBack = new System.Windows.Forms.Button();
            this.imgLstButtonIcons = new System.Windows.Forms.ImageList(this.components);
            this.chkAdvancedView = new System.Windows.Forms.CheckBox();
            this.grpEvaluation = new System.Windows.Forms.GroupBox();
            this.panDryWet = new System.Windows.Forms.Panel();
            this.lblDryWet = new System.Windows.Forms.Label();
            this.imageListDryWetWarning = new System.Windows.Forms.ImageList(this.components);
            this.panArtefacts = new System.Windows.Forms.Panel();
            this.thresholdsLegendArtefacts = new MELVENIX.Legend.ThresholdsLegend();
            this.lblArtefacsSize = new System.Windows.Forms.Label();
            this.lblArtefacs = new System.Windows.Forms.Label();
            this.panContrast = new System.Windows.Forms.Panel();
            this.thresholdProgressBarContrast = new MELVENIX.NFIQExplorer.ThresholdProgressBar();
            this.lblContrast = new System.Windows.Forms.Label();
            this.panIAFISQuality = new System.Windows.Forms.Panel();
            this.thresholdsLegendQuality = new MELVENIX.Legend.ThresholdsLegend();
            this.lblIAFISQualityValue = new System.Windows.Forms.Label();
            this.lblIAFISQuality = new System.Windows.Forms.Label();
            this.panScanningCompleteness = new System.Windows.Forms.Panel();
            this.thresholdProgressBarCompleteness = new MELVENIX.NFIQExplorer.ThresholdProgressBar();
            this.lblScanningCompleteness = new System.Windows.Forms.Label();
            this.listViewMessages = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.imageListMessages = new System.Windows.Forms.ImageList(this.components);
            this.grpScanningInfo = new System.Windows.Forms.GroupBox();
            this.lblFrameRate = new System.Windows.Forms.Label();
            this.lblCurrentNominalFrameRate = new System.Windows.Forms.Label();
            this.btnSkip = new System.Windows.Forms.Button();
            this.grpScannedObject = new System.Windows.Forms.GroupBox();
            this.lblScannedObject = new System.Windows.Forms.Label();
            this.pboxScannedObject = new System.Windows.Forms.PictureBox();
            this.grpPersonID = new System.Windows.Forms.GroupBox();
            this.lblPersonID = new System.Windows.Forms.Label();
            this.btnAccept = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnBreak = new System.Windows.Forms.Button();
            this.btnRepeat = new System.Windows.Forms.Button();
            this.panBottom = new System.Windows.Forms.Panel();
            this.grpDiagnostic = new System.Windows.Forms.GroupBox();
            this.btnHelpDiag = new System.Windows.Forms.Button();
            this.lstDiag = new System.Windows.Forms.ListBox();
            this.imgLstSegmentIcons = new System.Windows.Forms.ImageList(this.components);
            this.popFindSegmMenu = new System.Windows.Forms.ContextMenu();
            this.popEditSegmMenu = new System.Windows.Forms.ContextMenu();
            this.mnuRemoveSegm = new System.Windows.Forms.MenuItem();
            this.mnuViewSegm = new System.Windows.Forms.MenuItem();
            this.mnuClearOutside = new System.Windows.Forms.MenuItem();
            this.imgLstHands = new System.Windows.Forms.ImageList(this.components);
            this.panTop = new System.Windows.Forms.Panel();
            this.lblMessage = new System.Windows.Forms.Label();
            this.toolTipButtons = new System.Windows.Forms.ToolTip(this.components);
            this.ListenerTimer = new System.Windows.Forms.Timer(this.components);
            this.panImageSpace.SuspendLayout();
            this.panImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pboxImage)).BeginInit();
            this.panInfo.SuspendLayout();
            this.grpScanningOptions.SuspendLayout();
            this.panRotate180.SuspendLayout();
            this.grpEvaluation.SuspendLayout();
            this.panDryWet.SuspendLayout();
            this.panArtefacts.SuspendLayout();
            this.panContrast.SuspendLayout();
            this.panIAFISQuality.SuspendLayout();
            this.panScanningCompleteness.SuspendLayout();
            this.grpScanningInfo.SuspendLayout();
            this.grpScannedObject.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pboxScannedObject)).BeginInit();
            this.grpPersonID.SuspendLayout();
            this.panBottom.SuspendLayout();
            this.grpDiagnostic.SuspendLayout();
            this.panTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panImageSpace
            // 
            this.panImageSpace.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panImageSpace.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panImageSpace.Controls.Add(this.panImage);
            this.panImageSpace.Location = new System.Drawing.Point(393, 65);
            this.panImageSpace.Name = "panImageSpace";
            this.panImageSpace.Size = new System.Drawing.Size(617, 556);
            this.panImageSpace.TabIndex = 7;
            this.panImageSpace.Resize += new System.EventHandler(this.panImageSpace_Resize);
            // 
            // panImage
            // 
            this.panImage.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.panImage.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.panImage.Controls.Add(this.lblStartMessage);
            this.panImage.Controls.Add(this.pboxImage);
            this.panImage.Location = new System.Drawing.Point(95, 18);
            this.panImage.Name = "panImage";
            this.panImage.Size = new System.Drawing.Size(424, 396);
            this.panImage.TabIndex = 6;
            // 
            // lblStartMessage
            // 
            this.lblStartMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStartMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblStartMessage.Font = new System.Drawing.Font("Arial", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStartMessage.ForeColor = System.Drawing.Color.DarkBlue;
            this.lblStartMessage.Location = new System.Drawing.Point(-96, 195);
            this.lblStartMessage.Name = "lblStartMessage";
            this.lblStartMessage.Size = new System.Drawing.Size(613, 55);
            this.lblStartMessage.TabIndex = 1;
            this.lblStartMessage.Text = "lblStartMessage";
            this.lblStartMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblStartMessage.Visible = false;
            // 
            // pboxImage
            // 
            this.pboxImage.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.pboxImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pboxImage.Location = new System.Drawing.Point(0, 0);
            this.pboxImage.Margin = new System.Windows.Forms.Padding(0);
            this.pboxImage.Name = "pboxImage";
            this.pboxImage.Size = new System.Drawing.Size(424, 396);
            this.pboxImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pboxImage.TabIndex = 0;
            this.pboxImage.TabStop = false;
            this.pboxImage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pboxImage_MouseMove);
            this.pboxImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pboxImage_MouseDown);
            this.pboxImage.Paint += new System.Windows.Forms.PaintEventHandler(this.pboxImage_Paint);
            this.pboxImage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pboxImage_MouseUp);
            // 
            // panInfo
            // 
            this.panInfo.Controls.Add(this.grpScanningOptions);
            this.panInfo.Controls.Add(this.btnBack);
            this.panInfo.Controls.Add(this.chkAdvancedView);
            this.panInfo.Controls.Add(this.grpEvaluation);
            this.panInfo.Controls.Add(this.listViewMessages);
            this.panInfo.Controls.Add(this.grpScanningInfo);
            this.panInfo.Controls.Add(this.btnSkip);
            this.panInfo.Controls.Add(this.grpScannedObject);
            this.panInfo.Controls.Add(this.grpPersonID);
            this.panInfo.Controls.Add(this.btnAccept);
            this.panInfo.Controls.Add(this.btnStop);
            this.panInfo.Controls.Add(this.btnBreak);
            this.panInfo.Controls.Add(this.btnRepeat);
            this.panInfo.Dock = System.Windows.Forms.DockStyle.Left;
            this.panInfo.Location = new System.Drawing.Point(0, 0);
            this.panInfo.Name = "panInfo";
            this.panInfo.Size = new System.Drawing.Size(390, 734);
            this.panInfo.TabIndex = 8;
            // 
            // grpScanningOptions
            // 
            this.grpScanningOptions.Controls.Add(this.panRotate180);
            this.grpScanningOptions.Controls.Add(this.chkDryFingerImageEnhancement);
            this.grpScanningOptions.Location = new System.Drawing.Point(8, 293);
            this.grpScanningOptions.Name = "grpScanningOptions";
            this.grpScanningOptions.Size = new System.Drawing.Size(376, 72);
            this.grpScanningOptions.TabIndex = 15;
            this.grpScanningOptions.TabStop = false;
            this.grpScanningOptions.Text = "grpScanningOptions";
            // 
            // panRotate180
            // 
            this.panRotate180.Controls.Add(this.chkRotate180);
            this.panRotate180.Location = new System.Drawing.Point(9, 20);
            this.panRotate180.Name = "panRotate180";
            this.panRotate180.Size = new System.Drawing.Size(237, 21);
            this.panRotate180.TabIndex = 5;
            // 
            // chkRotate180
            // 
            this.chkRotate180.AutoSize = true;
            this.chkRotate180.Location = new System.Drawing.Point(3, 3);
            this.chkRotate180.Name = "chkRotate180";
            this.chkRotate180.Size = new System.Drawing.Size(102, 19);
            this.chkRotate180.TabIndex = 4;
            this.chkRotate180.Text = "chkRotate180";
            this.chkRotate180.UseVisualStyleBackColor = true;
            // 
            // chkDryFingerImageEnhancement
            // 
            this.chkDryFingerImageEnhancement.AutoSize = true;
            this.chkDryFingerImageEnhancement.Location = new System.Drawing.Point(12, 45);
            this.chkDryFingerImageEnhancement.Name = "chkDryFingerImageEnhancement";
            this.chkDryFingerImageEnhancement.Size = new System.Drawing.Size(210, 19);
            this.chkDryFingerImageEnhancement.TabIndex = 4;
            this.chkDryFingerImageEnhancement.Text = "chkDryFingerImageEnhancement";
            this.chkDryFingerImageEnhancement.UseVisualStyleBackColor = true;
            this.chkDryFingerImageEnhancement.CheckedChanged += new System.EventHandler(this.chkDryFingerImageEnhancement_CheckedChanged);
            // 
            // btnBack
            // 
            this.btnBack.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnBack.ImageKey = "Back.ico";
            this.btnBack.ImageList = this.imgLstButtonIcons;
            this.btnBack.Location = new System.Drawing.Point(200, 7);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(56, 48);
            this.btnBack.TabIndex = 3;
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // imgLstButtonIcons
            // 
            this.imgLstButtonIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstButtonIcons.ImageStream")));
            this.imgLstButtonIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLstButtonIcons.Images.SetKeyName(0, "Stop.ico");
            this.imgLstButtonIcons.Images.SetKeyName(1, "Ok.ico");
            this.imgLstButtonIcons.Images.SetKeyName(2, "Repeat.ico");
            this.imgLstButtonIcons.Images.SetKeyName(3, "Skip2.ico");
            this.imgLstButtonIcons.Images.SetKeyName(4, "Cancel3.ico");
            this.imgLstButtonIcons.Images.SetKeyName(5, "Back.ico");
            // 
            // chkAdvancedView
            // 
            this.chkAdvancedView.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkAdvancedView.Location = new System.Drawing.Point(8, 636);
            this.chkAdvancedView.Name = "chkAdvancedView";
            this.chkAdvancedView.Size = new System.Drawing.Size(376, 25);
            this.chkAdvancedView.TabIndex = 14;
            this.chkAdvancedView.Text = "chkAdvancedView";
            this.chkAdvancedView.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkAdvancedView.UseVisualStyleBackColor = true;
            this.chkAdvancedView.CheckedChanged += new System.EventHandler(this.chkAdvancedView_CheckedChanged);
            // 
            // grpEvaluation
            // 
            this.grpEvaluation.Controls.Add(this.panDryWet);
            this.grpEvaluation.Controls.Add(this.panArtefacts);
            this.grpEvaluation.Controls.Add(this.panContrast);
            this.grpEvaluation.Controls.Add(this.panIAFISQuality);
            this.grpEvaluation.Controls.Add(this.panScanningCompleteness);
            this.grpEvaluation.Location = new System.Drawing.Point(8, 371);
            this.grpEvaluation.Name = "grpEvaluation";
            this.grpEvaluation.Size = new System.Drawing.Size(376, 144);
            this.grpEvaluation.TabIndex = 8;
            this.grpEvaluation.TabStop = false;
            this.grpEvaluation.Text = "grpEvaluation";
            // 
            // panDryWet
            // 
            this.panDryWet.Controls.Add(this.lblDryWet);
            this.panDryWet.Location = new System.Drawing.Point(4, 14);
            this.panDryWet.Name = "panDryWet";
            this.panDryWet.Size = new System.Drawing.Size(366, 48);
            this.panDryWet.TabIndex = 19;
            // 
            // lblDryWet
            // 
            this.lblDryWet.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.lblDryWet.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblDryWet.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDryWet.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblDryWet.ImageKey = "WarningBig.bmp";
            this.lblDryWet.ImageList = this.imageListDryWetWarning;
            this.lblDryWet.Location = new System.Drawing.Point(6, 4);
            this.lblDryWet.Name = "lblDryWet";
            this.lblDryWet.Size = new System.Drawing.Size(355, 39);
            this.lblDryWet.TabIndex = 2;
            this.lblDryWet.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblDryWet.Visible = false;
            // 
            // imageListDryWetWarning
            // 
            this.imageListDryWetWarning.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDryWetWarning.ImageStream")));
            this.imageListDryWetWarning.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imageListDryWetWarning.Images.SetKeyName(0, "WarningBig.bmp");
            // 
            // panArtefacts
            // 
            this.panArtefacts.Controls.Add(this.thresholdsLegendArtefacts);
            this.panArtefacts.Controls.Add(this.lblArtefacsSize);
            this.panArtefacts.Controls.Add(this.lblArtefacs);
            this.panArtefacts.Location = new System.Drawing.Point(4, 99);
            this.panArtefacts.Name = "panArtefacts";
            this.panArtefacts.Size = new System.Drawing.Size(366, 31);
            this.panArtefacts.TabIndex = 17;
            this.panArtefacts.Visible = false;
            // 
            // thresholdsLegendArtefacts
            // 
            this.thresholdsLegendArtefacts.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.thresholdsLegendArtefacts.Location = new System.Drawing.Point(204, 4);
            this.thresholdsLegendArtefacts.Name = "thresholdsLegendArtefacts";
            this.thresholdsLegendArtefacts.Size = new System.Drawing.Size(159, 21);
            this.thresholdsLegendArtefacts.TabIndex = 17;
            // 
            // lblArtefacsSize
            // 
            this.lblArtefacsSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblArtefacsSize.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblArtefacsSize.Location = new System.Drawing.Point(100, 3);
            this.lblArtefacsSize.Name = "lblArtefacsSize";
            this.lblArtefacsSize.Size = new System.Drawing.Size(100, 22);
            this.lblArtefacsSize.TabIndex = 15;
            this.lblArtefacsSize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblArtefacs
            // 
            this.lblArtefacs.AutoSize = true;
            this.lblArtefacs.Location = new System.Drawing.Point(2, 8);
            this.lblArtefacs.Name = "lblArtefacs";
            this.lblArtefacs.Size = new System.Drawing.Size(64, 15);
            this.lblArtefacs.TabIndex = 16;
            this.lblArtefacs.Text = "lblArtefacs";
            // 
            // panContrast
            // 
            this.panContrast.Controls.Add(this.thresholdProgressBarContrast);
            this.panContrast.Controls.Add(this.lblContrast);
            this.panContrast.Location = new System.Drawing.Point(4, 14);
            this.panContrast.Name = "panContrast";
            this.panContrast.Size = new System.Drawing.Size(366, 48);
            this.panContrast.TabIndex = 13;
            // 
            // thresholdProgressBarContrast
            // 
            this.thresholdProgressBarContrast.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.thresholdProgressBarContrast.Location = new System.Drawing.Point(98, 3);
            this.thresholdProgressBarContrast.Name = "thresholdProgressBarContrast";
            this.thresholdProgressBarContrast.Size = new System.Drawing.Size(263, 42);
            this.thresholdProgressBarContrast.TabIndex = 14;
            // 
            // lblContrast
            // 
            this.lblContrast.AutoSize = true;
            this.lblContrast.Location = new System.Drawing.Point(2, 10);
            this.lblContrast.Name = "lblContrast";
            this.lblContrast.Size = new System.Drawing.Size(67, 15);
            this.lblContrast.TabIndex = 13;
            this.lblContrast.Text = "lblContrast";
            // 
            // panIAFISQuality
            // 
            this.panIAFISQuality.Controls.Add(this.thresholdsLegendQuality);
            this.panIAFISQuality.Controls.Add(this.lblIAFISQualityValue);
            this.panIAFISQuality.Controls.Add(this.lblIAFISQuality);
            this.panIAFISQuality.Location = new System.Drawing.Point(4, 63);
            this.panIAFISQuality.Name = "panIAFISQuality";
            this.panIAFISQuality.Size = new System.Drawing.Size(366, 30);
            this.panIAFISQuality.TabIndex = 18;
            this.panIAFISQuality.Visible = false;
            // 
            // thresholdsLegendQuality
            // 
            this.thresholdsLegendQuality.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.thresholdsLegendQuality.Location = new System.Drawing.Point(204, 4);
            this.thresholdsLegendQuality.Name = "thresholdsLegendQuality";
            this.thresholdsLegendQuality.Size = new System.Drawing.Size(159, 21);
            this.thresholdsLegendQuality.TabIndex = 15;
            // 
            // lblIAFISQualityValue
            // 
            this.lblIAFISQualityValue.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIAFISQualityValue.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIAFISQualityValue.Location = new System.Drawing.Point(100, 3);
            this.lblIAFISQualityValue.Name = "lblIAFISQualityValue";
            this.lblIAFISQualityValue.Size = new System.Drawing.Size(100, 22);
            this.lblIAFISQualityValue.TabIndex = 13;
            this.lblIAFISQualityValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblIAFISQuality
            // 
            this.lblIAFISQuality.AutoSize = true;
            this.lblIAFISQuality.Location = new System.Drawing.Point(2, 8);
            this.lblIAFISQuality.Name = "lblIAFISQuality";
            this.lblIAFISQuality.Size = new System.Drawing.Size(85, 15);
            this.lblIAFISQuality.TabIndex = 14;
            this.lblIAFISQuality.Text = "lblIAFISQuality";
            // 
            // panScanningCompleteness
            // 
            this.panScanningCompleteness.Controls.Add(this.thresholdProgressBarCompleteness);
            this.panScanningCompleteness.Controls.Add(this.lblScanningCompleteness);
            this.panScanningCompleteness.Location = new System.Drawing.Point(4, 65);
            this.panScanningCompleteness.Name = "panScanningCompleteness";
            this.panScanningCompleteness.Size = new System.Drawing.Size(366, 48);
            this.panScanningCompleteness.TabIndex = 14;
            // 
            // thresholdProgressBarCompleteness
            // 
            this.thresholdProgressBarCompleteness.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.thresholdProgressBarCompleteness.Location = new System.Drawing.Point(98, 1);
            this.thresholdProgressBarCompleteness.Name = "thresholdProgressBarCompleteness";
            this.thresholdProgressBarCompleteness.Size = new System.Drawing.Size(263, 42);
            this.thresholdProgressBarCompleteness.TabIndex = 14;
            // 
            // lblScanningCompleteness
            // 
            this.lblScanningCompleteness.AutoSize = true;
            this.lblScanningCompleteness.Location = new System.Drawing.Point(2, 10);
            this.lblScanningCompleteness.Name = "lblScanningCompleteness";
            this.lblScanningCompleteness.Size = new System.Drawing.Size(154, 15);
            this.lblScanningCompleteness.TabIndex = 13;
            this.lblScanningCompleteness.Text = "lblScanningCompleteness";
            // 
            // listViewMessages
            // 
            this.listViewMessages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewMessages.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewMessages.Location = new System.Drawing.Point(8, 521);
            this.listViewMessages.Name = "listViewMessages";
            this.listViewMessages.Size = new System.Drawing.Size(376, 109);
            this.listViewMessages.SmallImageList = this.imageListMessages;
            this.listViewMessages.TabIndex = 13;
            this.listViewMessages.UseCompatibleStateImageBehavior = false;
            this.listViewMessages.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Message";
            this.columnHeader1.Width = 366;
            // 
            // imageListMessages
            // 
            this.imageListMessages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMessages.ImageStream")));
            this.imageListMessages.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imageListMessages.Images.SetKeyName(0, "Warning.bmp");
            this.imageListMessages.Images.SetKeyName(1, "Error.bmp");
            this.imageListMessages.Images.SetKeyName(2, "Info.bmp");
            // 
            // grpScanningInfo
            // 
            this.grpScanningInfo.Controls.Add(this.lblFrameRate);
            this.grpScanningInfo.Controls.Add(this.lblCurrentNominalFrameRate);
            this.grpScanningInfo.Location = new System.Drawing.Point(8, 667);
            this.grpScanningInfo.Name = "grpScanningInfo";
            this.grpScanningInfo.Size = new System.Drawing.Size(376, 53);
            this.grpScanningInfo.TabIndex = 7;
            this.grpScanningInfo.TabStop = false;
            this.grpScanningInfo.Text = "grpScanningInfo";
            this.grpScanningInfo.Visible = false;
            // 
            // lblFrameRate
            // 
            this.lblFrameRate.AutoSize = true;
            this.lblFrameRate.Location = new System.Drawing.Point(6, 21);
            this.lblFrameRate.Name = "lblFrameRate";
            this.lblFrameRate.Size = new System.Drawing.Size(82, 15);
            this.lblFrameRate.TabIndex = 12;
            this.lblFrameRate.Text = "lblFrameRate";
            // 
            // lblCurrentNominalFrameRate
            // 
            this.lblCurrentNominalFrameRate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCurrentNominalFrameRate.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentNominalFrameRate.Location = new System.Drawing.Point(108, 16);
            this.lblCurrentNominalFrameRate.Name = "lblCurrentNominalFrameRate";
            this.lblCurrentNominalFrameRate.Size = new System.Drawing.Size(100, 22);
            this.lblCurrentNominalFrameRate.TabIndex = 1;
            this.lblCurrentNominalFrameRate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnSkip
            // 
            this.btnSkip.ImageKey = "Skip2.ico";
            this.btnSkip.ImageList = this.imgLstButtonIcons;
            this.btnSkip.Location = new System.Drawing.Point(264, 7);
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Size = new System.Drawing.Size(56, 48);
            this.btnSkip.TabIndex = 4;
            this.btnSkip.UseVisualStyleBackColor = true;
            this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
            // 
            // grpScannedObject
            // 
            this.grpScannedObject.Controls.Add(this.lblScannedObject);
            this.grpScannedObject.Controls.Add(this.pboxScannedObject);
            this.grpScannedObject.Location = new System.Drawing.Point(8, 107);
            this.grpScannedObject.Name = "grpScannedObject";
            this.grpScannedObject.Size = new System.Drawing.Size(376, 179);
            this.grpScannedObject.TabIndex = 6;
            this.grpScannedObject.TabStop = false;
            this.grpScannedObject.Text = "grpScannedObject";
            // 
            // lblScannedObject
            // 
            this.lblScannedObject.BackColor = System.Drawing.SystemColors.Window;
            this.lblScannedObject.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblScannedObject.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblScannedObject.Location = new System.Drawing.Point(6, 17);
            this.lblScannedObject.Name = "lblScannedObject";
            this.lblScannedObject.Size = new System.Drawing.Size(361, 31);
            this.lblScannedObject.TabIndex = 1;
            this.lblScannedObject.Text = "lblScannedObject";
            this.lblScannedObject.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pboxScannedObject
            // 
            this.pboxScannedObject.Location = new System.Drawing.Point(91, 51);
            this.pboxScannedObject.Name = "pboxScannedObject";
            this.pboxScannedObject.Size = new System.Drawing.Size(195, 121);
            this.pboxScannedObject.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pboxScannedObject.TabIndex = 0;
            this.pboxScannedObject.TabStop = false;
            // 
            // grpPersonID
            // 
            this.grpPersonID.Controls.Add(this.lblPersonID);
            this.grpPersonID.Location = new System.Drawing.Point(8, 57);
            this.grpPersonID.Name = "grpPersonID";
            this.grpPersonID.Size = new System.Drawing.Size(376, 49);
            this.grpPersonID.TabIndex = 5;
            this.grpPersonID.TabStop = false;
            this.grpPersonID.Text = "grpPersonID";
            // 
            // lblPersonID
            // 
            this.lblPersonID.AutoSize = true;
            this.lblPersonID.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPersonID.Location = new System.Drawing.Point(6, 15);
            this.lblPersonID.Name = "lblPersonID";
            this.lblPersonID.Size = new System.Drawing.Size(118, 22);
            this.lblPersonID.TabIndex = 0;
            this.lblPersonID.Text = "lblPersonID";
            // 
            // btnAccept
            // 
            this.btnAccept.ImageKey = "Ok.ico";
            this.btnAccept.ImageList = this.imgLstButtonIcons;
            this.btnAccept.Location = new System.Drawing.Point(72, 7);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(56, 48);
            this.btnAccept.TabIndex = 1;
            this.btnAccept.UseVisualStyleBackColor = true;
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // btnStop
            // 
            this.btnStop.ImageKey = "Stop.ico";
            this.btnStop.ImageList = this.imgLstButtonIcons;
            this.btnStop.Location = new System.Drawing.Point(8, 7);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(56, 48);
            this.btnStop.TabIndex = 0;
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnBreak
            // 
            this.btnBreak.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnBreak.ImageKey = "Cancel3.ico";
            this.btnBreak.ImageList = this.imgLstButtonIcons;
            this.btnBreak.Location = new System.Drawing.Point(328, 7);
            this.btnBreak.Name = "btnBreak";
            this.btnBreak.Size = new System.Drawing.Size(56, 48);
            this.btnBreak.TabIndex = 5;
            this.btnBreak.UseVisualStyleBackColor = true;
            this.btnBreak.Click += new System.EventHandler(this.btnBreak_Click);
            // 
            // btnRepeat
            // 
            this.btnRepeat.ImageKey = "Repeat.ico";
            this.btnRepeat.ImageList = this.imgLstButtonIcons;
            this.btnRepeat.Location = new System.Drawing.Point(136, 7);
            this.btnRepeat.Name = "btnRepeat";
            this.btnRepeat.Size = new System.Drawing.Size(56, 48);
            this.btnRepeat.TabIndex = 2;
            this.btnRepeat.UseVisualStyleBackColor = true;
            this.btnRepeat.Click += new System.EventHandler(this.btnRepeat_Click);
            // 
            // panBottom
            // 
            this.panBottom.Controls.Add(this.grpDiagnostic);
            this.panBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panBottom.Location = new System.Drawing.Point(390, 629);
            this.panBottom.Name = "panBottom";
            this.panBottom.Size = new System.Drawing.Size(626, 105);
            this.panBottom.TabIndex = 9;
            // 
            // grpDiagnostic
            // 
            this.grpDiagnostic.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDiagnostic.Controls.Add(this.btnHelpDiag);
            this.grpDiagnostic.Controls.Add(this.lstDiag);
            this.grpDiagnostic.Location = new System.Drawing.Point(3, 3);
            this.grpDiagnostic.Name = "grpDiagnostic";
            this.grpDiagnostic.Size = new System.Drawing.Size(617, 88);
            this.grpDiagnostic.TabIndex = 0;
            this.grpDiagnostic.TabStop = false;
            this.grpDiagnostic.Text = "grpDiagnostic";
            // 
            // btnHelpDiag
            // 
            this.btnHelpDiag.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelpDiag.Enabled = false;
            this.btnHelpDiag.Location = new System.Drawing.Point(583, 51);
            this.btnHelpDiag.Name = "btnHelpDiag";
            this.btnHelpDiag.Size = new System.Drawing.Size(25, 29);
            this.btnHelpDiag.TabIndex = 1;
            this.btnHelpDiag.Text = "?";
            this.btnHelpDiag.UseVisualStyleBackColor = true;
            this.btnHelpDiag.Click += new System.EventHandler(this.btnHelpDiag_Click);
            // 
            // lstDiag
            // 
            this.lstDiag.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstDiag.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstDiag.FormattingEnabled = true;
            this.lstDiag.ItemHeight = 19;
            this.lstDiag.Location = new System.Drawing.Point(6, 16);
            this.lstDiag.Name = "lstDiag";
            this.lstDiag.Size = new System.Drawing.Size(569, 61);
            this.lstDiag.TabIndex = 0;
            this.lstDiag.DoubleClick += new System.EventHandler(this.lstDiag_DoubleClick);
            this.lstDiag.Click += new System.EventHandler(this.lstDiag_Click); 
            // 
            // imgLstSegmentIcons
            // 
            this.imgLstSegmentIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstSegmentIcons.ImageStream")));
            this.imgLstSegmentIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLstSegmentIcons.Images.SetKeyName(0, "Inclination.ico");
            this.imgLstSegmentIcons.Images.SetKeyName(1, "Pattern.ico");

            // 
            // popEditSegmMenu
            // 
            this.popEditSegmMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuRemoveSegm,
            this.mnuViewSegm,
            this.mnuClearOutside});
            this.popEditSegmMenu.Popup += new System.EventHandler(this.popEditSegmMenu_Popup);
            // 
            // mnuRemoveSegm
            // 
            this.mnuRemoveSegm.Index = 0;
            this.mnuRemoveSegm.Text = "mnuRemoveSegm";
            this.mnuRemoveSegm.Click += new System.EventHandler(this.mnuRemoveSegm_Click);
            // 
            // mnuViewSegm
            // 
            this.mnuViewSegm.Index = 1;
            this.mnuViewSegm.Text = "mnuViewSegm";
            this.mnuViewSegm.Click += new System.EventHandler(this.mnuViewSegm_Click);
            // 
            // mnuClearOutside
            // 
            this.mnuClearOutside.Index = 2;
            this.mnuClearOutside.Text = "mnuClearOutside";
            this.mnuClearOutside.Click += new System.EventHandler(this.mnuClearOutside_Click);
            // 
            // imgLstHands
            // 
            this.imgLstHands.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstHands.ImageStream")));
            this.imgLstHands.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLstHands.Images.SetKeyName(0, "2_Thumbs.bmp");
            this.imgLstHands.Images.SetKeyName(1, "Hands_empty.bmp");
            this.imgLstHands.Images.SetKeyName(2, "Left_4_Fingers.bmp");
            this.imgLstHands.Images.SetKeyName(3, "Left_Lower_Palm.bmp");
            this.imgLstHands.Images.SetKeyName(4, "Left_Slap_2.bmp");
            this.imgLstHands.Images.SetKeyName(5, "Left_Upper_Palm.bmp");
            this.imgLstHands.Images.SetKeyName(6, "Left_Writer_Palm.bmp");
            this.imgLstHands.Images.SetKeyName(7, "Right_4_Fingers.bmp");
            this.imgLstHands.Images.SetKeyName(8, "Right_Lower_Palm.bmp");
            this.imgLstHands.Images.SetKeyName(9, "Right_Slap_2.bmp");
            this.imgLstHands.Images.SetKeyName(10, "Right_Upper_Palm.bmp");
            this.imgLstHands.Images.SetKeyName(11, "Right_Writer_Palm.bmp");
            this.imgLstHands.Images.SetKeyName(12, "2_Indexes.bmp");
            this.imgLstHands.Images.SetKeyName(13, "Left_Index_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(14, "Right_Thumb.bmp");
            this.imgLstHands.Images.SetKeyName(15, "Right_Thumb_Full.bmp");
            this.imgLstHands.Images.SetKeyName(16, "Right_Ring.bmp");
            this.imgLstHands.Images.SetKeyName(17, "Right_Ring_Full.bmp");
            this.imgLstHands.Images.SetKeyName(18, "Right_Middle.bmp");
            this.imgLstHands.Images.SetKeyName(19, "Right_Middle_Full.bmp");
            this.imgLstHands.Images.SetKeyName(20, "Right_Little.bmp");
            this.imgLstHands.Images.SetKeyName(21, "Right_Little_Full.bmp");
            this.imgLstHands.Images.SetKeyName(22, "Right_Index.bmp");
            this.imgLstHands.Images.SetKeyName(23, "Right_Index_Full.bmp");
            this.imgLstHands.Images.SetKeyName(24, "Left_Thumb.bmp");
            this.imgLstHands.Images.SetKeyName(25, "Left_Thumb_Full.bmp");
            this.imgLstHands.Images.SetKeyName(26, "Left_Ring.bmp");
            this.imgLstHands.Images.SetKeyName(27, "Left_Ring_Full.bmp");
            this.imgLstHands.Images.SetKeyName(28, "Left_Middle.bmp");
            this.imgLstHands.Images.SetKeyName(29, "Left_Middle_Full.bmp");
            this.imgLstHands.Images.SetKeyName(30, "Left_Little.bmp");
            this.imgLstHands.Images.SetKeyName(31, "Left_Little_Full.bmp");
            this.imgLstHands.Images.SetKeyName(32, "Left_Index.bmp");
            this.imgLstHands.Images.SetKeyName(33, "Left_Index_Full.bmp");
            this.imgLstHands.Images.SetKeyName(34, "Right_Thumb_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(35, "Right_Thumb_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(36, "Right_Ring_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(37, "Right_Ring_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(38, "Right_Middle_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(39, "Right_Middle_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(40, "Right_Little_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(41, "Right_Little_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(42, "Right_Index_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(43, "Right_Index_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(44, "Left_Thumb_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(45, "Left_Thumb_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(46, "Left_Ring_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(47, "Left_Ring_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(48, "Left_Middle_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(49, "Left_Middle_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(50, "Left_Little_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(51, "Left_Little_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(52, "Left_Index_Right_Side.bmp");
            this.imgLstHands.Images.SetKeyName(53, "Left_Index_Left_Side.bmp");
            this.imgLstHands.Images.SetKeyName(54, "Right_Thumb_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(55, "Right_Ring_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(56, "Right_Middle_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(57, "Right_Little_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(58, "Right_Index_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(59, "Left_Thumb_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(60, "Left_Ring_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(61, "Left_Middle_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(62, "Left_Little_Tip.bmp");
            this.imgLstHands.Images.SetKeyName(63, "Right_Thenar.bmp");
            this.imgLstHands.Images.SetKeyName(64, "Left_Thenar.bmp");
            // 
            // panTop
            // 
            this.panTop.Controls.Add(this.lblMessage);
            this.panTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panTop.Location = new System.Drawing.Point(390, 0);
            this.panTop.Name = "panTop";
            this.panTop.Size = new System.Drawing.Size(626, 59);
            this.panTop.TabIndex = 12;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.BackColor = System.Drawing.SystemColors.Window;
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblMessage.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.Location = new System.Drawing.Point(3, 7);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(617, 48);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ListenerTimer
            // 
            this.ListenerTimer.Interval = 50;
            this.ListenerTimer.Tick += new System.EventHandler(this.ListenerTimer_Tick);
            // 
            // AcquisitionForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnBreak;
            this.ClientSize = new System.Drawing.Size(1016, 734);
            this.Controls.Add(this.panTop);
            this.Controls.Add(this.panBottom);
            this.Controls.Add(this.panInfo);
            this.Controls.Add(this.panImageSpace);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(1024, 768);
            this.Name = "AcquisitionForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "AcquisitionForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.AcquisitionForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AcquisitionForm_FormClosing);
            this.panImageSpace.ResumeLayout(false);
            this.panImage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pboxImage)).EndInit();
            this.panInfo.ResumeLayout(false);
            this.grpScanningOptions.ResumeLayout(false);
            this.grpScanningOptions.PerformLayout();
            this.panRotate180.ResumeLayout(false);
            this.panRotate180.PerformLayout();
            this.grpEvaluation.ResumeLayout(false);
            this.panDryWet.ResumeLayout(false);
            this.panArtefacts.ResumeLayout(false);
            this.panArtefacts.PerformLayout();
            this.panContrast.ResumeLayout(false);
            this.panContrast.PerformLayout();
            this.panIAFISQuality.ResumeLayout(false);
            this.panIAFISQuality.PerformLayout();
            this.panScanningCompleteness.ResumeLayout(false);
            this.panScanningCompleteness.PerformLayout();
            this.grpScanningInfo.ResumeLayout(false);
            this.grpScanningInfo.PerformLayout();
            this.grpScannedObject.ResumeLayout(false);
            this.grpScannedObject.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pboxScannedObject)).EndInit();
            this.grpPersonID.ResumeLayout(false);
            this.grpPersonID.PerformLayout();
            this.panBottom.ResumeLayout(false);
            this.grpDiagnostic.ResumeLayout(false);
            this.panTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panImageSpace;
        private System.Windows.Forms.Panel panImage;
        private System.Windows.Forms.Label lblStartMessage;
        private System.Windows.Forms.PictureBox pboxImage;
        private System.Windows.Forms.Panel panInfo;
        private System.Windows.Forms.GroupBox grpScanningOptions;
        private System.Windows.Forms.Panel panRotate180;
        private System.Windows.Forms.CheckBox chkRotate180;
        private System.Windows.Forms.CheckBox chkDryFingerImageEnhancement;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.ImageList imgLstButtonIcons;
        private System.Windows.Forms.CheckBox chkAdvancedView;
        private System.Windows.Forms.GroupBox grpEvaluation;
        private System.Windows.Forms.Panel panDryWet;
        private System.Windows.Forms.Label lblDryWet;
        private System.Windows.Forms.ImageList imageListDryWetWarning;
        private System.Windows.Forms.Panel panArtefacts;
        private MELVENIX.Legend.ThresholdsLegend thresholdsLegendArtefacts;
        private System.Windows.Forms.Label lblArtefacsSize;
        private System.Windows.Forms.Label lblArtefacs;
        private System.Windows.Forms.Panel panContrast;
        private MELVENIX.NFIQExplorer.ThresholdProgressBar thresholdProgressBarContrast;
        private System.Windows.Forms.Label lblContrast;
        private System.Windows.Forms.Panel panIAFISQuality;
        private MELVENIX.Legend.ThresholdsLegend thresholdsLegendQuality;
        private System.Windows.Forms.Label lblIAFISQualityValue;
        private System.Windows.Forms.Label lblIAFISQuality;
        private System.Windows.Forms.Panel panScanningCompleteness;
        private MELVENIX.NFIQExplorer.ThresholdProgressBar thresholdProgressBarCompleteness;
        private System.Windows.Forms.Label lblScanningCompleteness;
        private System.Windows.Forms.ListView listViewMessages;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ImageList imageListMessages;
        private System.Windows.Forms.GroupBox grpScanningInfo;
        private System.Windows.Forms.Label lblFrameRate;
        private System.Windows.Forms.Label lblCurrentNominalFrameRate;
        private System.Windows.Forms.Button btnSkip;
        private System.Windows.Forms.GroupBox grpScannedObject;
        private System.Windows.Forms.Label lblScannedObject;
        private System.Windows.Forms.PictureBox pboxScannedObject;
        private System.Windows.Forms.GroupBox grpPersonID;
        private System.Windows.Forms.Label lblPersonID;
        private System.Windows.Forms.Button btnAccept;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnBreak;
        private System.Windows.Forms.Button btnRepeat;
        private System.Windows.Forms.Panel panBottom;
        private System.Windows.Forms.GroupBox grpDiagnostic;
        private System.Windows.Forms.Button btnHelpDiag;
        private System.Windows.Forms.ListBox lstDiag;
        private System.Windows.Forms.ImageList imgLstSegmentIcons;
        private System.Windows.Forms.ContextMenu popFindSegmMenu;
        private System.Windows.Forms.ContextMenu popEditSegmMenu;
        private System.Windows.Forms.MenuItem mnuRemoveSegm;
        private System.Windows.Forms.MenuItem mnuViewSegm;
        private System.Windows.Forms.MenuItem mnuClearOutside;
        private System.Windows.Forms.ImageList imgLstHands;
        private System.Windows.Forms.Panel panTop;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.ToolTip toolTipButtons;
        private System.Windows.Forms.Timer ListenerTimer;
    }
}
