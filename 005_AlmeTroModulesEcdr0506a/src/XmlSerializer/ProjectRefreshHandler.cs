/*
 * Delegate type for a refresh event, taking a sender and plain EventArgs.
 */
using System;

namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{
    public delegate void ProjectRefreshHandler(object sender, EventArgs e);
}
