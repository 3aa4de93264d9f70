/*
 * Turns configuration CSV text into the model tree held by an OpcServerContainer, and also reads
 * device templates and ModBus register maps. The private CsvStream splits characters into rows of
 * fields; Parse dispatches each row on its first field, matched case-insensitively, and reads the
 * other values from fixed column indexes, the same positions CSVWriter emits. Children are
 * attached by looking up the channel, group and device named in their own columns, so parent rows
 * have to come earlier in the file. Duplicate names are reported and kept with a "_Copy" suffix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface.CSVParser
{
	public static class CSVReader
	{
		/// <summary>
		/// Returns true once every row is consumed, and false for empty input or any exception;
		/// after an exception the container is cleared rather than left half filled.
		/// </summary>
		public static bool Parse( TextReader stream, OpcServerContainer container )
		{
			CsvStream file = new CsvStream( stream );
			RootModel rm = container.Root;
			string[] row = file.GetNextRow();
			if ( row == null )
			{
				return false;
			}

			// Counts rows, not physical lines: a quoted field holding a line break keeps its row
			// at one count, so the reported number can be lower than the line shown in an editor.
			int currentLine = 1;
			try
			{
				while ( row != null )
				{
					switch ( row[0].ToLower() )
					{
						case "[root]":
							rm = ParseRoot( row );
							container.Root = rm;
							break;

						case "[channel]":
							ChannelModel cm = ParseChannel( row );
							if ( rm == null )
							{
								rm = new RootModel();
							}
							if ( rm.ContainsChannel( cm.ChannelName ) )
							{
								Dialogs.ShowError( ResourceLanguageHandler.GetValue( 430 ) + "\n" + cm.ChannelName + ".\n" + ResourceLanguageHandler.GetValue( 434 ) );
								cm.ChannelName += "_Copy";
							}
							rm.Channels.Add( cm );
							break;

						case "[group]":
							GroupModel gm = ParseGroup( rm, row );
							if ( rm.GetChannel( gm.ChannelName ).ContainsGroup( gm.GroupName ) )
							{
								Dialogs.ShowError( ResourceLanguageHandler.GetValue( 431 ) + "\n" + gm.GroupName + ".\n" + ResourceLanguageHandler.GetValue( 434 ) );
								gm.GroupName += "_Copy";
							}
							rm.GetChannel( gm.ChannelName ).Groups.Add( gm );
							break;

						case "[device]":
							DeviceModel dm = ParseDevice( row );

							// An empty GroupName means the device sits directly under the channel;
							// a group name the channel does not contain falls back to the same
							// placement with GroupName blanked, so a later save writes it under
							// the channel.
							if ( dm.GroupName == "" )
							{
								if ( rm.GetChannel( dm.ChannelName ).ContainsDevice( dm.DeviceName ) )
								{
									Dialogs.ShowError( ResourceLanguageHandler.GetValue( 432 ) + "\n" + dm.DeviceName + ".\n" + ResourceLanguageHandler.GetValue( 434 ) );
									dm.DeviceName += "_Copy";
								}
								rm.GetChannel( dm.ChannelName ).Devices.Add( dm );
							}
							else
							{
								if ( rm.GetChannel( dm.ChannelName ).ContainsGroup( dm.GroupName ) )
								{
									if ( rm.GetChannel( dm.ChannelName ).GetGroup( dm.GroupName ).ContainsDevice( dm.DeviceName ) )
									{
										Dialogs.ShowError( ResourceLanguageHandler.GetValue( 432 ) + "\n" + dm.DeviceName + ".\n" + ResourceLanguageHandler.GetValue( 434 ) );
										dm.DeviceName += "_Copy";
									}
									rm.GetChannel( dm.ChannelName ).GetGroup( dm.GroupName ).Devices.Add( dm );
								}
								else
								{
									if ( rm.GetChannel( dm.ChannelName ).ContainsDevice( dm.DeviceName ) )
									{
										Dialogs.ShowError( ResourceLanguageHandler.GetValue( 432 ) + "\n" + dm.DeviceName + ".\n" + ResourceLanguageHandler.GetValue( 434 ) );
										dm.DeviceName += "_Copy";
									}
									rm.GetChannel( dm.ChannelName ).Devices.Add( dm );
									dm.GroupName = "";
								}
							}
							break;
						case "[tag]":
							TagModel tm = ParseTag( row );

							// Tags follow the same placement rules; a tag whose group is missing
							// is looked up among the channel's own devices, matching where a
							// device with a missing group was put above.
							if ( tm.GroupName == "" )
							{
								if ( rm.GetChannel( tm.ChannelName ).GetDevice( tm.DeviceName ).ContainsTag( tm.TagName ) )
								{
									Dialogs.ShowError( ResourceLanguageHandler.GetValue( 433 ) + "\n" + tm.TagName + ".\n" + ResourceLanguageHandler.GetValue( 434 ) );
									tm.TagName += "_Copy";
								}
								rm.GetChannel( tm.ChannelName ).GetDevice( tm.DeviceName ).Tags.Add( tm );
							}
							else if ( rm.GetChannel( tm.ChannelName ).ContainsGroup( tm.GroupName ) )
							{
								if ( rm.GetChannel( tm.ChannelName ).GetGroup( tm.GroupName ).GetDevice( tm.DeviceName ).ContainsTag( tm.TagName ) )
								{
									Dialogs.ShowError( ResourceLanguageHandler.GetValue( 433 ) + "\n" + tm.TagName + ".\n" + ResourceLanguageHandler.GetValue( 434 ) );
									tm.TagName += "_Copy";
								}
								rm.GetChannel( tm.ChannelName ).GetGroup( tm.GroupName ).GetDevice( tm.DeviceName ).Tags.Add( tm );
							}
							else
							{
								if ( rm.GetChannel( tm.ChannelName ).GetDevice( tm.DeviceName ).ContainsTag( tm.TagName ) )
								{
									Dialogs.ShowError( ResourceLanguageHandler.GetValue( 433 ) + "\n" + tm.TagName + ".\n" + ResourceLanguageHandler.GetValue( 434 ) );
									tm.TagName += "_Copy";
								}
								rm.GetChannel( tm.ChannelName ).GetDevice( tm.DeviceName ).Tags.Add( tm );
								tm.GroupName = "";
							}
							break;

						// Unknown first fields are skipped, including the single empty field that
						// a blank line yields.
						default:
							break;
					}

					//Read the next row
					row = file.GetNextRow();
					currentLine++;
				}
				return true;
			}
			catch ( Exception e )
			{
				Dialogs.ShowError( "Error in csv on line " + currentLine + ", this error was received during runtime: " + e.Message );
				container.Clear();
				return false;
			}
			finally
			{
				// Closes the caller's reader on success and on failure alike.
				stream.Close();
			}
		}

		/// <summary>
		/// Parses a string array (derived from a single csv row) to a tagmodel.
		/// </summary>
		/// <param name="row">The string array representing the csv existance of a single tag. </param>
		/// <returns>Returns a new tagmodel with the values of the row. </returns>
		private static TagModel ParseTag( string[] row )
		{
			// Columns 0 to 4 are read outside the try, so a row with fewer than five fields throws
			// and aborts Parse; every later column is optional.
			TagModel tm = new TagModel
			{
				RawCsvData = ( string[] ) row.Clone(),
				ObjectTag = row[0],
				ChannelName = row[1],
				GroupName = row[2],
				DeviceName = row[3],
				TagName = row[4]
			};

			// The first missing column throws and the catch stops there, so a short row keeps
			// every field before that column and defaults after it; for a 30-field row Description
			// through ScriptFormula are set, while the scaling and later fields are not.
			try
			{
				tm.Description = row[7];
				//Databases
				tm.DataRecord = row[19];
				tm.TagType = row[20];
				tm.DataType = row[21];
				tm.AccessRights = row[22];
				tm.Option1 = row[23];
				tm.Option2 = row[24];
				tm.Option3 = row[25];

				//Polynoms
				tm.PolynomOffset = row[26];
				tm.PolynomRatio = row[27];
				tm.ScriptFormula = row[28];


				//Scaling
				tm.RawZeroScale = row[31];
				tm.RawFullScale = row[32];
				tm.EngZeroScale = row[33];
				tm.EngFullScale = row[34];
				tm.DecimalsIfBSTR = row[35];

				//Mbus specific
				tm.ExpectedDataType = row[36];
				tm.CiDibVib = row[37];


				//ModBus
				tm.ModBusRegister = GetValue( row, 38 );
				tm.ModBusRegisterLength = GetValue( row, 39 );

			}
			catch ( IndexOutOfRangeException )
			{

			}

			return tm;
		}

		/// <summary>
		/// Bounds-checked read: an index past the end returns defaultValue, so index 38 on a
		/// 38-field row gives an empty string by default.
		/// </summary>
		private static string GetValue( string[] array, int index, string defaultValue = "" )
		{
			if ( index >= array.Length )
			{
				return defaultValue;
			}
			return array[index];
		}

		/// <summary>
		/// Parses a string array (derived from a single csv row) to a devicemodel.
		/// </summary>
		/// <param name="row">The string array representing the csv existance of a single device. </param>
		/// <returns>Returns a new devicemodel with the values of the row. </returns>
		private static DeviceModel ParseDevice( string[] row )
		{
			DeviceModel dm = new DeviceModel
			{
				RawCsvData = ( string[] ) row.Clone(),
				ObjectTag = row[0],
				ChannelName = row[1],
				GroupName = row[2],
				DeviceName = row[3]
			};

			// Same truncation rule as tags: only columns before the first missing one are set;
			// columns 17, 18 and 20 to 23 are not read for devices.
			try
			{

				dm.Description = row[7];

				dm.Retries = row[8];
				dm.Timeout = row[9];
				dm.RestartTime = row[10];
				dm.Delay = row[11];
				dm.CacheLiveTime = row[12];
				dm.NrOfTelegrams = row[13];
				dm.InitRead = row[14];
				dm.SubCode = row[15];
				dm.InitSpecial = row[16];

				dm.DeviceAddress = row[19];

				dm.DeviceOption = row[24];
			}
			catch ( IndexOutOfRangeException )
			{

			}
			return dm;
		}

		/// <summary>
		/// Parses a string array (derived from a single csv row) to a groupmodel.
		/// </summary>
		/// <param name="rm">The rootmodel the group should be added to. </param>
		/// <param name="row">The string array representing the csv existance of a single group. </param>
		/// <returns>Returns a new groupmodel with the values of the row. </returns>
		private static GroupModel ParseGroup( RootModel rm, string[] row )
		{
			GroupModel gm = new GroupModel
			{
				RawCsvData = ( string[] ) row.Clone(),
				ObjectTag = row[0],
				ChannelName = row[1],
				GroupName = row[2]
			};

			try
			{
				gm.Description = row[7];

				gm.Retries = row[8];
				gm.Timeout = row[9];
				gm.RestartTime = row[10];
				gm.Delay = row[11];
				gm.CacheLiveTime = row[12];
				gm.NrOfTelegrams = row[13];
				gm.InitRead = row[14];
				gm.SubCode = row[15];
				gm.InitSpecial = row[16];
			}
			catch ( IndexOutOfRangeException )
			{

			}
			return gm;

		}

		/// <summary>
		/// Parses a string array (derived from a single csv row) to a channelmodel.
		/// </summary>
		/// <param name="row">The string array representing the csv existance of a single channel. </param>
		/// <returns>Returns a new channelmodel with the values of the row. </returns>
		private static ChannelModel ParseChannel( string[] row )
		{
			// A row holding only its tag has no channel name; this exception ends Parse through
			// its catch.
			if ( row.Length < 2 )
			{
				throw new ArgumentException( "Channel configuration row contains too few items.", "row" );
			}

			ChannelModel cm = new ChannelModel
			{
				RawCsvData = ( string[] ) row.Clone(),
				ObjectTag = row[0],
				ChannelName = row[1]
			};


			try
			{

				cm.Description = row[7];

				cm.Retries = row[8];
				cm.Timeout = row[9];
				cm.RestartTime = row[10];
				cm.Delay = row[11];
				cm.CacheLiveTime = row[12];
				cm.NrOfTelegrams = row[13];
				cm.InitRead = row[14];
				cm.SubCode = row[15];
				cm.InitSpecial = row[16];
				cm.AutoDisconnect = row[17];
				cm.AutoDisconnectTime = row[18];

				cm.ComMode = row[19];
				cm.IpAddress = row[20];
				cm.PortNumber = row[21];

				//Modem
				cm.ModemName = row[22];
				cm.PhoneNumber = row[23];

				//Serialport settings
				int comPort;
				// An unparsable port leaves 0, and an unknown option name leaves the default
				// ChannelOptions value, because TryParse writes the default on failure.
				int.TryParse( row[24], out comPort );
				cm.ComPort = comPort;
				cm.Baudrate = row[25];
				cm.DataBits = row[26];
				cm.StopBits = row[27];
				cm.Parity = row[28];
				cm.FlowControl = row[29];

				//Other
				cm.ReconnectTime = row[30];
				ChannelOptions chanOption;
				Enum.TryParse<ChannelOptions>( row[31], out chanOption );
				cm.ChannelOptions = chanOption;
				cm.DnsCacheTimeout = row[34];
			}
			catch ( IndexOutOfRangeException )
			{

			}
			return cm;
		}

		/// <summary>
		/// Parses a string array (derived from a single csv row) to a rootmodel.
		/// </summary>
		/// <param name="row">The string array representing the csv existance of a rootmodel. </param>
		/// <returns>Returns a new rootmodel with the values of the row. </returns>
		private static RootModel ParseRoot( string[] row )
		{
			RootModel r = new RootModel
			{
				RawCsvData = ( string[] ) row.Clone(),
				ObjectTag = row[0]
			};

			try
			{
				r.Retries = row[8];
				r.Timeout = row[9];
				r.RestartTime = row[10];
				r.Delay = row[11];
				r.CacheLiveTime = row[12];
				r.NrOfTelegrams = row[13];
				r.InitRead = row[14];
				r.SubCode = row[15];
				r.InitSpecial = row[16];
				// Blank columns 17 and 18 leave the RootModel's own values in place, unlike the
				// other fields here.
				if ( !string.IsNullOrEmpty( row[17] ) )
				{
					r.AutoDisconnect = row[17];
				}
				if ( !string.IsNullOrEmpty( row[18] ) )
				{
					r.AutoDisconnectTime = row[18];
				}
			}
			catch ( IndexOutOfRangeException )
			{

			}
			return r;
		}

		/// <summary>
		/// Builds a device from a file written by WriteDeviceCsvTemplateToStream. The [device] row
		/// replaces the caller's device, and tags read afterwards are added to that same object, so
		/// they appear on the result by reference. Tag rows before any [device] row go to a
		/// throwaway device, and without a [device] row the caller's device stays unchanged.
		/// </summary>
		public static void ParseTemplate( TextReader stream, ref DeviceModel device, int modBusOffset )
		{
			CsvStream file = new CsvStream( stream );
			string[] row = file.GetNextRow();
			if ( row == null )
			{
				return;
			}
			DeviceModel tempDevice = new DeviceModel();
			
			while ( row != null )
			{
				switch ( row[0].ToLower() )
				{
					case "[device]":
						tempDevice = ParseDevice( row );
						// Column 25 is read outside any catch, so a device row shorter than 26
						// fields throws to the caller.
						tempDevice.TemplateDescription = row[25];

						device = tempDevice;
						break;

					case "[tag]":
						TagModel tm = ParseTag( row );
						int tempValue;
						// Registers are shifted by modBusOffset only in a ModBus project, for tags
						// with an expected data type and a numeric register: register 100 with
						// offset 20 becomes 120; anything else keeps its written value.
						if ( ApplicationModel.MainProject.IsModBus &&
							 tm.ExpectedDataType != "" &&
							 int.TryParse( tm.ModBusRegister, out tempValue ) )
						{
							tm.ModBusRegister = ( tempValue + modBusOffset ).ToString();
						}

						tempDevice.Tags.Add( tm );
						break;
				}
				row = file.GetNextRow();
			}

			stream.Close();
		}

		/// <summary>
		/// Reads rows of [item], register, length and item ID, and copies the register pair onto
		/// the tag whose composed ID matches; IDs with no matching tag are ignored.
		/// </summary>
		public static void ParseModBusCSV( TextReader stream, OpcServerContainer container )
		{
			CsvStream file = new CsvStream( stream );
			string[] row = file.GetNextRow();
			if ( row == null )
			{
				return;
			}
			
			// The tag list is collected once, and the rows only update those existing TagModel
			// objects.
			List<TagModel> tagModels = container.GetAllTags();
			
			while ( row != null )
			{
				switch ( row[0].ToLower() )
				{
					case "[item]":
						
						string modBusRegister = row[1];
						string modBusRegisterLength = row[2];
						string itemID = row[3];
						if ( tagModels.Count != 0 )
						{
							// The ID is composed as in WriteToModBusCSV: channel C, group G,
							// device D and tag T give C.G_D.T, and without a group C.D.T.
							IEnumerable<TagModel> tempTag = tagModels.Where( t => t.ChannelName + "." + t.GroupName + ( t.GroupName == "" ? "" : "_" ) + t.DeviceName + "." + t.TagName == itemID );
							if ( tempTag != null )
							{
								if ( tempTag.Count() != 0 )
								{
									// Single throws if two tags compose the same ID, and nothing
									// here catches it.
									TagModel trueTag = tempTag.Single();
									trueTag.ModBusRegister = modBusRegister;
									trueTag.ModBusRegisterLength = modBusRegisterLength;
								}
							}
						}
						break;
				}
				row = file.GetNextRow();
			}

			stream.Close();
		}
		
		/// <summary>
		/// Small CSV tokenizer over a TextReader with a 4096-character buffer; GetNextRow returns
		/// one row's fields and returns null only once the input is exhausted.
		/// </summary>
		private class CsvStream
		{
			public CsvStream( TextReader s )
			{
				stream = s;
			}

			public string[] GetNextRow()
			{
				// GetNextItem returns null after a row's last field or at end of stream, so an
				// empty list means no more input; a blank line still yields one empty field.
				List<string> row = new List<string>();
				while ( true )
				{
					string s = GetNextItem();
					if ( s == null )
					{
						if ( row.Count == 0 )
						{
							return null;
						}
						return row.ToArray();
					}
					row.Add( s );
				}
			}

			/// <summary>
			/// Reads one field. quoted marks a field that opened with a quote, pending means no
			/// character has been taken yet so leading spaces are dropped, and p means the closing
			/// quote was seen. Inside quotes, commas and line breaks are data and a doubled quote
			/// becomes one quote: the text "a ""b"", c",d yields a "b", c and then d.
			/// </summary>
			private string GetNextItem()
			{
				// EOL was set by the previous field's line break: report the end of the row once
				// and clear the flag for the next row.
				if ( EOL )
				{
					EOL = false;
					return null;
				}
				bool quoted = false;
				bool pending = true;
				bool p = false;
				StringBuilder item = new StringBuilder();
				while ( true )
				{
					char ch = GetNextChar( true );
					if ( EOS )
					{
						// At end of stream a non-empty field is returned, while an empty one
						// becomes null, so a trailing empty field on an unterminated last line is
						// dropped.
						if ( item.Length > 0 )
						{
							return item.ToString();
						}
						return null;
					}
					if ( ( p || !quoted ) && ch == ',' )
					{
						return item.ToString();
					}
					if ( ( pending || p || !quoted ) && ( ch == '\n' || ch == '\r' ) )
					{
						EOL = true;
						// CR LF is consumed as one break; otherwise the leftover LF would start an
						// extra row holding one empty field.
						if ( ch == '\r' && GetNextChar( false ) == '\n' )
						{
							GetNextChar( true );
						}
						return item.ToString();
					}
					if ( pending && ch == ' ' )
					{
						continue;
					}
					if ( pending && ch == '"' )
					{
						quoted = true;
						pending = false;
						continue;
					}
					if ( pending )
					{
						pending = false;
						item.Append( ch );
						continue;
					}
					if ( ch == '"' && quoted )
					{
						// Peeks without consuming to tell an escaped quote from the closing one.
						if ( GetNextChar( false ) == '"' )
						{
							item.Append( GetNextChar( true ) );
						}
						else
						{
							p = true;
						}
						continue;
					}
					// Characters after the closing quote but before a comma are still appended to
					// the field.
					item.Append( ch );
				}
			}

			/// <summary>
			/// Refills the buffer once it is used up; at end of input it sets EOS, which stays set,
			/// and returns a null character. With eat false it peeks at the next character without
			/// advancing.
			/// </summary>
			private char GetNextChar( bool eat )
			{
				if ( pos >= length )
				{
					length = stream.ReadBlock( buffer, 0, buffer.Length );
					if ( length == 0 )
					{
						EOS = true;
						return '\0';
					}
					pos = 0;
				}
				if ( eat )
				{
					return buffer[pos++];
				}
				return buffer[pos];
			}

			private TextReader stream;

			private char[] buffer = new char[4096];

			private bool EOS;

			private bool EOL;

			private int pos;

			private int length;
		}

	}
}
