/*
 * Runs UO Patcher as a separate Mono process against a client folder and checks the table it
 * leaves there and the messages it prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using tClilocEditor;
using UOPatcher;
using Xunit;
using static Tests.Harness;

namespace Tests
{
	/// <summary>
	/// UO Patcher, run as its user runs it.
	/// </summary>
	public class PatcherTests
	{
		/// <summary>
		/// Runs UO Patcher under Mono from a copy of its folder with the patch files beside it, the client
		/// found through the registry, and no standard input. Returns what it printed.
		/// </summary>
		static string Patch( string client, params string[] patches )
		{
			// The patcher looks for patch files beside itself, so each run gets a fresh folder
			// holding only the given patches.
			string dir = Temp();
			string exe = Path.Combine( dir, "UOPatcher.exe" );
			File.Copy( typeof( Patcher ).Assembly.Location, exe );

			foreach ( string patch in patches )
				File.Copy( patch, Path.Combine( dir, Path.GetFileName( patch ) ) );

			ProcessStartInfo info = new ProcessStartInfo( "mono", exe );
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.EnvironmentVariables[ "MONO_REGISTRY_PATH" ] = Registry( client );

			using ( Process process = Process.Start( info ) )
			{
				// Closing input at once gives any prompt the patcher reads end of input instead of
				// blocking the test.
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		[Fact]
		public void PatchesTheTableWithAPatchFileTheEditorSaved()
		{
			Display display = Editor();
			string client = Temp();
			string table = Path.Combine( client, "cliloc.enu" );
			File.Copy( Get<string>( display, "m_File" ), table );
			byte[] original = File.ReadAllBytes( table );

			Modify( display, 500001, "Welcome" );
			display.Add( 600000, "Last" );
			display.Add( 500005, "Custom" );
			string patch = Path.Combine( Temp(), "enu.xml" );
			Run( () => Call( display, "CreatePatchFile", patch ) );

			Patch( client, patch );

			// Existing records keep file order and 500001 changes in place with flag 2; new
			// entries follow in number order, 500005 before 600000.
			Assert.Equal( new[] { "500002 You cannot do that. 0", "500000 Hello 0", "500001 Welcome 2", "500005 Custom 1", "600000 Last 1" }, ReadTable( table ) );
			// The unpatched table is kept beside it with a .temp suffix.
			Assert.Equal( original, File.ReadAllBytes( table + ".temp" ) );
		}

		[Fact]
		public void TellsOfNoPatchFilesAndOfAMissingTable()
		{
			string client = Temp();
			Assert.Contains( "No patch files were found.", Patch( client ) );

			string patch = Path.Combine( Temp(), "deu.xml" );
			File.WriteAllText( patch, "<localizations><language>deu</language></localizations>" );
			// The patch names language deu, and the client folder holds no cliloc.deu.
			Assert.Contains( "Unable to find cliloc.deu", Patch( client, patch ) );
		}
	}
}
