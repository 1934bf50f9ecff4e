/*
 * A modal dialog that asks for a high-score name. On load it maximizes itself and fills the text
 * box from the host form's playerName, cut to 14 characters. It shows the soft input panel while
 * the box has focus and hides it on closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace ncircle
{
	public class Form2 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		public System.Windows.Forms.TextBox playerName;
		private mainForm controlHandle;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label label1;
		
		
		public Form2(mainForm control)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			controlHandle = control;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form2));
			this.playerName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			// 
			// playerName
			// 
			this.playerName.Location = new System.Drawing.Point(8, 64);
			this.playerName.Size = new System.Drawing.Size(120, 20);
			this.playerName.Text = "";
			this.playerName.GotFocus += new System.EventHandler(this.textBox_GotFocus);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 48);
			this.label1.Text = "You have nCircled yourself into the top ten. Enter your name or leave blank to re" +
				"main anonymous...";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(136, 64);
			this.button1.Size = new System.Drawing.Size(48, 20);
			this.button1.Text = "OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Form2
			// 
			this.ClientSize = new System.Drawing.Size(240, 224);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.playerName);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "High Score";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form2_Closing);
			this.Load += new System.EventHandler(this.Form2_Load);

		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{	
			// Setting DialogResult on a modal form closes it, and scoreEntry then reads the OK
			// result and the typed name.
			this.DialogResult = DialogResult.OK;			
		}

		/// <summary>
		/// Selecting all of the prefilled text means the first keystroke replaces it instead of
		/// appending to it.
		/// </summary>
		private void textBox_GotFocus(object sender, System.EventArgs e)
		{
			inputPanel1.Enabled = true;
			playerName.SelectAll();
		}

		private void Form2_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			inputPanel1.Enabled = false;	
		}

		private void Form2_Load(object sender, System.EventArgs e)
		{
			this.Focus();
			WindowState = FormWindowState.Maximized;
			MinimizeBox = false;
			// A 20-character owner name keeps only its first 14 characters, while a 9-character
			// name passes through whole.
			playerName.Text = controlHandle.playerName.Substring(0, (controlHandle.playerName.Length > 14 ? 14 : controlHandle.playerName.Length));
		}
	}
}
