/*
 * Applies XML localization patches from the program's own folder to binary string tables in a game
 * install folder found through the registry. Main sets UODir, then for each XML file with a
 * localizations root fills the shared m_Patch list and calls PatchFile. PatchFile rewrites the
 * table and removes matched entries from m_Patch, so the list must be filled first.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace UOPatcher
{
	public class Patcher
	{
		private static string BaseDirectory;
		private static string UODir;
		/// <summary>
		/// Keyed by entry number. SortedList keeps the keys ascending, so appended entries come out
		/// in numeric order. Main clears it for each XML file, so patches never carry over to the
		/// next file.
		/// </summary>
		private static SortedList m_Patch = new SortedList();

		[STAThread]
		private static void Main( string[] args )
		{
			BaseDirectory = Path.GetDirectoryName( AppDomain.CurrentDomain.BaseDirectory );

			Console.WriteLine( "UO Patcher v2.0" );
			Console.WriteLine( "Written by: PatchSmith" );
			Console.WriteLine();
			Console.WriteLine( "If you have any questions, comments or concerns, you may post them on www.RunUO.com under the Third Party Forum." );
			Console.WriteLine();
			Console.Write( "Searching for UO Installation..." );
			// Tries a second registry key if the first is missing. The install folder is the
			// directory part of the ExePath value.
			RegistryKey reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Origin Worlds Online\\Ultima Online\\1.0");
			if (reg != null)
			{
				UODir = Path.GetDirectoryName(reg.GetValue("ExePath") as string);
				Console.Write("done");
			}
			else
			{
				reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Origin Worlds Online\\Ultima Online Third Dawn\\1.0");
				if (reg != null)
				{
					UODir = Path.GetDirectoryName(reg.GetValue("ExePath") as string);
					Console.Write("done");
				}
				else
				{
					Console.Write("failed");
					Console.WriteLine();
					Console.WriteLine("UO Patcher was not able to detect any verion of Ultima Online installed on your computer." );
					Console.ReadLine();
					return;
				}
			}

			try
			{
				Console.WriteLine();
				Console.Write( "Checking for patch files..." );
				string[] files = Directory.GetFiles( BaseDirectory, "*.xml" );
				if (files.Length <= 0)
				{
					Console.Write("complete. No patch files were found.");
					Console.ReadLine();
					return;
				}
				else
				{
					Console.Write("complete. {0} patch files found.", files.Length);

					for (int i = 0; i < files.Length; i++)
					{
						XmlDocument doc = new XmlDocument();
						doc.Load( files[i] );
						// Files whose root is not localizations are skipped. A missing element, an
						// unparsable number or a repeated id (SortedList.Add rejects duplicate
						// keys) throws into the outer catch, and the files after it are not
						// processed.
						XmlElement root = doc["localizations"];
						if (root != null)
						{
							// For example, a language of "xyz" targets cliloc.xyz.
							string file = String.Format( "cliloc.{0}", root["language"].InnerText );

							m_Patch.Clear();

							foreach(XmlElement node in root.GetElementsByTagName("cliloc"))
							{
								int id = int.Parse(node.GetAttribute("id"));
								string text = node["text"].InnerText;
								byte flag = byte.Parse(node["flag"].InnerText);

								m_Patch.Add( id, new PatchInfo(id, text, flag) );
							}

							PatchFile(file);
						}
					}
					Console.ReadLine();
				}
			}
			catch(Exception e)
			{
				Console.WriteLine(e.ToString());
				Console.ReadLine();
			}
		}

		public static void PatchFile(string file)
		{
			Console.WriteLine();
			Console.Write("Patching {0}...", file );
			// The original is renamed to a .temp sibling and read from there, while the new table
			// is written under the original name.
			string path = Path.Combine(UODir, file);
			string tempPath = String.Format( "{0}.temp", path );
			if (!File.Exists(path))
			{
				Console.Write("failed");
				Console.WriteLine("Unable to find {0}", file );
				return;
			}

			FileStream tempStream = null;
			FileStream mainStream = null;

			try
			{
				FileInfo info = new FileInfo(path);
				// A leftover temp file is deleted first, because MoveTo fails if the destination
				// exists.
				if (File.Exists(tempPath))
					File.Delete(tempPath);
				info.MoveTo(tempPath);

				tempStream = new FileStream(tempPath, FileMode.Open);
				mainStream = new FileStream(path, FileMode.Create);

				BinaryReader reader = new BinaryReader(tempStream);
				BinaryWriter writer = new BinaryWriter(mainStream);

				// Copy header
				int header = reader.ReadInt32();
				short flag = reader.ReadInt16();
				writer.Write(header);
				writer.Write(flag);

				// Patching...
				while (reader.PeekChar() != -1)
				{
					// Each record is a 4-byte number, a 1-byte flag, a 2-byte length and that many
					// text bytes.
					int number = reader.ReadInt32();
					byte entryFlag = reader.ReadByte();
					short length = reader.ReadInt16();
					byte[] buffer = reader.ReadBytes(length);

					// A match takes the XML flag and text and is removed, so only patches absent
					// from the table remain.
					if (m_Patch[number] != null )
					{
						PatchInfo patchInfo = (PatchInfo)m_Patch[number];

						entryFlag = patchInfo.Flag;
						buffer = Encoding.UTF8.GetBytes(patchInfo.Text);

						m_Patch.Remove(number);
					}
					WriteCliloc(writer, number, entryFlag, buffer);
				}

				reader.Close();
				tempStream.Close();

				// These unmatched patches are appended as new records after the copied table.
				foreach(PatchInfo patchInfo in m_Patch.Values)
				{
					int number = patchInfo.Number;
					byte entryFlag = patchInfo.Flag;
					byte[] buffer = Encoding.UTF8.GetBytes(patchInfo.Text);

					WriteCliloc(writer, number, entryFlag, buffer);
				}

				writer.Close();
				mainStream.Close();
				Console.Write("done");
			}
			catch(Exception e)
			{
				// Release both files, and once the new table is begun, put the original back
				if (tempStream != null)
					tempStream.Close();
				if (mainStream != null)
				{
					mainStream.Close();
					File.Delete(path);
					File.Move(tempPath, path);
				}
				Console.WriteLine(e.ToString());
				Console.ReadLine();				
			}
		}

		public static void WriteCliloc(BinaryWriter writer, int number, byte flag, byte[] buffer)
		{
			// For example, the text "Hi" encodes to 2 bytes, so its record is 4 + 1 + 2 + 2 = 9
			// bytes.
			writer.Write(number);
			writer.Write(flag);
			writer.Write((short)buffer.Length);
			writer.Write(buffer);
		}
	}

	public class PatchInfo
	{
		public int Number;
		public string Text;
		public byte Flag;

		public PatchInfo(int id, string text, byte flag)
		{
			Number = id;
			Text = text;
			Flag = flag;
		}
	}
}
