/*
 * Watches the live values of one device's tags through an EasyDAClient subscription and limits how
 * long that watch runs. BeginMonitor drops any earlier subscription and blanks the old tags'
 * displayed values before subscribing to the new ones, so it can be called again without stopping
 * first; changed values are passed on to OpcInterface.ReadValue. A 500 ms one-shot timer, re-armed
 * at the end of each tick, updates the main view model's countdown and calls StopMonitor once the
 * limit runs out. StopMonitor clears IsReading, which the next tick turns into the not-running
 * state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using JetBrains.Annotations;
using MbusOpcServerInterface.Interfaces;
using OpcLabs.EasyOpc;
using OpcLabs.EasyOpc.DataAccess;
using OpcLabs.EasyOpc.DataAccess.OperationModel;
using Velnoza.Wpf.Localization;

namespace MbusOpcServerInterface.Monitor
{
	[Serializable]
	public class OpcTagReader : MarshalByRefObject, IDisposable
	{
		private readonly VmMainWindow mainViewModel;

		[NonSerialized]
		private TagModel[] tagsToMonitor;

		private EasyDAClient easyDaClient;

		private System.Timers.Timer monitorWatcherTimer;

		private DateTime monitorStartTime;

		private int iMinutes;

		private bool disposed;

		public bool IsReading { get; private set; }

		private readonly object lockObject = new object();

		public OpcTagReader( VmMainWindow mainViewModel )
		{
			this.mainViewModel = mainViewModel;
			// AutoReset false, together with the restart inside the handler, keeps ticks from
			// overlapping; the handler runs on a thread-pool thread, not the UI thread.
			this.monitorWatcherTimer = new System.Timers.Timer(500) { AutoReset = false };
			this.monitorWatcherTimer.Elapsed += new System.Timers.ElapsedEventHandler( this.MonitorWatcherTimer_Elapsed );
		}

		void ProcessAsyncCallback( IAsyncResult iAR )
		{
			Dispatcher.CurrentDispatcher.BeginInvoke( DispatcherPriority.Normal, new Action( () => 
				{
					this.ProcessEndInvoke( iAR );
				} ) );
		}

		/// <summary>
		/// AsyncState must be the DEL_ReadValues delegate that was started; any exception EndInvoke
		/// rethrows is discarded.
		/// </summary>
		void ProcessEndInvoke( IAsyncResult iAR )
		{
			try
			{
				DEL_ReadValues del = (DEL_ReadValues)iAR.AsyncState;
				del.EndInvoke( iAR );
			}
			catch
			{
			}
		}

		private delegate void DEL_ReadValues();

		public void BeginMonitor( DeviceModel device )
		{
			this.ResetEasyDAClient();
			this.ResetMonitoredTags();
			this.InitializeEasyDAClient();
			this.tagsToMonitor = this.GetTagsToMonitor( device ).ToArray();
			DAItemGroupArguments[] itemsToSubscribe = new DAItemGroupArguments[this.tagsToMonitor.Length];
			ServerDescriptor serverDescriptor = new ServerDescriptor( ApplicationModel.ServerId );
			for ( int i = 0; i < this.tagsToMonitor.Length; i++ )
			{
				if ( !VmMainWindow.Instance.ServerRunning )
				{
					this.tagsToMonitor[i].IsFirstRead = true;
				}
				// Each tag model is attached as the item's state object with a requested update
				// rate of 1000 ms, so change events can be matched back to it.
				itemsToSubscribe[i] = new DAItemGroupArguments( serverDescriptor, new DAItemDescriptor( this.tagsToMonitor[i].ItemId ), new DAGroupParameters( 1000 ), this.tagsToMonitor[i] );
			}
			this.IsReading = true;
			easyDaClient.SubscribeMultipleItems( itemsToSubscribe );
			// MonitorTimeLevel 0, 1 and 2 give 30 minutes, 4 hours and 24 hours; any other value
			// falls back to 30 minutes.
			switch ( RegistrySettings.Instance.MonitorTimeLevel )
			{
				case 0:
					this.iMinutes = 30;
					break;
				case 1:
					this.iMinutes = 240;
					break;
				case 2:
					this.iMinutes = 1440;
					break;
				default:
					this.iMinutes = 30;
					break;
			}
			this.monitorStartTime = DateTime.Now;
			this.monitorWatcherTimer.Start();
		}

		private void InitializeEasyDAClient()
		{
			if ( this.easyDaClient == null )
			{
				this.easyDaClient = new EasyDAClient();
			}
			this.InitializeEasyDAClientParameters();
			// ResetEasyDAClient detaches this handler before BeginMonitor reaches this point, so
			// repeated starts keep a single attachment.
			this.easyDaClient.ItemChanged += this.EasyDa_ItemChanged;
		}

		private List<TagModel> GetTagsToMonitor( DeviceModel device )
		{
			List<TagModel> tagsToMonitor = new List<TagModel>();
			if ( device != null )
			{
				foreach ( TagModel tag in device.Tags )
				{
					tagsToMonitor.Add( tag );
				}

				if ( ApplicationModel.DisplayStatTags )
				{
					foreach ( TagModel statTag in device.GetStatisticTags() )
					{
						tagsToMonitor.Add( statTag );
					}
				}
			}
			return tagsToMonitor;
		}

		private void ResetEasyDAClient()
		{
			if ( this.easyDaClient != null )
			{
				this.easyDaClient.UnsubscribeAllItems();
				this.easyDaClient.ItemChanged -= EasyDa_ItemChanged;
			}
		}

		private void InitializeEasyDAClientParameters()
		{
			this.easyDaClient.InstanceParameters.Mode.AllowAsynchronousMethod = true;
			this.easyDaClient.InstanceParameters.Mode.AllowSynchronousMethod = true;
			this.easyDaClient.Isolated = true;
			this.easyDaClient.InstanceParameters.HoldPeriods.ItemDetach = 100;
			this.easyDaClient.InstanceParameters.HoldPeriods.ServerDetach = 0;
			this.easyDaClient.InstanceParameters.HoldPeriods.TopicRead = 120000;
			this.easyDaClient.InstanceParameters.Timeouts.ReadItem = 60000;
		}

		private void MonitorWatcherTimer_Elapsed( object sender, System.Timers.ElapsedEventArgs e )
		{
			if ( IsReading )
			{
				if ( LicenseManager.Instance.IsDemoModeActive )
				{
					// Demo mode caps the run at 30 minutes, applied again on every tick.
					iMinutes = 30;
				}

				TimeSpan monitorDateMax = new TimeSpan( 0, iMinutes, 0 );
				
				this.mainViewModel.IsMonitorRunning = true;
				this.mainViewModel.MonitorLabelText = ResourceLanguageHandler.GetValue( 1700 );
				// Example: started at 10:00 with 30 minutes, a tick at 10:29:59.8 leaves 0.2 s;
				// the next tick, about half a second later, is below zero and stops the monitor.
				this.mainViewModel.MonitorTimeLeft = monitorDateMax - ( DateTime.Now - this.monitorStartTime );

				if ( this.mainViewModel.MonitorTimeLeft.TotalSeconds <= 0 )
				{
					this.mainViewModel.MainWindow.MonitorTagReader.StopMonitor();
					this.mainViewModel.IsMonitorRunning = false;
				}
				// Re-armed even after a stop request; once IsReading is false, the following tick
				// takes the else branch.
				this.monitorWatcherTimer.Start();
			}
			else
			{
				this.mainViewModel.IsMonitorRunning = false;
				this.mainViewModel.MonitorLabelText = ResourceLanguageHandler.GetValue( 1700 );
			}
		}

		private void EasyDa_ItemChanged( [ NotNull ] object sender, [ NotNull ] EasyDAItemChangedEventArgs e )
		{
			OpcInterface.ReadValue( e );
		}

		public void StopMonitor()
		{
			try
			{
				this.IsReading = false;
				this.ResetEasyDAClient();
				this.ResetMonitoredTags();
				this.monitorWatcherTimer.Stop();
			}
			catch
			{
				// Failures while unsubscribing are swallowed; IsReading is already false by then.
				return;
			}
		}

		private void ResetMonitoredTags()
		{
			if ( this.tagsToMonitor != null )
			{
				foreach ( TagModel tag in this.tagsToMonitor )
				{
					// Blanks the displayed value fields so the view shows no stale data from the
					// previous run.
					tag.Quality = "";
					tag.Value = "";
					tag.TimeStamp = "";
					tag.Status = "";
				}
			}
		}

		#region Disposing
		/// <summary>
		/// Only the client is released, and only once; later calls do nothing.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if ( !disposed )
			{
				if ( disposing )
				{
					if ( this.easyDaClient != null )
					{
						this.easyDaClient.Dispose();
						this.easyDaClient = null;
					}
				}

				disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		#endregion Disposing
	}
}
