/*
 * Pairs a header string with a BlockShape as a plain data holder. Both properties simply store and
 * return their backing fields, with no checks, no copying and no change notification.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    public class CustomGalleryShape
    {
        private string header;
        private BlockShape shape;

        public string Header
        {
            set
            {
                header = value;
            }
            get
            {
                return header;
            }
        }

        public BlockShape Shape
        {
            set
            {
                shape = value;
            }
            get
            {
                return shape;
            }
        }

    }
}
