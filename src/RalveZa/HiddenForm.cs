/*
 * Hosts an invisible window (zero size, no border, minimized) that listens for system clock
 * changes while it is loaded. It subscribes to SystemEvents.TimeChanged on Load and removes that
 * subscription on FormClosing.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Torritix.Obviria.Logger;

namespace RalveZa.Service
{
    public class HiddenForm : Form
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(HiddenForm));
        public HiddenForm()
        {
            InitializeComponent();
        }

        private void HiddenForm_Load(object sender, EventArgs e)
        {
            SystemEvents.TimeChanged += new EventHandler(SystemEvents_TimeChanged);
        }

        private void HiddenForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A new delegate for the same static method compares equal to the one added in Load,
            // so this removes that subscription.
            SystemEvents.TimeChanged -= new EventHandler(SystemEvents_TimeChanged);
        }

        static private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            // Clears the cached local time zone so that DateTime.Now and later conversions use the
            // new system setting before the message is logged.
            TimeZoneInfo.ClearCachedData();
            _Logger.Debug(string.Format("{0}: Time changed. It is now {1}.", nameof(SystemEvents_TimeChanged), DateTime.Now));
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // HiddenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "HiddenForm";
            this.Text = "HiddenForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.HiddenForm_Load);
            this.FormClosing += new FormClosingEventHandler(this.HiddenForm_FormClosing);
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
