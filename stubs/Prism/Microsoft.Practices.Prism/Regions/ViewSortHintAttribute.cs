// Stand-in for Prism 4's ViewSortHintAttribute, written for this project; members as the project calls them.
using System;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Orders a view among the views of its region: views are sorted by hint (ordinal), a view
    /// without a hint counts as hint "", and views with equal hints keep the order they were added in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint)
        {
            Hint = hint;
        }

        public string Hint { get; private set; }
    }
}
