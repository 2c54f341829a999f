/*
 * Acts as a startup launcher that shows a splash form and a progress strip, then decides whether
 * to run an installer or the client. When the form loads, StartUpAction ends any running
 * TorrentFeed2 processes and calls CheckUpdate. CheckUpdate uses GetOnlineVersion to fill
 * versionXml, reads the online version from it, and asks the user whether to download. A Yes leads
 * to GetUrl saving installer.exe, which is then started; otherwise the client starts and any
 * leftover installer.exe is deleted. Both paths close the splash and exit the launcher.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Net;

namespace TorrentFeed2
{
	/// <summary>
	/// Zusammenfassung für Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar1;
		/// <summary>
		/// Raw version document text, or null if the download failed; written only by
		/// GetOnlineVersion and read by CheckUpdate.
		/// </summary>
		private string versionXml;
		/// <summary>
		/// Created and shown in the constructor before InitializeComponent, and disposed at the end
		/// of StartUpAction.
		/// </summary>
		private frmSplash mySplash;

		/// <summary>
		/// The argument is ignored; a null check guards against a splash that was never created.
		/// </summary>
		public void DisposeSplashWindow(Object stateInfo)
		{
			if (mySplash != null)
			{
				mySplash.Hide();
				mySplash.Dispose();
			}
		}

		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			mySplash = new frmSplash();
			mySplash.Show();
			InitializeComponent();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode
		/// darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(0, 0);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(296, 23);
			this.progressBar1.TabIndex = 0;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 24);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.progressBar1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Starting TorrentFeed...";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
			
		}


		public void StartUpAction()
		{
			//first kill the running TorrentFeed Runtime if the update gets installed	
			Process[] allProcesses;
			allProcesses = Process.GetProcessesByName("TorrentFeed2");
			
			foreach (Process process in allProcesses)
			{
				process.Kill();
			} 
			allProcesses = null;

			// CheckUpdate returns true only when a newer installer was downloaded successfully.
			if (CheckUpdate() == true)
			{
				this.Text = "Processing updates...";			
				this.progressBar1.Value = 80;
				
				this.Text = "Starting TorrentFeed " + Application.ProductVersion + " installer...";
				this.progressBar1.Value = 90;
				Process.Start(Application.StartupPath + "\\installer.exe");
				this.progressBar1.Value = 100;
				DisposeSplashWindow(new object());
				Application.Exit();
			}
			else
			{
				this.Text = "Starting TorrentFeed " + Application.ProductVersion + " client...";
				this.progressBar1.Value = 90;
				Process.Start(Application.StartupPath + "\\torrentfeed2.exe");
				
				// The installer is deleted only after the client has been started, so a copy left
				// by an earlier update is cleaned up.
				if (File.Exists(Application.StartupPath + "\\installer.exe"))
				{
					File.Delete(Application.StartupPath + "\\installer.exe");
				}

				this.progressBar1.Value = 100;
				DisposeSplashWindow(new object());
				Application.Exit();
			}
		}

		
		/// <summary>
		/// A WebException from DownloadFile is not caught here; it reaches CheckUpdate, which
		/// reports it and returns false.
		/// </summary>
		private void GetUrl()
		{
			this.Text = "Downloading updates...";			
			WebClient MyLoad= new WebClient();
			MyLoad.DownloadFile("http://updates.example/torrentfeed/current/installer.exe",Application.StartupPath + "\\installer.exe");
			this.progressBar1.Value = 70;
		}


		private void GetOnlineVersion()
		{
				try
				{
					// Connect to the URL.
					WebRequest myWebRequest = WebRequest.Create("http://updates.example/torrentfeed/current/version.xml");
					myWebRequest.Proxy = WebProxy.GetDefaultProxy();

					// Get the response.
					using (StreamReader reader = new StreamReader(myWebRequest.GetResponse().GetResponseStream()))
					{
						// Newline characters are removed before the text is parsed as XML.
						versionXml = reader.ReadToEnd().Replace("\n","");
					}

				}
				catch (Exception ex)
				{
					// On failure, versionXml keeps its earlier value (null on first run), so
					// CheckUpdate skips parsing.
					MessageBox.Show(ex.Message, "Proxy error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
		}
		

		private bool CheckUpdate()
		{
			this.Text = "Checking for new version...";		
			this.progressBar1.Value = 10;

			string newVersion = "";
					
			GetOnlineVersion();		
			

			if (!String.IsNullOrEmpty(versionXml))
			{
				XmlDocument newVersionDoc = new XmlDocument();
				// A null resolver stops the parser from fetching external DTDs or entities.
				newVersionDoc.XmlResolver = null;
				try
				{
					newVersionDoc.LoadXml(versionXml);
				}
				catch (XmlException ex)
				{
					// After a parse error the document stays empty, no version element is found,
					// and newVersion remains empty.
					MessageBox.Show(ex.Message, "Proxy error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				this.progressBar1.Value = 20;
			
				// If several version or current elements exist, the last current element's text is
				// kept.
				XmlNodeList results = newVersionDoc.GetElementsByTagName("version");
				foreach(XmlNode result in results)
				{
					foreach(XmlNode tmp in result.ChildNodes)
					{
						switch( tmp.Name ) 
						{
							case "current":
								newVersion = tmp.InnerText;
								break;	
						}
					}
				}
			}

			this.progressBar1.Value = 30;

			// Any string difference triggers the prompt, including an older online version; "2.1"
			// against "2.0" prompts, and equal strings return false.
			if (newVersion != "" && newVersion.CompareTo (Application.ProductVersion) != 0)
			{
				if ( MessageBox.Show("There is a new version of TorrentFeed available.\n\nCurrent version is: " + Application.ProductVersion + "\nOnline version is:   " + newVersion + "\n\nDo you want to download the new version?", 
					"New version available", 
					MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Yes)
					
				{
					try
					{
						GetUrl();
						// True is returned only after the file is fully downloaded.
						return true;
					}
					catch (WebException ex)
					{
						MessageBox.Show(ex.Message, "Proxy error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}
				else
				{
					return false;
				}
			}	
			else
			{
				return false;
			}
		}		

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// The form is shown first so the progress bar is visible while the update check runs
			// synchronously inside Load.
			this.Show();
			StartUpAction();
		}
	}
}
