/*
 * Static entry points that open a file, or take an already open stream, and hand it to CSVReader
 * or CSVWriter, which parse or write it and close the reader or writer when done. Configuration
 * and ModBus files all share the ISO-8859-1 encoding below, while template files use the
 * StreamReader and StreamWriter default of UTF-8.
 */
using System.IO;
using System.Text;

namespace MbusOpcServerInterface.CSVParser
{
	public static class CSVHandler
	{
		public static bool LoadToContainer( string configFilePath, OpcServerContainer container )
		{
			// FileShare.ReadWrite lets the configuration be read even while another process still
			// has it open for writing.
			using ( FileStream fileStream = new FileStream( configFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
			{
				return CSVReader.Parse( new StreamReader( fileStream, encoding ), container );
			}
		}

		public static void Save( string configFilePath, RootModel rootModel )
		{
			CSVWriter.WriteToStream( new StreamWriter( configFilePath, false, encoding ), rootModel );
		}

		//fileStream is allready open, so do not open a new one in WriteToStream
		public static void Save( FileStream fileStream, RootModel rootModel )
		{
			// Truncates the open file first, so a shorter new configuration leaves no tail of old
			// content; closing the writer inside CSVWriter also closes this FileStream.
			fileStream.SetLength( 0 );
			CSVWriter.WriteToStream( new StreamWriter( fileStream, encoding ), rootModel );
		}

		public static void SaveToModBus( string path, OpcServerContainer container )
		{
			CSVWriter.WriteToModBusCSV( new StreamWriter( path, false, encoding ), container );
		}

		public static void ParseModbusCsv( string configFilePath, OpcServerContainer container )
		{
			using ( StreamReader reader = new StreamReader( configFilePath, encoding ) )
			{
				CSVReader.ParseModBusCSV( reader, container );
			}
		}

		public static void ParseTemplate( ref DeviceModel device, string pathToTemplate, int modbusOffset )
		{
			using ( StreamReader reader = new StreamReader( pathToTemplate ) )
			{
				CSVReader.ParseTemplate( reader, ref device, modbusOffset );
			}
		}

		public static void SaveDeviceAsTemplate( DeviceModel device, string pathToTemplate )
		{
			CSVWriter.WriteDeviceCsvTemplateToStream( device, new StreamWriter( pathToTemplate ) );
		}

		#region Encoding
		private static Encoding encoding = Encoding.GetEncoding( "ISO-8859-1" );
		#endregion Encoding
	}
}
