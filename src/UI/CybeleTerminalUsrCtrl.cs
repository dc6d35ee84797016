/*
 * Windows Forms control that creates a display, a keyboard and both TN3270 and TN5250 sessions in
 * one component container. Its Dispose releases them together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Cybele.TNBridge;
namespace BelveNex.Plugins.Terminal.UI
{
    public partial class CybeleTerminalUsrCtrl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        public Display Display;
        public Keyboard Keyboard;
        /// <summary>
        /// Both sessions always exist; the dialog chooses which one to use.
        /// </summary>
        public Tn5250 tn5250;
        public Tn3270 tn3270;

        public CybeleTerminalUsrCtrl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            components.Remove(this.Display);

            components.Remove(this.Keyboard);

            components.Remove(this.tn5250);
            components.Remove(this.tn3270);
           
            base.Dispose(disposing);
        }
        public void DisposeEmulator(bool dis)
        {
            Dispose(dis);
        }
        /// <summary>
        /// Both sessions default to port 23, a 60000 wait timeout and SSL off. The display's
        /// Keyboard and Telnet links are left null here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Display = new Cybele.TNBridge.Display(this.components);
            this.Keyboard = new Cybele.TNBridge.Keyboard(this.components);
            this.tn5250 = new Cybele.TNBridge.Tn5250(this.components);
            this.tn3270 = new Cybele.TNBridge.Tn3270(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Display)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Keyboard)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tn5250)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tn3270)).BeginInit();
            this.SuspendLayout();
            // 
            // Display
            // 
            this.Display.AllowDrop = true;
            this.Display.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Display.EnableSelection = true;
            this.Display.FontAutoSize = true;
            this.Display.InputInhibitEnabled = true;
            this.Display.InsertMode = false;
            this.Display.Keyboard = null;
            this.Display.LeftMargin = 0;
            this.Display.Location = new System.Drawing.Point(0, 0);
            this.Display.Name = "Display";
            this.Display.Profiles = null;
            this.Display.Size = new System.Drawing.Size(this.Width, this.Height);
            this.Display.StyleName = "[Standard]";
            this.Display.TabIndex = 0;
            this.Display.Telnet = null;
            this.Display.TopMargin = 4;
            // 
            // Keyboard
            // 
            this.Keyboard.Active = true;
            this.Keyboard.KeyboardType = Cybele.TNBridge.Keyboard.Type.Intelligent;
            this.Keyboard.Profiles = null;
            // 
            // TN3270
            // 
            this.tn3270.CodePage = "United States [CP037/2]";
            this.tn3270.ConversionTable = null;
            this.tn3270.Debug = false;
            this.tn3270.DebugDir = ".\\";
            this.tn3270.DeviceName = "";
            this.tn3270.EmptyScreenDelay = 0;
            this.tn3270.Extended = true;
            this.tn3270.FieldSplitting = true;
            this.tn3270.Host = null;
            this.tn3270.KeepAlive = false;
            this.tn3270.Port = 23;
            this.tn3270.Profiles = null;
            this.tn3270.SSL = false;
            this.tn3270.SSLCertFile = null;
            this.tn3270.SSLCertKeyFile = null;
            this.tn3270.SSLCertPassword = null;
            this.tn3270.SSLMethod = Cybele.TNBridge.SSLMethodType.TLSv1;
            this.tn3270.SSLRootCertFile = null;
            this.tn3270.SyncControl = null;
            this.tn3270.TerminalType = Cybele.TNBridge.Tn3270.TerminalModel.Model2;
            this.tn3270.WaitTimeout = 60000;
            // 
            // TN5250
            // 
            this.tn5250.CodePage = "United States [CP037/2]";
            this.tn5250.ConversionTable = null;
            this.tn5250.Debug = false;
            this.tn5250.DebugDir = ".\\";
            this.tn5250.DeviceName = "";
            this.tn5250.EmptyScreenDelay = 0;
            this.tn5250.Extended = false;
            this.tn5250.FieldSplitting = true;
            this.tn5250.Host = null;
            this.tn5250.KeepAlive = false;
            this.tn5250.Password = "";
            this.tn5250.Port = 23;
            this.tn5250.Profiles = null;
            this.tn5250.SSL = false;
            this.tn5250.SSLCertFile = null;
            this.tn5250.SSLCertKeyFile = null;
            this.tn5250.SSLCertPassword = null;
            this.tn5250.SSLMethod = Cybele.TNBridge.SSLMethodType.TLSv1;
            this.tn5250.SSLRootCertFile = null;
            this.tn5250.SyncControl = null;
            this.tn5250.TerminalType = Cybele.TNBridge.Tn5250.TerminalModel.Model2;
            this.tn5250.UserId = "";
            this.tn5250.WaitTimeout = 60000;
            this.tn5250.WTDReplInvalidCharWithNull = false;
            // 
            // CybeleTerminalUsrCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.Display);
            this.Name = "CybeleTerminalUsrCtrl";
            this.Size = new System.Drawing.Size(600, 600);
            ((System.ComponentModel.ISupportInitialize)(this.Display)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Keyboard)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tn3270)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tn5250)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
