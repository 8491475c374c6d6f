/*
 * Signature for ProjectRefreshed handlers; Project always passes null event args.
 */
namespace AlmeTro.Modules.Ecuxxxx.XmlSerializer
{
    using System;

    public delegate void ProjectRefreshHandler(object sender, EventArgs e);
}
