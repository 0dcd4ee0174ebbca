/*
 * A topmost fixed dialog that shows the trial state of the workspace. The constructor builds the
 * controls through InitializeComponent, uses the product name as the window title, then sets label
 * visibility, the days text and the progress bar from workspace flags and LicenseManager counts.
 * The Buy, Upgrade and Close buttons each close the dialog after their action. Upgrade first tries
 * to start a manager executable from the install folder with an /upgrade argument, and shows a
 * message box if that start throws.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace devDept.Eyeshot
{
    public class TrialPopup : Form
    {
        private IContainer components;
        private Label daysLabel;
        private Label trialLabel;
        private Button buyButton;
        private Button upgradeButton;
        private Button closeButton;
        private PictureBox iconPictureBox;
        private Panel buttonPanel;
        private ProgressBar daysProgressBar;
        private PictureBox logoPictureBox;
        private PictureBox brandPictureBox;

        #region Constructors
        public TrialPopup(Workspace workspace)
        {
            Application.EnableVisualStyles();
            // This must run first, because every later step reads or writes controls it creates,
            // and the placeholder text that gets replaced below is set here.
            InitializeComponent();

            Workspace.GetAssembly(out _,
                                     out string productName,
                                     out _,
                                     out _,
                                     out _);

            Text = productName;

            // When workspace.alro is true, the days label and bar keep their designer values: the
            // placeholders stay unreplaced and the bar keeps its initial value.
            if (workspace.alro)
            {
                trialLabel.Visible = true;
            }
            else
            {
                trialLabel.Visible = workspace.alrm.dna();

                daysLabel.Text = daysLabel.Text.Replace("[DAYS-REMAINING]", devDept.LicenseManager.DaysRemaining.ToString());
                daysLabel.Text = daysLabel.Text.Replace("[DAYS]", devDept.LicenseManager.DaysTotal.ToString());
                // The cast truncates, so 7 of 30 days left gives 23.33 and a value of 23.
                daysProgressBar.Value = (int)(100f * devDept.LicenseManager.DaysRemaining / devDept.LicenseManager.DaysTotal); // 30 days, 20 days left => value=66   (applied on maximum property of ProgressBar, that must be 100)
            }

            // This runs after both branches, so it overrides them: the days label is hidden and
            // the trial text is replaced whatever workspace.alro is.
            if (workspace.alrn.dna())
            {
                daysLabel.Visible = false;
                trialLabel.Visible = true;
                trialLabel.Text = "Benchmark" + Environment.NewLine + "Mode";
            }
        }
        #endregion


        private void UpgradeButton_Click(object sender, EventArgs e)
        {
            try
            {
                string exePath = System.IO.Path.Combine(Workspace.GetInstallFolder(), "devDept.Eyeshot.Manager");
                Process.Start(new ProcessStartInfo
                {
                    FileName = exePath + ".exe",
                    Arguments = "/upgrade"
                });
            }
            catch { MessageBox.Show("Unable to start the Eyeshot Manager", "Start Up Error"); }

            // Close runs whether or not the process started.
            Close();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Child controls are disposed by base.Dispose, not here.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while fixed pixel positions and sizes are set, then resumed once at
        /// the end, so only one layout pass runs.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TrialPopup));
            daysLabel = new Label();
            trialLabel = new Label();
            buyButton = new Button();
            upgradeButton = new Button();
            closeButton = new Button();
            buttonPanel = new Panel();
            daysProgressBar = new ProgressBar();
            brandPictureBox = new PictureBox();
            logoPictureBox = new PictureBox();
            iconPictureBox = new PictureBox();
            buttonPanel.SuspendLayout();
            ((ISupportInitialize)brandPictureBox).BeginInit();
            ((ISupportInitialize)logoPictureBox).BeginInit();
            ((ISupportInitialize)iconPictureBox).BeginInit();
            SuspendLayout();
            // 
            // daysLabel
            // 
            daysLabel.Font = new Font("Microsoft Sans Serif", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            daysLabel.Location = new Point(20, 140);
            daysLabel.Name = "daysLabel";
            daysLabel.Size = new Size(130, 40);
            daysLabel.TabIndex = 3;
            daysLabel.Text = "[DAYS-REMAINING] of [DAYS] days left";
            // 
            // trialLabel
            // 
            trialLabel.AutoSize = true;
            trialLabel.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            trialLabel.ForeColor = Color.Red;
            trialLabel.Location = new Point(224, 57);
            trialLabel.Name = "trialLabel";
            trialLabel.Size = new Size(179, 24);
            trialLabel.TabIndex = 4;
            trialLabel.Text = "Trial Version";
            // 
            // buyButton
            // 
            buyButton.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            buyButton.Location = new Point(12, 14);
            buyButton.Name = "buyButton";
            buyButton.Size = new Size(100, 40);
            buyButton.TabIndex = 6;
            buyButton.Text = "Buy";
            buyButton.UseVisualStyleBackColor = true;
            buyButton.Click += (sender, e) =>
            {
                Process.Start("https://www.vendor.example/");
                Close();
            };
            // 
            // upgradeButton
            // 
            upgradeButton.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            upgradeButton.Location = new Point(466, 14);
            upgradeButton.Name = "upgradeButton";
            upgradeButton.Size = new Size(100, 40);
            upgradeButton.TabIndex = 7;
            upgradeButton.Text = "Upgrade";
            upgradeButton.UseVisualStyleBackColor = true;
            upgradeButton.Click += UpgradeButton_Click;
            // 
            // closeButton
            // 
            closeButton.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            closeButton.Location = new Point(572, 14);
            closeButton.Name = "closeButton";
            closeButton.Size = new Size(100, 40);
            closeButton.TabIndex = 8;
            closeButton.Text = "Close";
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += CloseButton_Click;
            // 
            // buttonPanel
            // 
            buttonPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            buttonPanel.BackColor = SystemColors.ControlLight;
            buttonPanel.Controls.Add(buyButton);
            buttonPanel.Controls.Add(upgradeButton);
            buttonPanel.Controls.Add(closeButton);
            buttonPanel.Location = new Point(0, 392);
            buttonPanel.Name = "buttonPanel";
            buttonPanel.Size = new Size(684, 68);
            buttonPanel.TabIndex = 10;
            // 
            // daysProgressBar
            // 
            daysProgressBar.Location = new Point(20, 188);
            daysProgressBar.Name = "daysProgressBar";
            daysProgressBar.Size = new Size(130, 22);
            daysProgressBar.TabIndex = 11;
            // 
            // brandPictureBox
            // 
            brandPictureBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            brandPictureBox.Image = (Image)resources.GetObject("brandPictureBox.Image");
            brandPictureBox.Location = new Point(568, 356);
            brandPictureBox.Name = "brandPictureBox";
            brandPictureBox.Size = new Size(104, 26);
            brandPictureBox.TabIndex = 13;
            brandPictureBox.TabStop = false;
            // 
            // logoPictureBox
            // 
            logoPictureBox.Image = (Image)resources.GetObject("logoPictureBox.Image");
            logoPictureBox.Location = new Point(228, 121);
            logoPictureBox.Name = "logoPictureBox";
            logoPictureBox.Size = new Size(356, 124);
            logoPictureBox.TabIndex = 12;
            logoPictureBox.TabStop = false;
            // 
            // iconPictureBox
            // 
            iconPictureBox.Image = (Image)resources.GetObject("iconPictureBox.Image");
            iconPictureBox.Location = new Point(92, 30);
            iconPictureBox.Name = "iconPictureBox";
            iconPictureBox.Size = new Size(47, 51);
            iconPictureBox.TabIndex = 9;
            iconPictureBox.TabStop = false;
            // 
            // TrialPopup
            // 
            AcceptButton = closeButton;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(684, 461);
            Controls.Add(brandPictureBox);
            Controls.Add(logoPictureBox);
            Controls.Add(daysProgressBar);
            Controls.Add(buttonPanel);
            Controls.Add(iconPictureBox);
            Controls.Add(trialLabel);
            Controls.Add(daysLabel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "TrialPopup";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "TrialPopup";
            TopMost = true;
            buttonPanel.ResumeLayout(false);
            ((ISupportInitialize)brandPictureBox).EndInit();
            ((ISupportInitialize)logoPictureBox).EndInit();
            ((ISupportInitialize)iconPictureBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
