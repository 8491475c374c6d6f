/*
 * Shows live bus traffic while the device is logged on. Logging on starts a background worker that
 * polls two message identifiers, unpacks each received frame into the transmit and receive bit
 * arrays and reports a CommunicationInfo per frame. The progress handler keeps one table row per
 * message type in CommInfo, using index to map each type to its row and prevTime to compute cycle
 * times. Logging off cancels the worker, zeroes the transmit bits and resets the row map, and the
 * next log-on empties the table before starting again.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Regions;
using DmcLib;
using DmcLib.Wpf.Commands;

using AlmeTro.Infrastructure;
using AlmeTro.Modules.MITEZA.XmlSerializer;
using AlmeTro.Modules.MITEZA.Device;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
	[Export]
	public class CommunicationViewModel : MITEZAWorkspaceBaseViewModel
	{
		private IModuleCommunicationInfo _ModuleCommunication;
		/// <summary>
		/// Replaced rather than reused when the previous worker is still running but cancelling,
		/// see StartLogging.
		/// </summary>
		private BackgroundWorker _LoggedOnWorker = null;

		/// <summary>
		/// Row position in CommInfo for each entry of type, or -1 while that type has no row yet;
		/// index, type and prevTime share one slot per type.
		/// </summary>
		int[] index = new int[] { -1, -1, -1 };
		string[] type = new string[] { "MITEZA", "Trans", "DM1" };
		int[] cycleTime = new int[3];
		/// <summary>
		/// Time of day in seconds of the last frame for each type.
		/// </summary>
		double[] prevTime = new double[3];

		/// <summary>
		/// Counts 1 ms sleeps since the last poll and is kept across sessions.
		/// </summary>
		private uint Timeout;
		private double currentTime;

		/// <summary>
		/// Resolved from the service locator on every access.
		/// </summary>
		public TransmitConfiguration TransmitConfiguration
		{
			get { return ServiceLocator.Current.GetInstance<TransmitConfiguration>(); }
		}

		public ReceiveConfiguration ReceiveConfiguration
		{
			get { return ServiceLocator.Current.GetInstance<ReceiveConfiguration>(); }
		}

		[Import]
		public IModuleCommunicationInfo ModuleCommunication
		{
			get { return _ModuleCommunication; }
			set { SetProperty(ref _ModuleCommunication, value, () => this.ModuleCommunication); }
		}

		private System.Collections.ObjectModel.ObservableCollection<CommunicationInfo> _CommInfo = new ObservableCollection<CommunicationInfo>();
		public System.Collections.ObjectModel.ObservableCollection<CommunicationInfo> CommInfo
		{
			get { return _CommInfo; }
			set { SetProperty(ref _CommInfo, value, () => this.CommInfo); }
		}
		public override void LoggedOn()
		{
			StartLogging();
		}
		public override void LoggedOff()
		{
			StopLogging();
		}
		private void StartLogging()
		{
			// A worker that is still running while cancelling can't be restarted, so a fresh one
			// takes its place; its handlers are removed first so its last progress reports no
			// longer reach this view model.
			if (
				_LoggedOnWorker == null ||
				(_LoggedOnWorker.IsBusy && _LoggedOnWorker.CancellationPending)
				)
			{
				if (_LoggedOnWorker != null)
				{
					_LoggedOnWorker.ProgressChanged -= LoggingProgress;
					_LoggedOnWorker.DoWork -= LoggingWork;
				}
				_LoggedOnWorker = new BackgroundWorker()
				{
					WorkerReportsProgress = true,
					WorkerSupportsCancellation = true
				};
				_LoggedOnWorker.ProgressChanged += LoggingProgress;
				_LoggedOnWorker.DoWork += LoggingWork;
			}

			// Nothing starts without project data, since LoggingWork reads the transmit period
			// from it; a worker that is already running is left alone, so repeated log-on calls
			// don't start a second loop.
			if (ProjectData != null && !_LoggedOnWorker.IsBusy)
			{
				CommInfo.Clear();
				_LoggedOnWorker.RunWorkerAsync();
			}
		}

		private void StopLogging()
		{
			if (_LoggedOnWorker != null && _LoggedOnWorker.IsBusy)
			{
				_LoggedOnWorker.CancelAsync();
			}
			
			//After ending the session all Bits must go 0
			for (int i = 0; i < TransmitConfiguration.bitValue.Count; i++)
				TransmitConfiguration.bitValue[i] = 0;

			//Reset index of communication messages
			index[0] = index[1] = index[2] = -1;
		}

		private void LoggingWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			// The period is divided by 100 and compared with the count of 1 ms sleeps: a period of
			// 1000 gives 10, and a period under 100 gives 0, which polls on every pass.
			uint Period = ProjectData.TransmitMessage.Period / 100U;

			// If the device is not connected when the worker starts, the work returns at once and
			// the worker completes without polling.
			if (ModuleCommunication.IsConnected())
			{
				while (true)
				{
					if (worker.CancellationPending)
					{
						e.Cancel = true;
						break;
					}
					if (Timeout >= Period)
					{
						// Set to 1 because this pass still adds 1 after its sleep, so polls come
						// every Period-1 passes, e.g. every 9 passes for a period of 1000.
						Timeout = 1;

						int r;
						// A fresh 8-byte buffer for each poll; rcvLength goes in as its size and
						// is then used as the received byte count.
						byte[] receivedData = new byte[8];
						int rcvLength = 8;

						//Reading for MITEZA device
						r = ModuleCommunication.readExt((int)TransmitConfiguration.ID, ref receivedData, ref rcvLength, 0x1FFFFFFF);

						// A positive result counts as a received frame; otherwise nothing is
						// reported or unpacked.
						if (r > 0)
						{
							// Bytes past rcvLength show as two spaces so the columns stay aligned;
							// 2 received bytes 1A 02 give 1A and 02 followed by six blank slots.
							worker.ReportProgress(0, new CommunicationInfo { 
								Type = "MITEZA", 
								NumberOfBytes = "[" + rcvLength.ToString() + "]", 
								Data = string.Format("{0}  {1}  {2}  {3}  {4}  {5}  {6}  {7}",
												receivedData[0].ToString("X2"),
												rcvLength >= 2 ? receivedData[1].ToString("X2") : "  ",
												rcvLength >= 3 ? receivedData[2].ToString("X2") : "  ",
												rcvLength >= 4 ? receivedData[3].ToString("X2") : "  ",
												rcvLength >= 5 ? receivedData[4].ToString("X2") : "  ",
												rcvLength >= 6 ? receivedData[5].ToString("X2") : "  ",
												rcvLength >= 7 ? receivedData[6].ToString("X2") : "  ",
												rcvLength >= 8 ? receivedData[7].ToString("X2") : "  ")
											});

							// Bit j of byte i goes to bitValue[i*8+j], least significant first:
							// byte 1 = 0x05 sets entries 8 and 10 to 1 and entries 9 and 11 to 15
							// to 0. The loop stops early if cancellation arrives mid-frame.
							for (int i = 0; i < rcvLength && !worker.CancellationPending; i++)
							{
								TransmitConfiguration.bitValue[(i * 8)] = receivedData[i] & 0x01;
								TransmitConfiguration.bitValue[(1 + i * 8)] = (receivedData[i] & 0x02) >> 1;
								TransmitConfiguration.bitValue[(2 + i * 8)] = (receivedData[i] & 0x04) >> 2;
								TransmitConfiguration.bitValue[(3 + i * 8)] = (receivedData[i] & 0x08) >> 3;
								TransmitConfiguration.bitValue[(4 + i * 8)] = (receivedData[i] & 0x10) >> 4;
								TransmitConfiguration.bitValue[(5 + i * 8)] = (receivedData[i] & 0x20) >> 5;
								TransmitConfiguration.bitValue[(6 + i * 8)] = (receivedData[i] & 0x40) >> 6;
								TransmitConfiguration.bitValue[(7 + i * 8)] = (receivedData[i] & 0x80) >> 7;
							}
						}
						//Service Tool -> module
						r = ModuleCommunication.readExt((int)ReceiveConfiguration.ID, ref receivedData, ref rcvLength, (int)ReceiveConfiguration.Mask);

						if (r > 0)
						{
							// Same row format as the transmit frame, tagged Trans.
							worker.ReportProgress(0, new CommunicationInfo { 
								Type = "Trans", 
								NumberOfBytes = "[" + rcvLength.ToString() + "]", 
								Data = string.Format("{0}  {1}  {2}  {3}  {4}  {5}  {6}  {7}",
												receivedData[0].ToString("X2"),
												rcvLength >= 2 ? receivedData[1].ToString("X2") : "  ",
												rcvLength >= 3 ? receivedData[2].ToString("X2") : "  ",
												rcvLength >= 4 ? receivedData[3].ToString("X2") : "  ",
												rcvLength >= 5 ? receivedData[4].ToString("X2") : "  ",
												rcvLength >= 6 ? receivedData[5].ToString("X2") : "  ",
												rcvLength >= 7 ? receivedData[6].ToString("X2") : "  ",
												rcvLength >= 8 ? receivedData[7].ToString("X2") : "  ")
											});

							// All eight slots are written, with bytes past rcvLength set to zero,
							// so a short frame clears data left by a longer one.
							ReceiveConfiguration.bitMessage[0] = receivedData[0];
							ReceiveConfiguration.bitMessage[1] = rcvLength >= 2 ? receivedData[1] : (byte)0x00;
							ReceiveConfiguration.bitMessage[2] = rcvLength >= 3 ? receivedData[2] : (byte)0x00;
							ReceiveConfiguration.bitMessage[3] = rcvLength >= 4 ? receivedData[3] : (byte)0x00;
							ReceiveConfiguration.bitMessage[4] = rcvLength >= 5 ? receivedData[4] : (byte)0x00;
							ReceiveConfiguration.bitMessage[5] = rcvLength >= 6 ? receivedData[5] : (byte)0x00;
							ReceiveConfiguration.bitMessage[6] = rcvLength >= 7 ? receivedData[6] : (byte)0x00;
							ReceiveConfiguration.bitMessage[7] = rcvLength >= 8 ? receivedData[7] : (byte)0x00;

							// Same bit layout as the transmit unpacking, without the cancellation
							// check.
							for (int i = 0; i < rcvLength; i++)
							{
								ReceiveConfiguration.bitValue[(i * 8)] = receivedData[i] & 0x01;
								ReceiveConfiguration.bitValue[(1 + i * 8)] = (receivedData[i] & 0x02) >> 1;
								ReceiveConfiguration.bitValue[(2 + i * 8)] = (receivedData[i] & 0x04) >> 2;
								ReceiveConfiguration.bitValue[(3 + i * 8)] = (receivedData[i] & 0x08) >> 3;
								ReceiveConfiguration.bitValue[(4 + i * 8)] = (receivedData[i] & 0x10) >> 4;
								ReceiveConfiguration.bitValue[(5 + i * 8)] = (receivedData[i] & 0x20) >> 5;
								ReceiveConfiguration.bitValue[(6 + i * 8)] = (receivedData[i] & 0x40) >> 6;
								ReceiveConfiguration.bitValue[(7 + i * 8)] = (receivedData[i] & 0x80) >> 7;
							}
						}

					}
					// Timeout counts these sleeps, so the actual poll interval depends on how long
					// each sleep really takes.
					System.Threading.Thread.Sleep(1);
					Timeout += 1;

				}//while
			}
		}

		/// <summary>
		/// Raised through BackgroundWorker progress reporting on the synchronization context that
		/// started the worker, which lets it change the observable CommInfo collection.
		/// </summary>
		private void LoggingProgress(object sender, ProgressChangedEventArgs progressChangedEventArgs)
		{
			CommunicationInfo info = progressChangedEventArgs.UserState as CommunicationInfo;
			currentTime = DateTime.Now.TimeOfDay.TotalSeconds;

			// Reports that arrive after cancellation was requested are dropped.
			if (info != null && !(_LoggedOnWorker != null && _LoggedOnWorker.CancellationPending))
			{
				// Looks for the slot whose type matches: an unseen type gets a new row, a seen
				// type updates its existing row.
				for (int i = 0; i < 3; i++)
				{
					if (index[i] == -1)
					{
						if (type[i] == info.Type)
						{
							info.Count = 1;
							info.CycleTime = 0;
							prevTime[i] = currentTime;

							// Rows stay in MITEZA, Trans, DM1 order whatever order frames arrive
							// in, and the insert position depends on how many rows already exist.
							if (CommInfo.Count == 0)
							{
								CommInfo.Add(info);
								index[i] = 0;
							}
							else if (CommInfo.Count == 1)
							{
								// With one row present, result is the slot that owns it. Example:
								// Trans arrived first (index[1] = 0), then MITEZA arrives with i =
								// 0, so MITEZA goes to row 0 and Trans's index becomes 1.
								int result = Array.FindIndex(index, element => (element != -1));

								if (i == 0)
								{
									CommInfo.Insert(i, info);

									index[i] = i;
									index[result] = 1;
								}
								else if (i == 1 && result == 0)
								{
									CommInfo.Insert(i, info);
									index[i] = i;
								}
								else if (i == 1 && result == 2)
								{
									CommInfo.Insert(0, info);

									index[i] = 0;
									index[result] = 1;
								}
								else if (i == 2)
								{
									CommInfo.Insert(1, info);
									index[i] = 1;
								}

							}
							else
							{
								// With two rows present, the new type's position i in the order is
								// also its row position, and afterwards the three slots map to
								// rows 0, 1 and 2.
								CommInfo.Insert(i, info);

								index[0] = 0;
								index[1] = 1;
								index[2] = 2;
							}

							break;
						}
					}
					else
					{
						// The incoming info object is discarded here; only its byte count and data
						// text are copied into the existing row, whose change notifications update
						// the display.
						if (CommInfo[index[i]].Type == info.Type)
						{
							CommInfo[index[i]].Count++;

							CommInfo[index[i]].NumberOfBytes = info.NumberOfBytes;
							CommInfo[index[i]].Data = info.Data;

							// Milliseconds since the previous frame of this type: frames at 10.25
							// s and 10.50 s give 250.
							CommInfo[index[i]].CycleTime = Math.Round((currentTime - prevTime[i]) * 1000);
							prevTime[i] = currentTime;

							break;
						}

					}
				}//for i
			}

		}

		/// <summary>
		/// Each read returns a new command that flashes demo mode through the module communication.
		/// </summary>
		public System.Windows.Input.ICommand SetToDemoModeCommand
		{
			get
			{
				return new RelayCommand(o => DemoMode.Flash(ModuleCommunication));
			}
		}
	}

}
