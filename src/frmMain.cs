/*
 * Hosts the debug window that loads a bot assembly, runs one battle on a background thread and
 * mirrors the shared Program.display state into its controls. The constructor subscribes a hub to
 * log and map-location messages, which write into Program.display, and hands that hub to
 * Program.outey before initialising it. Start resolves a bd2Engine from Program.cnt on a new
 * thread, adds the loaded bot by its type's full name and runs the battle there. A 200 ms timer
 * copies Program.display back into the controls on the UI thread. The log lists are shared between
 * the two sides under a lock on Program.display.
 */
using Plisky.Boondoggle2;
using Plisky.Plumbing;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace BdDebugRenderer {
	public class frmMain : Form {
		private string botFile;
		internal Thread battle;
		/// <summary>
		/// Update indexes last copied into the picture boxes. Both start at 0, so an image
		/// published with index 0 is not shown until the index changes.
		/// </summary>
		private int shownMap;
		private int shownScan;

		private System.ComponentModel.IContainer components = null;
		private Button btnLoad;
		private TextBox txtBot;
		internal Button btnStart;
		internal Button btnRelease;
		internal PictureBox pbMap;
		internal PictureBox pbScan;
		internal Label lblBattle;
		internal Label lblBot;
		private Label label1;
		private Label label2;
		private NumericUpDown numSlowdown;
		private NumericUpDown numSlowdownTick;
		internal ListBox lstSysLog;
		internal ListBox lstBlackbox;
		private System.Windows.Forms.Timer tmrRefresh;

		/// <summary>
		/// The form's hub must reach the outputter before it is initialised, as initialising sends the
		/// first log lines to it.
		/// </summary>
		public frmMain() {
			InitializeComponent();
			// NumericUpDown throws if Program.display holds a value outside 0 to 10000, the range
			// the designer sets.
			numSlowdown.Value = Program.display.Slowdown;
			numSlowdownTick.Value = Program.display.SlowdownTick;
			var formHub = new Hub("Form-Hub");
			formHub.LookFor<LogUpdate>(lu => {
				// Same lock the refresh timer takes while it copies these lists into the list
				// boxes.
				lock (Program.display) {
					Program.display.SysLog.AddRange(lu.SystemLogMessages);
					Program.display.Blackbox.AddRange(lu.BlackBoxMessages);
				}
			});
			formHub.LookFor<UIMapUpdate>(mu => {
				Program.display.LocationX = mu.XLoc;
				Program.display.LocationY = mu.YLoc;
			});
			Program.outey.SetFormHooks(formHub);
			Program.outey.Initialise();
		}

		/// <summary>
		/// Creates the first public, non-abstract bot in the assembly as the bot to battle with.
		/// </summary>
		internal void LoadBot(string fileName) {
			// First throws when the assembly exports no such type, and CreateInstance needs a
			// public parameterless constructor.
			var botType = Assembly.LoadFrom(fileName).GetExportedTypes().First(t => !t.IsAbstract && typeof(DroneControlUnitBase).IsAssignableFrom(t));
			Program.dynamicBot = (DroneControlUnitBase)Activator.CreateInstance(botType);
			botFile = fileName;
			txtBot.Text = fileName + " : " + botType.FullName;
			btnStart.Enabled = true;
			btnRelease.Enabled = true;
		}

		private void btnLoad_Click(object sender,EventArgs e) {
			using (var ofd = new OpenFileDialog { Filter = "Bot assemblies (*.dll)|*.dll" }) {
				if (ofd.ShowDialog(this) == DialogResult.OK) {
					LoadBot(ofd.FileName);
				}
			}
		}

		internal void btnStart_Click(object sender,EventArgs e) {
			btnStart.Enabled = false;
			// The battle thread gets only the type's full name, which AddBot takes as the bot
			// reference.
			string reference = Program.dynamicBot.GetType().FullName;
			battle = new Thread(() => {
				var engine = Program.cnt.GetInstance<bd2Engine>();
				engine.AddBot(reference);
				engine.RunBattle();
			}) { IsBackground = true };
			battle.Start();
		}

		private void btnRelease_Click(object sender,EventArgs e) {
			new ReleaseToMarket { FilenameToUpload = botFile }.Show(this);
		}

		internal void tmrRefresh_Tick(object sender,EventArgs e) {
			var d = Program.display;
			d.Slowdown = (int)numSlowdown.Value;
			d.SlowdownTick = (int)numSlowdownTick.Value;
			// Start comes back once a bot is loaded and the previous battle thread has finished.
			btnStart.Enabled = Program.dynamicBot != null && (battle == null || !battle.IsAlive);
			// Images are reassigned only when the published index moves, not on every 200 ms tick.
			if (shownMap != d.ImageUpdateIndex) {
				shownMap = d.ImageUpdateIndex;
				pbMap.Image = d.TheMap;
			}
			if (shownScan != d.ScanImageIndex) {
				shownScan = d.ScanImageIndex;
				pbScan.Image = d.ScanImage;
			}
			lblBattle.Text = $"{d.BattleStatusText}\r\nLife: {d.Life}  Power: {d.Power}  Status: {d.Status}\r\nLocation: {d.LocationX}, {d.LocationY}";
			var s = d.BotStatus;
			if (s != null) {
				lblBot.Text = $"{s.Identity}\r\nPosition: {s.PosX}, {s.PosY}  Heading: {s.Heading}  Speed: {s.Speed}\r\nCharge: {s.Charge}  Power: {s.Power}  Life: {s.Life}";
			}
			lock (d) {
				// Adds only the entries past what each list already shows. With 12 log lines and
				// 10 items shown, Skip(10) adds the last 2. This holds only while the lists only
				// grow.
				lstSysLog.Items.AddRange(d.SysLog.Skip(lstSysLog.Items.Count).ToArray<object>());
				lstBlackbox.Items.AddRange(d.Blackbox.Skip(lstBlackbox.Items.Count).ToArray<object>());
			}
		}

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
			this.components = new System.ComponentModel.Container();
			this.btnLoad = new System.Windows.Forms.Button();
			this.txtBot = new System.Windows.Forms.TextBox();
			this.btnStart = new System.Windows.Forms.Button();
			this.btnRelease = new System.Windows.Forms.Button();
			this.pbMap = new System.Windows.Forms.PictureBox();
			this.pbScan = new System.Windows.Forms.PictureBox();
			this.lblBattle = new System.Windows.Forms.Label();
			this.lblBot = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.numSlowdown = new System.Windows.Forms.NumericUpDown();
			this.numSlowdownTick = new System.Windows.Forms.NumericUpDown();
			this.lstSysLog = new System.Windows.Forms.ListBox();
			this.lstBlackbox = new System.Windows.Forms.ListBox();
			this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pbMap)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbScan)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSlowdown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSlowdownTick)).BeginInit();
			this.SuspendLayout();
			// 
			// btnLoad
			// 
			this.btnLoad.Location = new System.Drawing.Point(12, 12);
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Size = new System.Drawing.Size(100, 23);
			this.btnLoad.TabIndex = 0;
			this.btnLoad.Text = "Load Bot...";
			this.btnLoad.UseVisualStyleBackColor = true;
			this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
			// 
			// txtBot
			// 
			this.txtBot.Location = new System.Drawing.Point(118, 14);
			this.txtBot.Name = "txtBot";
			this.txtBot.ReadOnly = true;
			this.txtBot.Size = new System.Drawing.Size(560, 20);
			this.txtBot.TabIndex = 1;
			// 
			// btnStart
			// 
			this.btnStart.Enabled = false;
			this.btnStart.Location = new System.Drawing.Point(684, 12);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(100, 23);
			this.btnStart.TabIndex = 2;
			this.btnStart.Text = "Start";
			this.btnStart.UseVisualStyleBackColor = true;
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// btnRelease
			// 
			this.btnRelease.Enabled = false;
			this.btnRelease.Location = new System.Drawing.Point(790, 12);
			this.btnRelease.Name = "btnRelease";
			this.btnRelease.Size = new System.Drawing.Size(150, 23);
			this.btnRelease.TabIndex = 3;
			this.btnRelease.Text = "Release to market";
			this.btnRelease.UseVisualStyleBackColor = true;
			this.btnRelease.Click += new System.EventHandler(this.btnRelease_Click);
			// 
			// pbMap
			// 
			this.pbMap.Location = new System.Drawing.Point(12, 45);
			this.pbMap.Name = "pbMap";
			this.pbMap.Size = new System.Drawing.Size(303, 303);
			this.pbMap.TabIndex = 4;
			this.pbMap.TabStop = false;
			// 
			// pbScan
			// 
			this.pbScan.Location = new System.Drawing.Point(330, 45);
			this.pbScan.Name = "pbScan";
			this.pbScan.Size = new System.Drawing.Size(99, 99);
			this.pbScan.TabIndex = 5;
			this.pbScan.TabStop = false;
			// 
			// lblBattle
			// 
			this.lblBattle.AutoSize = true;
			this.lblBattle.Location = new System.Drawing.Point(445, 45);
			this.lblBattle.Name = "lblBattle";
			this.lblBattle.Size = new System.Drawing.Size(0, 13);
			this.lblBattle.TabIndex = 6;
			// 
			// lblBot
			// 
			this.lblBot.AutoSize = true;
			this.lblBot.Location = new System.Drawing.Point(445, 100);
			this.lblBot.Name = "lblBot";
			this.lblBot.Size = new System.Drawing.Size(0, 13);
			this.lblBot.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(330, 160);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(71, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "Slowdown (ms)";
			// 
			// numSlowdown
			// 
			this.numSlowdown.Location = new System.Drawing.Point(330, 176);
			this.numSlowdown.Maximum = new decimal(new int[] {
			10000,
			0,
			0,
			0});
			this.numSlowdown.Name = "numSlowdown";
			this.numSlowdown.Size = new System.Drawing.Size(100, 20);
			this.numSlowdown.TabIndex = 9;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(445, 160);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 13);
			this.label2.TabIndex = 10;
			this.label2.Text = "Slowdown tick (ms)";
			// 
			// numSlowdownTick
			// 
			this.numSlowdownTick.Location = new System.Drawing.Point(445, 176);
			this.numSlowdownTick.Maximum = new decimal(new int[] {
			10000,
			0,
			0,
			0});
			this.numSlowdownTick.Name = "numSlowdownTick";
			this.numSlowdownTick.Size = new System.Drawing.Size(100, 20);
			this.numSlowdownTick.TabIndex = 11;
			// 
			// lstSysLog
			// 
			this.lstSysLog.FormattingEnabled = true;
			this.lstSysLog.Location = new System.Drawing.Point(12, 360);
			this.lstSysLog.Name = "lstSysLog";
			this.lstSysLog.Size = new System.Drawing.Size(460, 290);
			this.lstSysLog.TabIndex = 12;
			// 
			// lstBlackbox
			// 
			this.lstBlackbox.FormattingEnabled = true;
			this.lstBlackbox.Location = new System.Drawing.Point(480, 360);
			this.lstBlackbox.Name = "lstBlackbox";
			this.lstBlackbox.Size = new System.Drawing.Size(460, 290);
			this.lstBlackbox.TabIndex = 13;
			// 
			// tmrRefresh
			// 
			this.tmrRefresh.Enabled = true;
			this.tmrRefresh.Interval = 200;
			this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(952, 662);
			this.Controls.Add(this.lstBlackbox);
			this.Controls.Add(this.lstSysLog);
			this.Controls.Add(this.numSlowdownTick);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.numSlowdown);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblBot);
			this.Controls.Add(this.lblBattle);
			this.Controls.Add(this.pbScan);
			this.Controls.Add(this.pbMap);
			this.Controls.Add(this.btnRelease);
			this.Controls.Add(this.btnStart);
			this.Controls.Add(this.txtBot);
			this.Controls.Add(this.btnLoad);
			this.Name = "frmMain";
			this.Text = "Simulator - Debug Renderer";
			((System.ComponentModel.ISupportInitialize)(this.pbMap)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbScan)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSlowdown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSlowdownTick)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
