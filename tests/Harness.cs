using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using tClilocEditor;
using Xunit;

// The editor's windows share one display and its message loop: one test at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Tests
{
	/// <summary>
	/// Starts the editor's main window as Display.Main does, reaches its private members, and answers the
	/// modal boxes its jobs show.
	/// </summary>
	public static class Harness
	{
		static Harness()
		{
			// The editor finds the client through the registry; a test client keeps its warning box away.
			Environment.SetEnvironmentVariable( "MONO_REGISTRY_PATH", Registry( Temp() ) );
		}

		public static string Temp()
		{
			string dir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( dir );
			return dir;
		}

		/// <summary>
		/// A registry for Mono (MONO_REGISTRY_PATH) whose client key names an .exe in the given folder.
		/// </summary>
		public static string Registry( string client )
		{
			string root = Temp();
			string key = Path.Combine( root, "LocalMachine/software/origin worlds online/ultima online/1.0" );
			Directory.CreateDirectory( key );
			File.WriteAllText( Path.Combine( key, "values.xml" ), String.Format( "<values><value name=\"ExePath\" type=\"string\">{0}</value></values>", Path.Combine( client, "client.exe" ) ) );
			return root;
		}

		/// <summary>
		/// Writes a cliloc table of (number, text, flag) records.
		/// </summary>
		public static void WriteTable( string file, params object[][] records )
		{
			using ( BinaryWriter writer = new BinaryWriter( File.Create( file ) ) )
			{
				writer.Write( 2 );
				writer.Write( (short) 1 );

				foreach ( object[] record in records )
				{
					byte[] text = Encoding.UTF8.GetBytes( (string) record[1] );
					writer.Write( (int) record[0] );
					writer.Write( Convert.ToByte( record[2] ) );
					writer.Write( (short) text.Length );
					writer.Write( text );
				}
			}
		}

		/// <summary>
		/// Reads a cliloc table back as "number text flag" lines, in file order.
		/// </summary>
		public static string[] ReadTable( string file )
		{
			List<string> lines = new List<string>();

			using ( BinaryReader reader = new BinaryReader( File.OpenRead( file ) ) )
			{
				reader.ReadBytes( 6 );

				while ( reader.BaseStream.Position < reader.BaseStream.Length )
				{
					int number = reader.ReadInt32();
					byte flag = reader.ReadByte();
					string text = Encoding.UTF8.GetString( reader.ReadBytes( reader.ReadInt16() ) );
					lines.Add( String.Format( "{0} {1} {2}", number, text, flag ) );
				}
			}

			return lines.ToArray();
		}

		/// <summary>
		/// The main window, shown, with the table of the stand-in's kind loaded through File > Open.
		/// </summary>
		public static Display Editor()
		{
			string file = Path.Combine( Temp(), "cliloc.enu" );
			WriteTable( file, new object[] { 500002, "You cannot do that.", 0 }, new object[] { 500000, "Hello", 0 }, new object[] { 500001, "Welcome to Britannia", 0 } );

			Display display = new Display();
			display.Show();
			Call( display, "Open", file );
			return display;
		}

		/// <summary>
		/// Changes an entry's text as the Edit window does.
		/// </summary>
		public static void Modify( Display display, int number, string text )
		{
			ClilocEntry entry = (ClilocEntry) display.Strings[ number ];
			display.Modify( entry, Get<ListView>( display, "listView1" ).Items[ entry.ItemIndex ], text );
		}

		public static T Get<T>( object owner, string name )
		{
			return (T) owner.GetType().GetField( name, BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( owner );
		}

		public static object Call( object owner, string name, params object[] args )
		{
			MethodInfo method = owner.GetType().GetMethods( BindingFlags.Instance | BindingFlags.NonPublic ).First( m => m.Name == name && m.GetParameters().Length == args.Length );
			return method.Invoke( owner, args );
		}

		/// <summary>
		/// Clicks a menu item, answering the modal windows it opens as Run does.
		/// </summary>
		public static List<string> Click( object owner, string name, Action<Form> answer = null )
		{
			return Run( () => Get<MenuItem>( owner, name ).PerformClick(), answer );
		}

		/// <summary>
		/// The rows of a list as "text number" lines.
		/// </summary>
		public static string[] Rows( object owner )
		{
			return Get<ListView>( owner, "listView1" ).Items.Cast<ListViewItem>().Select( i => i.Text + " " + i.SubItems[1].Text ).ToArray();
		}

		public static string Selected( Display display )
		{
			return Rows( display )[ Get<ListView>( display, "listView1" ).SelectedIndices[0] ];
		}

		/// <summary>
		/// Types the texts into a window's textBox1, textBox2..., then presses its button; returns the
		/// captions of the boxes that answered.
		/// </summary>
		public static List<string> Enter( Form form, string button, params string[] texts )
		{
			for ( int i = 0; i < texts.Length; i++ )
				Get<TextBox>( form, "textBox" + ( i + 1 ) ).Text = texts[i];

			return Run( () => Press( button )( form ) );
		}

		public static T Last<T>()
		{
			return Application.OpenForms.OfType<T>().Last();
		}

		/// <summary>
		/// Presses the button with the given text where the form has one, else closes the form.
		/// </summary>
		public static Action<Form> Press( string text )
		{
			return form =>
			{
				Button button = form.Controls.OfType<Button>().FirstOrDefault( b => b.Text == text );

				if ( button != null )
					button.PerformClick();
				else
					form.Close();
			};
		}

		/// <summary>
		/// Runs a job while a timer answers each modal window it opens (by default: closes it, as Cancel
		/// does). Returns the captions of those windows, in order.
		/// </summary>
		public static List<string> Run( Action job, Action<Form> answer = null )
		{
			List<string> captions = new List<string>();
			HashSet<Form> answered = new HashSet<Form>();
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach ( Form form in Application.OpenForms.Cast<Form>().Where( f => f.Modal && f.Visible ).ToList() )
				{
					if ( answered.Add( form ) )
					{
						captions.Add( form.Text );
						( answer ?? Press( null ) )( form );
					}
				}
			};

			timer.Start();

			try
			{
				job();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}

			return captions;
		}
	}
}
