/*
 * Defines an exception for CAN communication failures, with the usual three constructors passing
 * message and inner exception on to Exception.
 */
using System;
using System.Windows;


namespace AlmeTro.Modules.Evdr0201.Device
{
    public class CanCommunicationFaultException : Exception
    {
        public CanCommunicationFaultException()

        {
            // Shows a modal error dialog while the exception is being constructed, before it is
            // ever thrown or caught.
            MessageBox.Show("Connection failed.", "", MessageBoxButton.OK, MessageBoxImage.Error);
            
        }

        public CanCommunicationFaultException(string message)
            : base(message)
        {
        }

        public CanCommunicationFaultException(string message, Exception inner)
            : base(message, inner)
        {
        }

    }

}
