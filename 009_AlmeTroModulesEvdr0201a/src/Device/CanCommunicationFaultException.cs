/*
 * Defines the exception type for CAN communication faults: the parameterless constructor also
 * shows a blocking error message box, while the other two only pass the message and inner
 * exception on to the base class.
 */
using System;
using System.Windows;

namespace AlmeTro.Modules.Evdr0201a.Device
{
  public class CanCommunicationFaultException : Exception
  {
    public CanCommunicationFaultException ()
    {
      // The box appears when the exception object is created, before any throw or catch, and
      // blocks until the user dismisses it.
      MessageBox.Show("Connection failed.", "", MessageBoxButton.OK, MessageBoxImage.Hand);

    }

    public CanCommunicationFaultException ( string message )
      : base( message )
    {

    }

    public CanCommunicationFaultException ( string message, Exception inner )
      : base( message, inner )
    {

    }

  }//End class CanCommunicationFaultException
}//End namespace AlmeTro.Modules.Evdr0201a.Device
