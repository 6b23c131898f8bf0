/*
 * Starts the simulator's debug renderer as a WinForms app and holds the process-wide state that
 * the engine and forms share. Main routes Info-level Bilge traces over TCP to port 9060 on the
 * local machine. It then fills the static SimpleInjector container and runs frmMain. RegisterTypes
 * runs before Application.Run, so the container is complete and verified when the main form
 * starts. ReleaseToMarket is a separate form that uploads a chosen file to Azure Blob Storage.
 */
using Plisky.Diagnostics;
using Plisky.Boondoggle2;
using Plisky.Boondoggle2.Translation.Client;
using Plisky.Diagnostics.Listeners;
using Plisky.Plumbing;
using SimpleInjector;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace BdDebugRenderer {
	/// <summary>
	/// Carries two batches of log lines; both arrays start empty rather than null, so a new
	/// instance can be enumerated straight away.
	/// </summary>
	internal class LogUpdate {
		public string[] SystemLogMessages { get; set; }
		public string[] BlackBoxMessages { get; set; }

		public LogUpdate() {
			this.BlackBoxMessages = new string[0];
			this.SystemLogMessages = new string[0];
		}
	}

	internal static class Program {
		internal static DroneControlUnitBase dynamicBot;
		internal static SimulatorOutputter outey;
		internal static Plisky.Plumbing.Hub primaryHub;
		internal static Container cnt = new SimpleInjector.Container();
		/// <summary>
		/// A single display state object that SimulatorEngine writes to on each tick, turn and
		/// scan.
		/// </summary>
		public static DisplayData display = new DisplayData();

		[STAThread]
		static void Main() {
            Bilge b = new Bilge("default",TraceLevel.Info);
            b.AddHandler(new TCPHandler("127.0.0.1",9060));
            b.Info.Log("Simulator - Online");
            RegisterTypes();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new frmMain());
		}

		static void RegisterTypes() {
			// The delegate creates the hub on its first call and caches it in primaryHub, so every
			// resolve and any later read of primaryHub share one instance.
			cnt.Register<Plisky.Plumbing.Hub>(() => {
				if (primaryHub == null) {
					primaryHub = new Plisky.Plumbing.Hub("Simulator-Hub");
					primaryHub.InjectBilge(new Plisky.Diagnostics.Bilge("Simulator-Hub", TraceLevel.Warning), TraceLevel.Off);
				}
				return primaryHub;
			} , Lifestyle.Singleton);

			cnt.Register<bd2MapRepositoryBase, SimulatorMapRepository>();
			cnt.Register<IProvideBotInteractivity, bd2MesageBasedEngineLink>(Lifestyle.Singleton);
			cnt.Register<bd2Engine, SimulatorEngine>(Lifestyle.Transient);
			cnt.Register<IResolveBots, SimulatorReferenceResolver>();
			cnt.Register<bd2World, bd2World>(Lifestyle.Transient);
			cnt.Register<equipmentEngineLinkBase, bd2MessageBasedEquipmentLink>(Lifestyle.Singleton);
			cnt.Register<botEngineLinkBase, bd2MesageBasedEngineLink>(Lifestyle.Singleton);

			cnt.Register<EquipmentRepository, SimulatorEquipmentRepository>(Lifestyle.Singleton);
			cnt.Register<IProvideTemplates, SimulatorEquipmentRepository>(Lifestyle.Singleton);
			cnt.Register<EquipmentService>();

			cnt.Register<BaseBdOutputter, SimulatorOutputter>(Lifestyle.Singleton);
			// Resolving an instance locks a SimpleInjector container, so every Register call must
			// stay above this line. The cast holds because BaseBdOutputter is mapped to
			// SimulatorOutputter just above.
			outey = (SimulatorOutputter)cnt.GetInstance<BaseBdOutputter>();

			// Verify builds every registration once and throws if any of them cannot be
			// constructed, so a wiring error fails at startup rather than on first use.
			cnt.Verify();
		}
	}

	public class ReleaseToMarket : Form {
		private string fname;

		public string FilenameToUpload {
			get { return fname; }
			// Also mirrors the path into the read-only text box. Set it before Upload is clicked,
			// because the click handler opens the file from this value.
			set {
				fname = value;
				txtFilename.Text = fname;
			}
		}

		private System.ComponentModel.IContainer components = null;
		private TextBox txtFilename;
		private Label label1;
		private TextBox textBox2;
		private TextBox txtName;
		private TextBox txtVersion;
		private Label label2;
		private Label label3;
		private Button btnUpload;
		private TextBox txtType;
		private Label lblStatus;

		public ReleaseToMarket() {
			InitializeComponent();
		}

		private void btnUpload_Click(object sender,EventArgs e) {
			string cs=System.Configuration.ConfigurationManager.AppSettings["BlobStorageConnectionString"];

			try {
				Azure.Storage.Blobs.BlobServiceClient bsc = new Azure.Storage.Blobs.BlobServiceClient(cs);
				var containerclient = bsc.GetBlobContainerClient("dcudevelopment");
				using (var fs = System.IO.File.OpenRead(this.FilenameToUpload)) {
					// The blob name is Name_Version.Type; with the form's defaults it is
					// referencebot_1.0.csdcu.
					string targetName = txtName.Text + "_" + txtVersion.Text + "." + txtType.Text;
					containerclient.UploadBlob(targetName, fs);
				}
				// The button is disabled only after UploadBlob returns; if the upload throws, the
				// button stays enabled and the status shows why.
				this.btnUpload.Enabled = false;
				this.lblStatus.Text = "Upload complete, DCU heading for the GAUNTLET!";
			} catch (Exception ex) {
				// Only the first line of the exception message is shown, so a multi-line message
				// still fits the status label.
				this.lblStatus.Text = "Upload failed: " + ex.Message.Split('\n')[0];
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
			this.txtFilename = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtVersion = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btnUpload = new System.Windows.Forms.Button();
			this.txtType = new System.Windows.Forms.TextBox();
			this.lblStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtFilename
			// 
			this.txtFilename.Location = new System.Drawing.Point(63, 51);
			this.txtFilename.Name = "txtFilename";
			this.txtFilename.ReadOnly = true;
			this.txtFilename.Size = new System.Drawing.Size(632, 20);
			this.txtFilename.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(63, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(135, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Assembly && Type Selected.";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(62, 77);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(633, 20);
			this.textBox2.TabIndex = 2;
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(62, 128);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(227, 20);
			this.txtName.TabIndex = 3;
			this.txtName.Text = "referencebot";
			// 
			// txtVersion
			// 
			this.txtVersion.Location = new System.Drawing.Point(348, 128);
			this.txtVersion.Name = "txtVersion";
			this.txtVersion.Size = new System.Drawing.Size(100, 20);
			this.txtVersion.TabIndex = 4;
			this.txtVersion.Text = "1.0";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(63, 104);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(35, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "Name";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(345, 104);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(42, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "Version";
			// 
			// btnUpload
			// 
			this.btnUpload.Location = new System.Drawing.Point(542, 220);
			this.btnUpload.Name = "btnUpload";
			this.btnUpload.Size = new System.Drawing.Size(153, 23);
			this.btnUpload.TabIndex = 7;
			this.btnUpload.Text = "Upload";
			this.btnUpload.UseVisualStyleBackColor = true;
			this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
			// 
			// txtType
			// 
			this.txtType.Location = new System.Drawing.Point(483, 128);
			this.txtType.Name = "txtType";
			this.txtType.ReadOnly = true;
			this.txtType.Size = new System.Drawing.Size(100, 20);
			this.txtType.TabIndex = 4;
			this.txtType.Text = "csdcu";
			// 
			// lblStatus
			// 
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(441, 204);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(0, 13);
			this.lblStatus.TabIndex = 9;
			// 
			// ReleaseToMarket
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 450);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.btnUpload);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtType);
			this.Controls.Add(this.txtVersion);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtFilename);
			this.Name = "ReleaseToMarket";
			this.Text = "ReleaseToMarket";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
