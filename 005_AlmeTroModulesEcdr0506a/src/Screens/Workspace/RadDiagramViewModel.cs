/*
 * Holds the item collections behind the diagram palettes. The main diagram has a hardware
 * collection plus gallery, utility, memory and Can collections, and each of ten macro diagrams, M1
 * to M10, has the same four. Every collection property passes straight through to its own private
 * field, so whoever fills them must assign them before a view reads them, and until then each
 * reads as null. The diagram screens, the fault block and the service tool view model are not
 * stored here: they are fetched from ServiceLocator.Current on every read, so the locator provider
 * must be set before any of them is touched. The class is exported through MEF under its own type
 * and is declared partial.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace;

[Export]
public partial class RadDiagramViewModel : Ecdr0506aWorkspaceBaseViewModel
{
    /// <summary>
    /// Only the main diagram has a hardware collection; the macro sets below carry gallery,
    /// utility, memory and Can collections but no hardware one. The setter stores the reference and
    /// raises no property change, so a view already bound keeps reading the old instance after a
    /// reassignment. Adds and removes on the current collection still reach bound views through
    /// ObservableCollection's own change events.
    /// </summary>
    public ObservableCollection<CustomGallery> HardwareItems
    {
        get => _hardwareItems;
        set => _hardwareItems = value;
    }

    /// <summary>
    /// Each getter returns exactly the instance last assigned, including null, with no copy and no
    /// lazy creation.
    /// </summary>
    public ObservableCollection<CustomGallery> GalleryItems
    {
        get => _galleryItems;
        set => _galleryItems = value;
    }

    public ObservableCollection<CustomGallery> UtilityItems
    {
        get => _utilityItems;
        set => _utilityItems = value;
    }

    public ObservableCollection<CustomGallery> MemoryItems
    {
        get => _memoryItems;
        set => _memoryItems = value;
    }

    public ObservableCollection<CustomGallery> CanItems
    {
        get => _canItems;
        set => _canItems = value;
    }

    /// <summary>
    /// Resolved through the locator on every read rather than cached. The result is whatever the
    /// container hands out for RadDiagramScreen at that moment, so whether two reads give the same
    /// screen depends on how that type is registered.
    /// </summary>
    public RadDiagramScreen DiagramContent => ServiceLocator.Current.GetInstance<RadDiagramScreen>();
    /// <summary>
    /// Macro collections follow one pattern: the Mn prefix on GalleryItems, UtilityItems,
    /// MemoryItems and CanItems pairs with the MnDiagramContent screen of the same n, so
    /// M1GalleryItems goes with M1DiagramContent. Adding or renaming a macro set means keeping the
    /// property, its backing field and the screen property in step.
    /// </summary>
    public ObservableCollection<CustomGallery> M1GalleryItems
    {
        get => _m1GalleryItems;
        set => _m1GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M1UtilityItems
    {
        get => _m1UtilityItems;
        set => _m1UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M1MemoryItems
    {
        get => _m1MemoryItems;
        set => _m1MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M1CanItems
    {
        get => _m1CanItems;
        set => _m1CanItems = value;
    }

    public ObservableCollection<CustomGallery> M2GalleryItems
    {
        get => _m2GalleryItems;
        set => _m2GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M2UtilityItems
    {
        get => _m2UtilityItems;
        set => _m2UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M2MemoryItems
    {
        get => _m2MemoryItems;
        set => _m2MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M2CanItems
    {
        get => _m2CanItems;
        set => _m2CanItems = value;
    }

    public ObservableCollection<CustomGallery> M3GalleryItems
    {
        get => _m3GalleryItems;
        set => _m3GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M3UtilityItems
    {
        get => _m3UtilityItems;
        set => _m3UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M3MemoryItems
    {
        get => _m3MemoryItems;
        set => _m3MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M3CanItems
    {
        get => _m3CanItems;
        set => _m3CanItems = value;
    }

    /// <summary>
    /// The macro 4 set has the same plain get and set as the main set, with no notification when a
    /// collection is reassigned.
    /// </summary>
    public ObservableCollection<CustomGallery> M4GalleryItems
    {
        get => _m4GalleryItems;
        set => _m4GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M4UtilityItems
    {
        get => _m4UtilityItems;
        set => _m4UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M4MemoryItems
    {
        get => _m4MemoryItems;
        set => _m4MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M4CanItems
    {
        get => _m4CanItems;
        set => _m4CanItems = value;
    }

    public ObservableCollection<CustomGallery> M5GalleryItems
    {
        get => _m5GalleryItems;
        set => _m5GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M5UtilityItems
    {
        get => _m5UtilityItems;
        set => _m5UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M5MemoryItems
    {
        get => _m5MemoryItems;
        set => _m5MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M5CanItems
    {
        get => _m5CanItems;
        set => _m5CanItems = value;
    }

    public ObservableCollection<CustomGallery> M6GalleryItems
    {
        get => _m6GalleryItems;
        set => _m6GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M6UtilityItems
    {
        get => _m6UtilityItems;
        set => _m6UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M6MemoryItems
    {
        get => _m6MemoryItems;
        set => _m6MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M6CanItems
    {
        get => _m6CanItems;
        set => _m6CanItems = value;
    }

    public ObservableCollection<CustomGallery> M7GalleryItems
    {
        get => _m7GalleryItems;
        set => _m7GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M7UtilityItems
    {
        get => _m7UtilityItems;
        set => _m7UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M7MemoryItems
    {
        get => _m7MemoryItems;
        set => _m7MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M7CanItems
    {
        get => _m7CanItems;
        set => _m7CanItems = value;
    }

    public ObservableCollection<CustomGallery> M8GalleryItems
    {
        get => _m8GalleryItems;
        set => _m8GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M8UtilityItems
    {
        get => _m8UtilityItems;
        set => _m8UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M8MemoryItems
    {
        get => _m8MemoryItems;
        set => _m8MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M8CanItems
    {
        get => _m8CanItems;
        set => _m8CanItems = value;
    }
    /// <summary>
    /// The macro 9 set is backed by the _m9 fields further down.
    /// </summary>
    public ObservableCollection<CustomGallery> M9GalleryItems
    {
        get => _m9GalleryItems;
        set => _m9GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M9UtilityItems
    {
        get => _m9UtilityItems;
        set => _m9UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M9MemoryItems
    {
        get => _m9MemoryItems;
        set => _m9MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M9CanItems
    {
        get => _m9CanItems;
        set => _m9CanItems = value;
    }

    /// <summary>
    /// Numbering runs from 1 to 10 with no M0 set; M10 closes the range and pairs with
    /// M10DiagramContent.
    /// </summary>
    public ObservableCollection<CustomGallery> M10GalleryItems
    {
        get => _m10GalleryItems;
        set => _m10GalleryItems = value;
    }

    public ObservableCollection<CustomGallery> M10UtilityItems
    {
        get => _m10UtilityItems;
        set => _m10UtilityItems = value;
    }

    public ObservableCollection<CustomGallery> M10MemoryItems
    {
        get => _m10MemoryItems;
        set => _m10MemoryItems = value;
    }

    public ObservableCollection<CustomGallery> M10CanItems
    {
        get => _m10CanItems;
        set => _m10CanItems = value;
    }

    /// <summary>
    /// Each macro screen is resolved by its own concrete type, Macro1DiagramScreen through
    /// Macro10DiagramScreen, so each type must be resolvable by the container on its own. As with
    /// DiagramContent, nothing is cached and every read goes back to the locator.
    /// </summary>
    public Macro1DiagramScreen M1DiagramContent => ServiceLocator.Current.GetInstance<Macro1DiagramScreen>();
    public Macro2DiagramScreen M2DiagramContent => ServiceLocator.Current.GetInstance<Macro2DiagramScreen>();
    public Macro3DiagramScreen M3DiagramContent => ServiceLocator.Current.GetInstance<Macro3DiagramScreen>();
    public Macro4DiagramScreen M4DiagramContent => ServiceLocator.Current.GetInstance<Macro4DiagramScreen>();
    public Macro5DiagramScreen M5DiagramContent => ServiceLocator.Current.GetInstance<Macro5DiagramScreen>();
    public Macro6DiagramScreen M6DiagramContent => ServiceLocator.Current.GetInstance<Macro6DiagramScreen>();
    public Macro7DiagramScreen M7DiagramContent => ServiceLocator.Current.GetInstance<Macro7DiagramScreen>();
    public Macro8DiagramScreen M8DiagramContent => ServiceLocator.Current.GetInstance<Macro8DiagramScreen>();
    public Macro9DiagramScreen M9DiagramContent => ServiceLocator.Current.GetInstance<Macro9DiagramScreen>();
    public Macro10DiagramScreen M10DiagramContent => ServiceLocator.Current.GetInstance<Macro10DiagramScreen>();

    /// <summary>
    /// The fault block is fetched the same way, so a view bound to FaultSet calls the locator again
    /// each time the binding re-reads the property.
    /// </summary>
    public Blocks.FaultB FaultSet => ServiceLocator.Current.GetInstance<Blocks.FaultB>();

    /// <summary>
    /// With no initializer, the Visibility fields start as Visibility.Visible, the enum's zero
    /// value.
    /// </summary>
    private Visibility _ColorVisibility;

    private Visibility _TextEntryVisibility;

    private Visibility _SettingsTabVisibility;
    /// <summary>
    /// These selection flags, like the text entry and colour flags below, start false, so none
    /// reads as selected until one is assigned.
    /// </summary>
    private bool _SettingsSelected;

    private bool _TextEntrySelected;

    private bool _ColorSelected;

    /// <summary>
    /// These four fields start at their type defaults: 0.0, 0, false and false.
    /// </summary>
    private double op;

    private int oq;

    private bool os;

    private bool ot;

    /// <summary>
    /// Backing fields for the main-diagram collections. None has an initializer, so each stays null
    /// until its setter runs.
    /// </summary>
    private ObservableCollection<CustomGallery> _hardwareItems;

    private ObservableCollection<CustomGallery> _galleryItems;

    private ObservableCollection<CustomGallery> _utilityItems;

    private ObservableCollection<CustomGallery> _memoryItems;

    private ObservableCollection<CustomGallery> _canItems;

    /// <summary>
    /// Backing fields for macros 1 to 10 come in groups of four, ordered gallery, utility, memory,
    /// Can, matching the order of the public properties above.
    /// </summary>
    private ObservableCollection<CustomGallery> _m1GalleryItems;

    private ObservableCollection<CustomGallery> _m1UtilityItems;

    private ObservableCollection<CustomGallery> _m1MemoryItems;

    private ObservableCollection<CustomGallery> _m1CanItems;

    private ObservableCollection<CustomGallery> _m2GalleryItems;

    private ObservableCollection<CustomGallery> _m2UtilityItems;

    private ObservableCollection<CustomGallery> _m2MemoryItems;

    private ObservableCollection<CustomGallery> _m2CanItems;

    private ObservableCollection<CustomGallery> _m3GalleryItems;

    private ObservableCollection<CustomGallery> _m3UtilityItems;

    private ObservableCollection<CustomGallery> _m3MemoryItems;

    private ObservableCollection<CustomGallery> _m3CanItems;

    private ObservableCollection<CustomGallery> _m4GalleryItems;

    private ObservableCollection<CustomGallery> _m4UtilityItems;

    private ObservableCollection<CustomGallery> _m4MemoryItems;

    private ObservableCollection<CustomGallery> _m4CanItems;

    private ObservableCollection<CustomGallery> _m5GalleryItems;

    private ObservableCollection<CustomGallery> _m5UtilityItems;

    private ObservableCollection<CustomGallery> _m5MemoryItems;

    private ObservableCollection<CustomGallery> _m5CanItems;

    private ObservableCollection<CustomGallery> _m6GalleryItems;

    private ObservableCollection<CustomGallery> _m6UtilityItems;

    private ObservableCollection<CustomGallery> _m6MemoryItems;

    private ObservableCollection<CustomGallery> _m6CanItems;

    private ObservableCollection<CustomGallery> _m7GalleryItems;

    private ObservableCollection<CustomGallery> _m7UtilityItems;

    private ObservableCollection<CustomGallery> _m7MemoryItems;

    private ObservableCollection<CustomGallery> _m7CanItems;

    private ObservableCollection<CustomGallery> _m8GalleryItems;

    private ObservableCollection<CustomGallery> _m8UtilityItems;

    private ObservableCollection<CustomGallery> _m8MemoryItems;

    private ObservableCollection<CustomGallery> _m8CanItems;

    private ObservableCollection<CustomGallery> _m9GalleryItems;

    private ObservableCollection<CustomGallery> _m9UtilityItems;

    private ObservableCollection<CustomGallery> _m9MemoryItems;

    private ObservableCollection<CustomGallery> _m9CanItems;

    private ObservableCollection<CustomGallery> _m10GalleryItems;

    private ObservableCollection<CustomGallery> _m10UtilityItems;

    private ObservableCollection<CustomGallery> _m10MemoryItems;

    private ObservableCollection<CustomGallery> _m10CanItems;

    /// <summary>
    /// Being private, this is reachable only from code inside the class. Like the screen
    /// properties, it resolves ServiceToolViewModel from the locator on each read instead of
    /// holding a reference.
    /// </summary>
    private ServiceToolViewModel STViewModel => ServiceLocator.Current.GetInstance<ServiceToolViewModel>();
}
