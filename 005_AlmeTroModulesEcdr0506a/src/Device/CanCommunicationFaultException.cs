using System;
using DmcLib.Logging;

namespace AlmeTro.Modules.Ecdr0506a.Device
{
    /// <summary>
    /// Model of a CAN communication fault exception
    /// </summary>
    [Serializable]
    public class CanCommunicationFaultException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CanCommunicationFaultException() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        public CanCommunicationFaultException(string message) : base(message) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="inner">Inner Exception</param>
        public CanCommunicationFaultException(string message, Exception inner) : base(message, inner) { }
    }
}
