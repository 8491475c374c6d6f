/*
 * Holds one row of the communication table, one per message type, and raises change notifications
 * so the progress handler can update a row's count, cycle time, byte count and data in place.
 */
using System;
using System.Linq;
using DmcLib.Events;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
	public class CommunicationInfo : NotifyPropertyChanged
	{
		private string _Type;
		public string Type
		{
			get { return _Type; }
			set { SetProperty(ref _Type, value, () => this.Type); }
		}

		private int _Count;
		public int Count
		{
			get { return _Count; }
			set { SetProperty(ref _Count, value, () => this.Count); }
		}

		/// <summary>
		/// Milliseconds between the last two frames of this type, rounded; 0 for the first frame.
		/// </summary>
		private double _CycleTime;
		public double CycleTime
		{
			get { return _CycleTime; }
			set { SetProperty(ref _CycleTime, value, () => this.CycleTime); }
		}

		/// <summary>
		/// Text in brackets such as [8] rather than a number.
		/// </summary>
		private string _NumberOfBytes;
		public string NumberOfBytes
		{
			get { return _NumberOfBytes; }
			set { SetProperty(ref _NumberOfBytes, value, () => this.NumberOfBytes); }
		}

		private string _Data;
		public string Data
		{
			get { return _Data; }
			set { SetProperty(ref _Data, value, () => this.Data); }
		}
	}
}
