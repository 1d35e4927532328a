/*
 * Shows a fixed tool window labelled with the program name and Display.Version. OK, which Enter
 * also presses as the AcceptButton, closes it.
 */
using System;
using System.Windows.Forms;

namespace tClilocEditor
{

	/// <summary>
	/// Shows the program's name and version.
	/// </summary>
	public class About : Form
	{
		private Label label1;
		private Button button1;

		public About()
		{
			InitializeComponent();

			label1.Text = String.Format( "UO Localization v{0}", Display.Version );
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(208, 20);
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(76, 48);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(72, 24);
			this.button1.TabIndex = 0;
			this.button1.Text = "OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// About
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(224, 80);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button1,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "About";
			this.Text = "About";
			this.ResumeLayout(false);

		}

		private void button1_Click( object sender, EventArgs e )
		{
			Close();
		}
	}

}
