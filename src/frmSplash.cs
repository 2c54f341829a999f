using System;
using System.Windows.Forms;

namespace TorrentFeed2
{
	/// <summary>
	/// Splash window shown while the launcher starts. Its picture is missing art,
	/// so the window stays a blank placeholder.
	/// </summary>
	public class frmSplash : System.Windows.Forms.Form
	{
		public frmSplash()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode
		/// darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// frmSplash
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "frmSplash";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
