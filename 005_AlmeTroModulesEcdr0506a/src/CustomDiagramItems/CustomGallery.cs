/*
 * Holds one named group of gallery shapes: a header string and an observable shape list. The
 * constructor starts with an empty list, and callers may replace that list through the Shapes
 * setter.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    public class CustomGallery
    {
        string header;

        public string Header
        {
            get { return header; }
            set { header = value; }
        }

        ObservableCollection<CustomGalleryShape> shapes;

        public ObservableCollection<CustomGalleryShape> Shapes
        {
            get { return shapes; }
            set { shapes = value; }
        }

        public CustomGallery()
        {
            this.Shapes = new ObservableCollection<CustomGalleryShape>();
        }

     
    }
}
