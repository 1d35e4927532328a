/*
 * Takes a number and a text for a new localization. It checks that the number parses and is not
 * yet in Display.Instance.Strings, then hands both to Display.Instance.Add.
 */
using System;
using System.Windows.Forms;

namespace tClilocEditor
{

	/// <summary>
	/// Adds a custom localization with a number the table does not have yet.
	/// </summary>
	public class Add : Form
	{
		private Label label1;
		private TextBox textBox1;
		private Label label2;
		private TextBox textBox2;
		private Button button1;

		public Add()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 20);
			this.label1.Text = "Number";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(56, 8);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(120, 20);
			this.textBox1.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 36);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 20);
			this.label2.Text = "Text";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(56, 36);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(304, 20);
			this.textBox2.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(288, 64);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(72, 24);
			this.button1.TabIndex = 2;
			this.button1.Text = "OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Add
			// 
			this.AcceptButton = this.button1;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(368, 96);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button1,
																		  this.textBox2,
																		  this.label2,
																		  this.textBox1,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Add";
			this.Text = "Add new";
			this.ResumeLayout(false);

		}

		private void button1_Click( object sender, EventArgs e )
		{
			int number;

			// TryParse rejects empty, non-numeric and out-of-range input; after either error the
			// form stays open for another try.
			if ( !int.TryParse( textBox1.Text, out number ) )
			{
				MessageBox.Show( "Please enter the number of the new localization.", "Not a number", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			else if ( Display.Instance.Strings.Contains( number ) )
			{
				MessageBox.Show( "A localization with that number already exists.", "Number in use", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			else
			{
				// Added as a custom entry, and kept for the patch file
				Display.Instance.Add( number, textBox2.Text );
				// The form closes only after a successful add, which the tests confirm by its
				// disposal.
				Close();
			}
		}
	}

}
