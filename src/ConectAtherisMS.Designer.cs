namespace BLECustomerFWUNew
{
    partial class ConectAtherisMS
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConectAtherisMS));
            this.labelHeader = new System.Windows.Forms.Label();
            this.labelswitchtobt = new System.Windows.Forms.Label();
            this.labelPairAtheris = new System.Windows.Forms.Label();
            this.backgroundWorkerCheckMSconn = new System.ComponentModel.BackgroundWorker();
            this.labelenterpairingmode = new System.Windows.Forms.Label();
            this.rtbenterpairingmode = new BLECustomerFWUNew.TransparentRichTextBox();
            this.rtbselectdevice = new BLECustomerFWUNew.TransparentRichTextBox();
            this.linkLabelopenbtsetting = new BLECustomerFWUNew.UILinkLabel();
            this.buttonNext = new CustomerFirmwareUpdater.MyButton();
            this.buttonCancel = new CustomerFirmwareUpdater.MyButton();
            this.SuspendLayout();
            // 
            // labelHeader
            // 
            this.labelHeader.AutoSize = true;
            this.labelHeader.BackColor = System.Drawing.Color.Transparent;
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelHeader.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelHeader.Location = new System.Drawing.Point(24, 4);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(356, 24);
            this.labelHeader.TabIndex = 4;
            this.labelHeader.Text = "IXTELIN TURRET FIRMWARE UPDATER";
            this.labelHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseDown);
            this.labelHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseMove);
            // 
            // labelswitchtobt
            // 
            this.labelswitchtobt.BackColor = System.Drawing.Color.Transparent;
            this.labelswitchtobt.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelswitchtobt.ForeColor = System.Drawing.Color.White;
            this.labelswitchtobt.Location = new System.Drawing.Point(280, 81);
            this.labelswitchtobt.Name = "labelswitchtobt";
            this.labelswitchtobt.Size = new System.Drawing.Size(385, 100);
            this.labelswitchtobt.TabIndex = 5;
            this.labelswitchtobt.Text = "label1";
            this.labelswitchtobt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelswitchtobt.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseDown);
            this.labelswitchtobt.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseMove);
            // 
            // labelPairAtheris
            // 
            this.labelPairAtheris.BackColor = System.Drawing.Color.Transparent;
            this.labelPairAtheris.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelPairAtheris.ForeColor = System.Drawing.Color.White;
            this.labelPairAtheris.Location = new System.Drawing.Point(280, 533);
            this.labelPairAtheris.Name = "labelPairAtheris";
            this.labelPairAtheris.Size = new System.Drawing.Size(385, 100);
            this.labelPairAtheris.TabIndex = 7;
            this.labelPairAtheris.Text = "label1";
            this.labelPairAtheris.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelPairAtheris.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseDown);
            this.labelPairAtheris.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseMove);
            // 
            // backgroundWorkerCheckMSconn
            // 
            this.backgroundWorkerCheckMSconn.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerCheckMSconn_DoWork);
            // 
            // labelenterpairingmode
            // 
            this.labelenterpairingmode.BackColor = System.Drawing.Color.Transparent;
            this.labelenterpairingmode.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelenterpairingmode.ForeColor = System.Drawing.Color.White;
            this.labelenterpairingmode.Location = new System.Drawing.Point(280, 232);
            this.labelenterpairingmode.Name = "labelenterpairingmode";
            this.labelenterpairingmode.Size = new System.Drawing.Size(385, 100);
            this.labelenterpairingmode.TabIndex = 34;
            this.labelenterpairingmode.Text = "label1";
            this.labelenterpairingmode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelenterpairingmode.Visible = false;
            // 
            // rtbenterpairingmode
            // 
            this.rtbenterpairingmode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbenterpairingmode.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.rtbenterpairingmode.ForeColor = System.Drawing.Color.White;
            this.rtbenterpairingmode.Location = new System.Drawing.Point(280, 252);
            this.rtbenterpairingmode.Name = "rtbenterpairingmode";
            this.rtbenterpairingmode.ReadOnly = true;
            this.rtbenterpairingmode.Size = new System.Drawing.Size(385, 60);
            this.rtbenterpairingmode.TabIndex = 33;
            this.rtbenterpairingmode.TabStop = false;
            this.rtbenterpairingmode.Text = "";
            // 
            // rtbselectdevice
            // 
            this.rtbselectdevice.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbselectdevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rtbselectdevice.Location = new System.Drawing.Point(280, 335);
            this.rtbselectdevice.Name = "rtbselectdevice";
            this.rtbselectdevice.ReadOnly = true;
            this.rtbselectdevice.Size = new System.Drawing.Size(385, 60);
            this.rtbselectdevice.TabIndex = 32;
            this.rtbselectdevice.TabStop = false;
            this.rtbselectdevice.Text = "";
            this.rtbselectdevice.Visible = false;
            // 
            // linkLabelopenbtsetting
            // 
            this.linkLabelopenbtsetting.ActiveLinkColor = System.Drawing.Color.Gray;
            this.linkLabelopenbtsetting.BackColor = System.Drawing.Color.Transparent;
            this.linkLabelopenbtsetting.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.linkLabelopenbtsetting.ForeColor = System.Drawing.Color.White;
            this.linkLabelopenbtsetting.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.linkLabelopenbtsetting.LinkColor = System.Drawing.Color.White;
            this.linkLabelopenbtsetting.Location = new System.Drawing.Point(280, 395);
            this.linkLabelopenbtsetting.Name = "linkLabelopenbtsetting";
            this.linkLabelopenbtsetting.ShowFocusRect = false;
            this.linkLabelopenbtsetting.Size = new System.Drawing.Size(385, 80);
            this.linkLabelopenbtsetting.TabIndex = 31;
            this.linkLabelopenbtsetting.TabStop = true;
            this.linkLabelopenbtsetting.Text = "linkLabel1";
            this.linkLabelopenbtsetting.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.linkLabelopenbtsetting.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelopenbtsetting_LinkClicked);
            this.linkLabelopenbtsetting.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseDown);
            this.linkLabelopenbtsetting.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseMove);
            // 
            // buttonNext
            // 
            this.buttonNext.AutoSize = true;
            this.buttonNext.BackColor = System.Drawing.Color.Transparent;
            this.buttonNext.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_update_normal;
            this.buttonNext.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonNext.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonNext.Enabled = false;
            this.buttonNext.EnabledSet = true;
            this.buttonNext.FlatAppearance.BorderSize = 0;
            this.buttonNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.buttonNext.ForeColor = System.Drawing.Color.White;
            this.buttonNext.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonNext.Location = new System.Drawing.Point(590, 673);
            this.buttonNext.Margin = new System.Windows.Forms.Padding(0);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.ShowFocusRect = false;
            this.buttonNext.Size = new System.Drawing.Size(90, 27);
            this.buttonNext.TabIndex = 27;
            this.buttonNext.TabStop = false;
            this.buttonNext.Text = "NEXT";
            this.buttonNext.UseVisualStyleBackColor = false;
            this.buttonNext.Click += new System.EventHandler(this.buttonUpdate_Click);
            this.buttonNext.Enter += new System.EventHandler(this.buttonNext_Enter);
            this.buttonNext.Leave += new System.EventHandler(this.buttonNext_Leave);
            this.buttonNext.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonNext_MouseDown);
            this.buttonNext.MouseEnter += new System.EventHandler(this.buttonUpdate_MouseEnter);
            this.buttonNext.MouseLeave += new System.EventHandler(this.buttonUpdate_MouseLeave);
            this.buttonNext.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseMove);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.BackColor = System.Drawing.Color.Transparent;
            this.buttonCancel.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.button_cancel_normal;
            this.buttonCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonCancel.EnabledSet = true;
            this.buttonCancel.FlatAppearance.BorderSize = 0;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.buttonCancel.ForeColor = System.Drawing.Color.White;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(480, 673);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.ShowFocusRect = false;
            this.buttonCancel.Size = new System.Drawing.Size(90, 27);
            this.buttonCancel.TabIndex = 26;
            this.buttonCancel.Text = "SKIP";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.Enter += new System.EventHandler(this.buttonCancel_Enter);
            this.buttonCancel.Leave += new System.EventHandler(this.buttonCancel_Leave);
            this.buttonCancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonCancel_MouseDown);
            this.buttonCancel.MouseEnter += new System.EventHandler(this.buttonCancel_MouseEnter);
            this.buttonCancel.MouseLeave += new System.EventHandler(this.buttonCancel_MouseLeave);
            this.buttonCancel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseMove);
            // 
            // ConectAtherisMS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackgroundImage = global::BLECustomerFWUNew.Properties.Resources.connProClickMmouse;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(720, 740);
            this.Controls.Add(this.labelenterpairingmode);
            this.Controls.Add(this.rtbenterpairingmode);
            this.Controls.Add(this.rtbselectdevice);
            this.Controls.Add(this.linkLabelopenbtsetting);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelPairAtheris);
            this.Controls.Add(this.labelswitchtobt);
            this.Controls.Add(this.labelHeader);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ConectAtherisMS";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConectAtherisMS_FormClosed);
            this.Load += new System.EventHandler(this.ConectAtherisMS_Load);
            this.Shown += new System.EventHandler(this.ConectAtherisMS_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConectAtherisMS_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Label labelswitchtobt;
        private System.Windows.Forms.Label labelPairAtheris;
        private CustomerFirmwareUpdater.MyButton buttonNext;
        private CustomerFirmwareUpdater.MyButton buttonCancel;
        private UILinkLabel linkLabelopenbtsetting;
        private System.ComponentModel.BackgroundWorker backgroundWorkerCheckMSconn;
        private TransparentRichTextBox rtbselectdevice;
        private TransparentRichTextBox rtbenterpairingmode;
        private System.Windows.Forms.Label labelenterpairingmode;
    }
}
