/*
 * Exception for a failed CAN connection; the parameterless form uses a fixed message, the others
 * pass their message and inner exception to Exception.
 */
using System;
using System.Windows;

namespace AlmeTro.Modules.Etdr0201a.Device
{
	[Serializable]
	public class CanCommunicationFaultException : Exception
	{
		public CanCommunicationFaultException() : base("Connection failed.")
		{
		}

		public CanCommunicationFaultException(string message) : base(message)
		{

		}

		public CanCommunicationFaultException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
