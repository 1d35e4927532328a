/*
 * Parses a typed number and asks Display.Instance.Goto to select it in the main list. The form
 * never closes itself, so several numbers can be tried in turn, and Goto reports one that is not
 * loaded.
 */
using System;
using System.Windows.Forms;

namespace tClilocEditor
{

	/// <summary>
	/// Selects the localization with the typed number in the main list.
	/// </summary>
	public class Go : Form
	{
		private TextBox textBox1;
		private Button button1;

		public Go()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(8, 8);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(120, 20);
			this.textBox1.TabIndex = 0;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(136, 6);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(56, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = "Go";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Go
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(200, 36);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button1,
																		  this.textBox1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Go";
			this.Text = "Go to";
			this.ResumeLayout(false);

		}

		private void button1_Click( object sender, EventArgs e )
		{
			int number;

			if ( !int.TryParse( textBox1.Text, out number ) )
			{
				MessageBox.Show( "Please enter the number of a localization.", "Not a number", MessageBoxButtons.OK, MessageBoxIcon.Error );
				return;
			}

			Display.Instance.Goto( number );
		}
	}

}
