/*
 * Links QuickOPC Data Access results to the tag model and the UI. `ReadValue` takes item-change
 * notifications and fills a `TagModel`'s value, timestamp, quality and status text, using
 * `GetQualityString` for the quality label. `Write` performs a single write on a client it creates
 * for the call, and reports refused writes in a localized dialog chosen by the COM error code. The
 * two setup methods register the embedded QuickOPC license and set the process-wide client
 * parameters that clients share.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Runtime.InteropServices;
using OpcLabs.EasyOpc.DataAccess;
using OpcLabs.BaseLib.ComponentModel;
using OpcLabs.EasyOpc;
using OpcLabs.EasyOpc.OperationModel;
using OpcLabs.EasyOpc.DataAccess.OperationModel;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface
{
	public static class OpcInterface
	{
		/// <summary>
		/// The `TagModel` comes from the subscription's `State` argument. There are three outcomes:
		/// a valid reading is copied over; a failure on a tag whose `AccessRights` parses to 2
		/// shows a read error with an empty `Status`; and any other failure also copies the
		/// exception text into `Status`. An exception thrown along the way, including a parse
		/// failure, only sets `Status`.
		/// </summary>
		public static void ReadValue(EasyDAItemChangedEventArgs e)
		{
			TagModel myTag = null;
			try
			{
				myTag = e.Arguments.State as TagModel;
				DAVtq vtq = e.Vtq;

				if (vtq != null && e.Exception == null)
				{
					// Only the first bad reading is replaced by the waiting text, because
					// `IsFirstRead` is cleared here; later bad readings take the normal path.
					if (vtq.Quality.IsBad && myTag.IsFirstRead == true)
					{
						myTag.Quality = "Waiting for data...";
						myTag.IsFirstRead = false;
						return;
					}

					if (vtq.Value != null)
					{
						myTag.Value = vtq.Value.ToString();
					}
					// The timestamp is shown in local time as a short date followed by a long
					// time.
					myTag.TimeStamp = vtq.Timestamp.ToLocalTime().ToShortDateString() + " " + vtq.Timestamp.ToLocalTime().ToLongTimeString();
					if (vtq.Quality != null)
					{
						if (vtq.Quality.IsBad)
						{
							// A bad quality blanks the value even when the server sent one, so
							// that a value is never displayed next to a bad quality.
							myTag.Value = "";
						}
						myTag.Quality = GetQualityString(vtq.Quality);
						myTag.QualityToolTip = vtq.Quality.ToString();
					}
					myTag.Status = "";
				}
								
				else if (Int32.Parse(myTag.AccessRights) == 2)
				{
					myTag.Value = "";
					myTag.TimeStamp = "";
					myTag.Quality = "Read Error";
					myTag.QualityToolTip = e.Exception.ToString() ;
					myTag.Status = "";
				}
				else
				{
					myTag.Value = "";
					myTag.TimeStamp = "";
					myTag.Quality = "Read Error";
					myTag.QualityToolTip = e.Exception.ToString();
					myTag.Status = e.Exception.ToString();
				}
			}

			catch (Exception ex)
			{
				if (myTag != null)
				{
					myTag.Status = ex.Message;
				}
			}
		}

		/// <summary>
		/// A null value returns false without contacting the server, and so does a write the
		/// server refuses. Each call creates and disposes its own client, which still uses the
		/// shared parameters.
		/// </summary>
		public static bool Write(string itemId, string value)
		{
			if (value == null)
			{
				return false;
			}

			using (var client = new EasyDAClient())
			{
				var itemDescriptor = new DAItemDescriptor(itemId);
				var serverDescriptor = new OpcLabs.EasyOpc.ServerDescriptor(ApplicationModel.ServerId);

				// This hold period is set on this client instance only, not on the shared
				// parameters.
				client.InstanceParameters.HoldPeriods.TopicWrite=9000;
				try
				{
					client.WriteItemValue(
					serverDescriptor,
					itemDescriptor,
					value);


				}
				catch (OpcException opc)
				{
					if (opc.InnerException is COMException com)
					{
						// Subtracting the base leaves the low offset of the COM error; for
						// example, an `ErrorCode` of `0xC0040018` gives `0x0018`, which selects
						// message 2422. Codes not listed fall to the generic message, and an inner
						// exception that is not a COM exception shows no dialog but still returns
						// false.
						var hresult = (uint)(com.ErrorCode - unchecked((int)0xC0040000));
						
						switch (hresult) 
						{ 
						case 0x000F:
							Dialogs.ShowError(ResourceLanguageHandler.GetValue(2421), ResourceLanguageHandler.GetValue(400));
							break;
						case 0x0018:
							Dialogs.ShowError(ResourceLanguageHandler.GetValue(2422), ResourceLanguageHandler.GetValue(400));
							break;
						case 0x0020:
							Dialogs.ShowError(ResourceLanguageHandler.GetValue(2423), ResourceLanguageHandler.GetValue(400));
							break;
						case 0x0027:
							Dialogs.ShowError(ResourceLanguageHandler.GetValue(2424), ResourceLanguageHandler.GetValue(400));
							break;
						default:
							Dialogs.ShowError(ResourceLanguageHandler.GetValue(2420), ResourceLanguageHandler.GetValue(400));
							break;
						}
						
						
					}
					
					
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Builds the category word followed by a space and a status in parentheses. For example,
		/// Bad with `NotConnected` gives "Bad (Not Connected)", Good with `GoodOther` gives "Good "
		/// with a trailing space, and a status not listed for its category gives "(Unknown)". A
		/// quality that is neither bad, good nor uncertain returns "Unknown".
		/// </summary>
		static public string GetQualityString(DAQuality quality)
		{
			string vals;
			if (quality.IsBad)
			{
				vals = "Bad ";

				switch (quality.StatusBitField)
				{
					case DAStatusChoice.BadOther:
						vals += "";
						break;
					case DAStatusChoice.ConfigurationError:
						vals += "(Config Error)";
						break;
					case DAStatusChoice.NotConnected:
						vals += "(Not Connected)";
						break;
					case DAStatusChoice.DeviceFailure:
						vals += "(Device Failure)";
						break;
					case DAStatusChoice.SensorFailure:
						vals += "(Sensor Failure)";
						break;
					case DAStatusChoice.LastKnownValue:
						vals += "(Last Known Value)";
						break;
					case DAStatusChoice.CommunicationFailure:
						vals += "(Comm Failure)";
						break;
					case DAStatusChoice.OutOfService:
						vals += "(Out of Service)";
						break;
					case DAStatusChoice.WaitingForInitialData:
						vals += "(Waiting for data)";
						break;
					default:
						vals += "(Unknown)";
						break;
				}
			}
			else if (quality.IsGood)
			{
				vals = "Good ";
				switch (quality.StatusBitField)
				{
					case DAStatusChoice.LastUsableValue:
						vals += "(Last Usable Value)";
						break;
					case DAStatusChoice.GoodOther:
						vals += "";
						break;
					default:
						vals += "(Unknown)";
						break;
				}
			}
			else if (quality.IsUncertain)
			{
				vals = "Uncertain ";
				switch (quality.StatusBitField)
				{
					case DAStatusChoice.UncertainOther:
						vals += "";
						break;
					case DAStatusChoice.LastUsableValue:
						vals += "(Last Usable Value)";
						break;
					case DAStatusChoice.SensorNotAccurate:
						vals += "(Sendsor not Accurate)";
						break;
					case DAStatusChoice.EngineeringUnitExceeded:
						vals += "(Eng Unit Exceed)";
						break;
					case DAStatusChoice.SubNormal:
						vals += "(Sub Normal)";
						break;
					default:
						vals += "(Unknown)";
						break;
				}
			}
			else
			{
				vals = "Unknown";
			}

			return vals;
		}

		/// <summary>
		/// Registers a license embedded as a resource in the executing assembly with the QuickOPC
		/// licensing manager.
		/// </summary>
		public static void ApplyQuickOPC_License()
		{
			LicensingManagement.Instance.RegisterManagedResource("QuickOPC", "Multipurpose",
				Assembly.GetExecutingAssembly(), "MbusOpcServerInterface.Resources.Key-Permanent-ShareIt-1999242958-20220122.bin");
		}

		/// <summary>
		/// Sets the reconnect delays, the status-check period and the client and topic age limits
		/// on `EasyDAClient.SharedParameters`, which apply process-wide to the clients that use
		/// them.
		/// </summary>
		public static void InitializeEasyDASharedParameters()
		{
			
			EasyDAClient.SharedParameters.ClientParameters.ServerShutdownReconnectDelay = 2000;
			EasyDAClient.SharedParameters.ClientParameters.ServerFailedReconnectDelay = 2000;
			EasyDAClient.SharedParameters.ClientParameters.ServerStatusCheckPeriod = 2000;
			EasyDAClient.SharedParameters.ClientParameters.ClientReconnectDelay = 10000;
			EasyDAClient.SharedParameters.MachineParameters.MachineReconnectDelay = 2000;
			EasyDAClient.SharedParameters.EngineParameters.MaxClientAge = 200;
			EasyDAClient.SharedParameters.EngineParameters.MaxTopicAge = 100;
		}
	}
}
