/*
 * A modal dialog that collects a registration code. The host form reads code_tb once the SUBMIT
 * button has closed the dialog with OK, and the soft input panel opens when the box gains focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace ncircle
{
	public class Form3 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		public System.Windows.Forms.TextBox code_tb;
		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.Label label1;
		
		
		public Form3()
		{
			InitializeComponent();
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
			this.label1 = new System.Windows.Forms.Label();
			this.code_tb = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 56);
			this.label1.Text = "Please enter your registration code to continue. If you don\'t have a code to ente" +
				"r, please contact Seltato.com";
			// 
			// code_tb
			// 
			this.code_tb.Location = new System.Drawing.Point(8, 72);
			this.code_tb.Size = new System.Drawing.Size(136, 20);
			this.code_tb.Text = "";
			this.code_tb.GotFocus += new System.EventHandler(this.code_tb_GotFocus);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(152, 72);
			this.button1.Size = new System.Drawing.Size(64, 20);
			this.button1.Text = "SUBMIT";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Form3
			// 
			this.Controls.Add(this.button1);
			this.Controls.Add(this.code_tb);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "nCircle Registration";
			this.Load += new System.EventHandler(this.Form3_Load);

		}
		#endregion

		/// <summary>
		/// Setting DialogResult closes the modal dialog so that regoEntry can read code_tb.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{	
			this.DialogResult = DialogResult.OK;			
		}

		/// <summary>
		/// Shows the soft keyboard so a code can be typed on a device that has no hardware keys.
		/// </summary>
		private void code_tb_GotFocus(object sender, System.EventArgs e)
		{
			inputPanel1.Enabled = true;
		}

		private void Form3_Load(object sender, System.EventArgs e)
		{
			WindowState = FormWindowState.Maximized;
			MinimizeBox = false;
		}
	}
}
