using System;
using System.IO;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface.CSVParser
{
	/// <summary>
	/// Column indices must match CSVReader. Root and channel rows have 36 columns, group and device
	/// rows 26, and tag rows 40.
	/// </summary>
	public class CSVWriter
	{
		/// <summary>
		/// Rows are written as root, then for each channel: the channel, each group followed by its
		/// devices and their tags, then the devices directly under the channel. This gives
		/// CSVReader every parent before its children. The stream is closed at the end.
		/// </summary>
		public static void WriteToStream( TextWriter stream, RootModel rootModel )
		{

			WriteRowToStream( GetRootModelRow( rootModel ), stream );
			foreach ( ChannelModel channelModel in rootModel.Channels )
			{
				WriteRowToStream( GetChannelModelRow( channelModel ), stream );
				foreach ( GroupModel groupModel in channelModel.Groups )
				{
					WriteRowToStream( GetGroupModelRow( groupModel ), stream );
					foreach ( DeviceModel deviceModel in groupModel.Devices )
					{
						WriteRowToStream( GetDeviceModelRow( deviceModel ), stream );
						foreach ( TagModel tagModel in deviceModel.Tags )
						{
							WriteRowToStream( GetTagModelRow( tagModel ), stream );
						}
					}
				}
				foreach ( DeviceModel deviceModel in channelModel.Devices )
				{
					WriteRowToStream( GetDeviceModelRow( deviceModel ), stream );
					foreach ( TagModel tagModel in deviceModel.Tags )
					{
						WriteRowToStream( GetTagModelRow( tagModel ), stream );
					}
				}
			}

			stream.Close();
		}

		/// <summary>
		/// Transforms a rootmodel into a string array used for the csv parser.
		/// </summary>
		/// <param name="rootModel">The rootmodel that has to be saved to csv. </param>
		/// <returns>Returns a string array representing this rootmodel in csv. </returns>
		private static string[] GetRootModelRow( RootModel rootModel )
		{
			string[] row = {
							   rootModel.ObjectTag, //0
							   null, //1
							   null,
							   null,
							   null,
							   null,
							   null,
							   null, //7
							   rootModel.Retries, //8
							   rootModel.Timeout, //9
							   rootModel.RestartTime, //10
							   rootModel.Delay, //11
							   rootModel.CacheLiveTime, //12
							   rootModel.NrOfTelegrams, //13
							   rootModel.InitRead, //14
							   rootModel.SubCode, //15
							   rootModel.InitSpecial, //16
							   rootModel.AutoDisconnect, //17
							   rootModel.AutoDisconnectTime, //18
							   null, //19
							   null, //20
							   null,
							   null,
							   null,
							   null,
							   null,
							   null,
							   null,
							   null,
							   null,
							   null,
							   null,
							   null,
							   null, //33
							   null, //34
							   null //35
						   };
			return row;
		}

		/// <summary>
		/// Transforms a channelmodel into a string array used for the csv parser.
		/// </summary>
		/// <param name="channelModel">The channelmodel that has to be saved to csv. </param>
		/// <returns>Returns a string array representing this channelmodel in csv.</returns>
		private static string[] GetChannelModelRow( ChannelModel channelModel )
		{
			string[] row = {
							   channelModel.ObjectTag, //0
							   channelModel.ChannelName, //1
							   null, //2
							   null, //3
							   null, //4
							   null, //5
							   null, //6
							   channelModel.Description, //7
							   channelModel.Retries, //8
							   channelModel.Timeout, //9
							   channelModel.RestartTime, //10
							   channelModel.Delay, //11
							   channelModel.CacheLiveTime, //12
							   channelModel.NrOfTelegrams, //13
							   channelModel.InitRead, //14
							   channelModel.SubCode, //15
							   channelModel.InitSpecial, //16
							   channelModel.AutoDisconnect, //17
							   channelModel.AutoDisconnectTime, //18
							   channelModel.ComMode, //19
							   channelModel.IpAddress, //20
							   channelModel.PortNumber, //21
							   channelModel.ModemName, //22
							   channelModel.PhoneNumber, //23
							   channelModel.ComPort.ToString(),// 24
							   channelModel.Baudrate, //25
							   channelModel.DataBits, //26
							   channelModel.StopBits, //27
							   channelModel.Parity, //28
							   channelModel.FlowControl, //29
							   channelModel.ReconnectTime, //30
							   channelModel.ChannelOptions.ToString(), // 31
							   null, // 32
							   null, // 33
							   channelModel.DnsCacheTimeout, // 34
							   null // 35
						   };
			return row;
		}

		/// <summary>
		/// Transforms a groupmodel into a string array used for the csv parser.
		/// </summary>
		/// <param name="groupModel"> The groupmodel that has to be saved to csv. </param>
		/// <returns> Returns a string array representing this groupmodel in csv. </returns>
		private static string[] GetGroupModelRow( GroupModel groupModel )
		{
			string[] row = {
							   groupModel.ObjectTag, //0
							   groupModel.ChannelName, //1
							   groupModel.GroupName, //2
							   null, //3
							   null, //4
							   null, //5
							   null, //6
							   groupModel.Description, //7
							   groupModel.Retries, //8
							   groupModel.Timeout, //9
							   groupModel.RestartTime, //10
							   groupModel.Delay, //11
							   groupModel.CacheLiveTime, //12
							   groupModel.NrOfTelegrams, //13
							   groupModel.InitRead, //14
							   groupModel.SubCode, //15
							   groupModel.InitSpecial, //16
							   null, //17
							   null, //18
							   null, //19
							   null, //20
							   null, //21
							   null, //22
							   null, //23
							   null, //24
							   null, //25
						   };
			return row;
		}

		/// <summary>
		/// Transforms a devicemodel into a string array used for the csv parser.
		/// </summary>
		/// <param name="deviceModel"> The devicemodel that has to be saved to csv. </param>
		/// <returns> Returns a string array representing this devicemodel in csv. </returns>
		private static string[] GetDeviceModelRow( DeviceModel deviceModel )
		{
			// Column 25 stays empty here; only the template writer fills it.
			string[] row = {
							   deviceModel.ObjectTag, //0
							   deviceModel.ChannelName, //1
							   deviceModel.GroupName, //2
							   deviceModel.DeviceName, //3
							   null,  //4
							   null,  //5
							   null,  //6
							   deviceModel.Description, //7
							   deviceModel.Retries, //8
							   deviceModel.Timeout, //9
							   deviceModel.RestartTime, //10
							   deviceModel.Delay, //11
							   deviceModel.CacheLiveTime, //12
							   deviceModel.NrOfTelegrams, //13
							   deviceModel.InitRead, //14
							   deviceModel.SubCode, //15
							   deviceModel.InitSpecial, //16
							   null, //17
							   null, //18
							   deviceModel.DeviceAddress, //19
							   null, //20
							   null, //21
							   null, //22
							   null, //23
							   deviceModel.DeviceOption, //24
							   null //25
						   };
			return row;
		}

		/// <summary>
		/// Transforms a tagmodel into a string array used for the csv parser
		/// </summary>
		/// <param name="tagModel">The tagmodel that has to be saved to csv.</param>
		/// <returns>Returns a string array representing this tagmodel in csv.</returns>
		private static string[] GetTagModelRow( TagModel tagModel )
		{
			string[] row = {
							   tagModel.ObjectTag,		//0
							   tagModel.ChannelName,	//1
							   tagModel.GroupName,		//2
							   tagModel.DeviceName,	//3
							   tagModel.TagName,		//4
							   null, //5
							   null, //6
							   tagModel.Description, //7
							   null, //8
							   null, //9
							   null, //10
							   null, //11
							   null, //12
							   null, //13
							   null, //14
							   null, //15
							   null, //16
							   null, //17
							   null, //18
							   tagModel.DataRecord, //19
							   tagModel.TagType, //20
							   tagModel.DataType, //21
							   tagModel.AccessRights, //22
							   tagModel.Option1, //23
							   tagModel.Option2, //24
							   tagModel.Option3, //25
							   tagModel.PolynomOffset, //26
							   tagModel.PolynomRatio, //27
							   tagModel.ScriptFormula, //28
							   null, //29
							   null, //30
							   tagModel.RawZeroScale, //31
							   tagModel.RawFullScale, //32
							   tagModel.EngZeroScale, //33
							   tagModel.EngFullScale, //34
							   tagModel.DecimalsIfBSTR, //35
							   tagModel.ExpectedDataType, //36
							   tagModel.CiDibVib, //37
							   tagModel.ModBusRegister, //38
							   tagModel.ModBusRegisterLength //39
						   };
			return row;
		}

		/// <summary>
		/// Writes a string array representing a csv-row to the stream.
		/// </summary>
		/// <param name="row">A csv-row represented by a string array. </param>
		/// <param name="stream"> The stream the string array has to be written into. </param>
		private static void WriteRowToStream( string[] row, TextWriter stream )
		{
			// Every row, including the last, ends with \r\n. The reader consumes that as a single
			// line break.
			for ( int i = 0; i < row.Length; i++ )
			{
				WriteItem( stream, row[i] );
				if ( i < row.Length - 1 )
				{
					stream.Write( ',' );
				}
				else
				{
					stream.Write( '\r' );
					stream.Write( '\n' );
				}
			}
		}

		/// <summary>
		/// Writes one item in CSV to the stream.
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		/// <param name="item">Object who's string representation is written out to stream.</param>
		/// <remarks>If the object is null, it is not written out. If the string representation of the object contains characters that need to be escaped, it is escaped.</remarks>
		private static void WriteItem( TextWriter stream, Object item )
		{
			// Null is written as nothing between the commas, so it reads back as "" rather than
			// null.
			if ( item == null )
			{
				return;
			}
			string s = item.ToString();
			// A value containing a quote, comma, CR or LF is quoted, with its quotes doubled. For
			// example, a "b",c is written as "a ""b"",c".
			if ( s.IndexOfAny( "\",\n\r".ToCharArray() ) > -1 )
			{
				stream.Write( "\"" + s.Replace( "\"", "\"\"" ) + "\"" );
			}
			else
			{
				stream.Write( s );
			}
		}

		public static void WriteDeviceCsvTemplateToStream( DeviceModel dm, TextWriter stream )
		{
			string[] deviceModelRow = GetDeviceModelRow( dm );
			// Channel and group are blanked so the template is tied to no location. Column 25
			// carries the description that ParseTemplate reads back.
			deviceModelRow[1] = "";
			deviceModelRow[2] = "";
			deviceModelRow[25] = dm.TemplateDescription;
			WriteRowToStream( deviceModelRow, stream );
			foreach ( TagModel tag in dm.Tags )
			{
				string[] tagRow = GetTagModelRow( tag );
				tagRow[1] = "";
				tagRow[2] = "";
				WriteRowToStream( tagRow, stream );
			}

			stream.Close();
		}

		public static void WriteToModBusCSV( TextWriter stream, OpcServerContainer container )
		{
			foreach ( TagModel tag in container.GetAllTags() )
			{
				// Each row has four columns: marker, register, length and id. The id is built the
				// same way ParseModBusCSV matches it. For example, channel "Ch1", group "G",
				// device "M1" and tag "T" give "Ch1.G_M1.T"; with no group they give "Ch1.M1.T".
				string[] tagRemoteInformation = new string[ 4 ];
				tagRemoteInformation[0] = "[item]";
				tagRemoteInformation[1] = tag.ModBusRegister;
				tagRemoteInformation[2] = tag.ModBusRegisterLength;
				tagRemoteInformation[3] = tag.ChannelName + "." + tag.GroupName + ( tag.GroupName == "" ? "" : "_" ) + tag.DeviceName + "." + tag.TagName;
				WriteRowToStream( tagRemoteInformation, stream );
			}
			stream.Close();
		}
	}
}
