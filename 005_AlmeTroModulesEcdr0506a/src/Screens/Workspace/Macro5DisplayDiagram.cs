/*
 * Extends the Telerik RadDiagram to edit a macro diagram whose blocks come from a gallery of
 * shapes held by the RadDiagramViewModel, which is resolved through the service locator. Dropping
 * a block onto the diagram snaps it to a grid and hides the matching gallery entry, while deleting
 * a block shows its gallery entry again and clears its position and text. Deleting also sets every
 * valve input reached through an "A" connector back to NotUsed. When a selected MacroConnShape
 * forbids deletion, the delete is done by hand so that shape stays; otherwise the base delete runs
 * and a composite command then removes the connections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls.Diagrams.Primitives;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Controls.Diagrams.Extensions;
using System.Xml.Linq;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// Diagram control that builds its own connection containers and replaces the default delete
    /// and drop behaviour.
    /// </summary>
    public class Macro5DisplayDiagram :
    RadDiagram
    {

        /// <summary>
        /// Holds the settings-pane editor for the "TypeKey" property, captured from the
        /// RegisterEditor routed event.
        /// </summary>
        private ContentPresenter settingsContentPresenter;
        public Macro5DisplayDiagram()
        {
            // Every drop on the diagram, including blocks dragged from the gallery, is routed to
            // OnElementDragDropCompleted.
            DragDropManager.AddDropHandler(this, OnElementDragDropCompleted);
            // Both buffer sizes are zero, so the diagram keeps no undo or redo history.
            UndoRedoService.RedoBufferSize = 0;
            UndoRedoService.UndoBufferSize = 0;

            // Associate to the event instead of overriding it, so the derived types can leverage the event.
            this.AddHandler(SettingsPaneView.RegisterEditorEvent, new RadRoutedEventHandler(this.OnRegisterEditor), true);
        }
        /// <summary>
        /// Stays null until a settings pane raises RegisterEditor for its "TypeKey" editor.
        /// </summary>
        public ContentPresenter SettingsContentPresenter
        {
            get { return this.settingsContentPresenter; }
            private set { this.settingsContentPresenter = value; }
        }
        /// <summary>
        /// Runs for every editor the settings pane registers, even ones already handled, because
        /// the handler was added with handledEventsToo set to true.
        /// </summary>
        void OnRegisterEditor(object sender, RadRoutedEventArgs e)
        {
            //If you want to find the content presenter in this UserControl via .FindName, it will throw InvalidOperationException since it will be a part of its generated visual tree.
            ContentPresenter contentPresenter = e.OriginalSource as ContentPresenter;
            if (contentPresenter != null)
            {
                // Only the editor whose property name is exactly "TypeKey" is kept, and a later
                // match replaces the earlier one.
                var field = SettingsPaneView.GetEditorPropertyName(contentPresenter);
                if (field == "TypeKey")
                    this.SettingsContentPresenter = contentPresenter;
            }
        }
        /// <summary>
        /// Each access asks the service locator again rather than holding a reference in this
        /// control.
        /// </summary>
        public RadDiagramViewModel DiagramScreen
        {
            get
            {

                return ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            }
        }
        /// <summary>
        /// Items that are already RadDiagramConnection objects serve as their own containers; any
        /// other connection item gets a new RadDiagramConnection from the method below.
        /// </summary>
        protected override bool IsItemItsOwnConnectionContainerOverride(object item)
        {
            return item is RadDiagramConnection;
        }
        protected override IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new RadDiagramConnection();
        }
        /// <summary>
        /// Delete is always enabled; which items may really go is decided in
        /// OnDeleteCommandExecutedOverride.
        /// </summary>
        protected override void OnCanExecuteDeleteCommandOverride(object sender, CanExecuteRoutedEventArgs e)
        {
                e.CanExecute = true;
        }
        /// <summary>
        /// A selected MacroConnShape whose AllowDelete is false sets e.Handled, which picks the
        /// hand-made removal branch that keeps that shape; otherwise the base delete runs.
        /// </summary>
        protected override void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            this.SelectedItems.Where(shp => shp is MacroConnShape).ForEach(shp => {
                // The selected entry is mapped to its container to read AllowDelete; the code
                // expects that container to be a MacroConnShape.
                MacroConnShape shapemacro = this.ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;
                if (shapemacro.AllowDelete == false )
                {
                    e.Handled = true;
                }
            });

            // Selected connections release their valve inputs before any removal, whichever branch
            // follows.
            this.SelectedItems.Where(con => con is RadDiagramConnection).ForEach(con =>
            {
                IConnection connectionns = this.ContainerGenerator.ContainerFromItem(con) as IConnection;
                //To remove the Selection of Input for valves.
                if (connectionns.SourceConnectorPosition != "")
                {
                    // A connector position such as "A12" names a valve input: the text after "A"
                    // is parsed as an integer and cast to SPN, here SPN 12, and that input is set
                    // to NotUsed. The rest must be numeric or int.Parse throws.
                    if (connectionns.SourceConnectorPosition.Substring(0, 1) == "A")
                    {
                        Ecdr0506a.Enums.SPN sp = (Ecdr0506a.Enums.SPN)int.Parse(connectionns.SourceConnectorPosition.Substring(1));

                        DiagramScreen.selectInput(sp, Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                    }
                }

                if (connectionns.TargetConnectorPosition != "")
                {
                    if (connectionns.TargetConnectorPosition.Substring(0, 1) == "A")
                    {
                        Ecdr0506a.Enums.SPN sp = (Ecdr0506a.Enums.SPN)int.Parse(connectionns.TargetConnectorPosition.Substring(1));

                        DiagramScreen.selectInput(sp, Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                    }
                }

            });

            // Hand-made removal: every selected item goes into the list, and so does each
            // connection of every selected non-MacroConnShape shape, after its "A" inputs are
            // released.
            if (e.Handled)
            {
                //if macro connection exists
                List<object> list = new List<object>();
                foreach (var item in this.SelectedItems)
                {
                    object node = item;
                    list.Add(node);
                    IShape shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null && !(node is MacroConnShape))
                    {
                        // ToList takes a snapshot so the connection set is fixed before any item
                        // is removed.
                        IEnumerable<IConnection> connections = this.GetConnectionsForShape(shape).ToList();
                        foreach (IConnection item2 in connections)
                        {
                            if (item2.SourceConnectorPosition != "")
                            {
                                if (item2.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    Ecdr0506a.Enums.SPN sp = (Ecdr0506a.Enums.SPN)int.Parse(item2.SourceConnectorPosition.Substring(1));

                                    DiagramScreen.selectInput(sp, Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                                }
                            }

                            if (item2.TargetConnectorPosition != "")
                            {
                                if (item2.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    Ecdr0506a.Enums.SPN sp = (Ecdr0506a.Enums.SPN)int.Parse(item2.TargetConnectorPosition.Substring(1));

                                    DiagramScreen.selectInput(sp, Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                                }
                            }

                            list.Add(item2);
                        }
                    }
                }
                // Everything gathered is removed except MacroConnShape entries, which is how a
                // protected macro connection survives the delete; blocks are first returned to the
                // gallery.
                foreach (var item in list)
                {
                    object node = item;

                    if (!(node is MacroConnShape))
                    {
                        BlockShape c = node as BlockShape;
                        if (c != null)
                            restoreToGallery(c);

                        this.Items.Remove(node);
                    }
                }
            }
            else
            {
                // Normal path: one undoable removal per connection of each selected shape is
                // collected, blocks go back to the gallery, the base delete removes the selection,
                // and the collected removals run afterwards.
                CompositeCommand command = new CompositeCommand("Remove Connections");
                foreach (var item in this.SelectedItems)
                {
                    object node = item;
                    IShape shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null)
                    {
                        IEnumerable<IConnection> connections2 = this.GetConnectionsForShape(shape).ToList();

                        foreach (IConnection connection in connections2)
                        {
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    Ecdr0506a.Enums.SPN sp = (Ecdr0506a.Enums.SPN)int.Parse(connection.SourceConnectorPosition.Substring(1));

                                    DiagramScreen.selectInput(sp, Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                                }
                            }

                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    Ecdr0506a.Enums.SPN sp = (Ecdr0506a.Enums.SPN)int.Parse(connection.TargetConnectorPosition.Substring(1));

                                    DiagramScreen.selectInput(sp, Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                                }
                            }

                            // The undo delegate re-adds the same connection object captured by the
                            // loop, so undoing restores the exact connection that was removed.
                            command.AddCommand(new UndoableDelegateCommand("Remove Connection", o => { this.RemoveConnection(connection); }, o => { this.AddConnection(connection); }));
                        }
                    }
                    BlockShape c = node as BlockShape;
                    if (c != null)
                        restoreToGallery(c);
                }
                base.OnDeleteCommandExecutedOverride(sender, e);
                // Execute runs only when at least one connection was collected, so a shape with no
                // connections leads to no composite command.
                if (command.Commands.Count() > 0)
                {
                    command.Execute();
                }
            }
        }
        /// <summary>
        /// for restore the block to gallery once it is deleted
        /// </summary>
        /// <param name="item"></param>
        private void restoreToGallery(BlockShape item)
        {


            // Scans every gallery group and shape for BlockID matches; a match is made visible
            // again, its X and Y are set to -1 and its custom text is cleared.
            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
            {

                for (int j = 0; j < DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                {

                    if (DiagramScreen.GalleryItems[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = Visibility.Visible;
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.X = -1;
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.Y = -1;
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.CustomText = "";

                    }

                    // The toolbox collection is read again on each inner step and indexed with the
                    // same i and j, so it must have at least as many groups and shapes as
                    // GalleryItems.
                    ObservableCollection<CustomGallery> galleryCollection = DiagramScreen.ToolboxGallery.GetGalleryItems();
                    if (galleryCollection[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {

                        galleryCollection[i].Shapes[j].Shape.X = -1;
                        galleryCollection[i].Shapes[j].Shape.Y = -1;
                        galleryCollection[i].Shapes[j].Shape.CustomText = "";

                    }
                }
            }
        }
        /// <summary>
        /// Only builds commands when GraphSource implements IObservableGraphSource: for each
        /// connection it adds a link removal and a removal of that connection's target shape, then
        /// a removal of the shape itself.
        /// </summary>
        private void DeleteShape(IShape shape)
        {
            CompositeCommand command = new CompositeCommand("Remove Shapes");
            IObservableGraphSource observableGraphSource = this.GraphSource as IObservableGraphSource;
            if (observableGraphSource != null)
            {
                foreach (IConnection connection in this.GetConnectionsForShape(shape))
                {
                    command.AddCommand(this.CreateRemoveConnectionCommand(connection, observableGraphSource));
                    command.AddCommand(this.CreateRemoveShapeCommand(connection.Target, observableGraphSource));
                }
                command.AddCommand(this.CreateRemoveShapeCommand(shape, observableGraphSource));
            }
        }
        private void DeleteSelectedShapes()
        {
            // Copying the selection into a list keeps it fixed while shapes are deleted; items
            // without an IShape container are skipped.
            List<object> nodes = this.SelectedItems.ToList();
            IEnumerable<IShape> shapes = from item in nodes
                                         select this.ContainerGenerator.ContainerFromItem(item) as IShape into shape
                                         where shape != null
                                         select shape;
            foreach (IShape shape in shapes)
            {
                this.DeleteShape(shape);
            }
        }
        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            // The data item is looked up once when the command is built, so undo adds back that
            // same node.
            object node = this.ContainerGenerator.ItemFromContainer(shape);
            return new UndoableDelegateCommand("Remove Shape",
                                                s => observableGraphSource.RemoveNode(node),
                                                s => observableGraphSource.AddNode(node));
        }
        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            // Both delegates use the same link reference: the first removes it and the second adds
            // it back.
            ILink link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            ILink currentLink = link;
            return new UndoableDelegateCommand("Remove Connection",
                                                s => observableGraphSource.RemoveLink(link),
                                                s => observableGraphSource.AddLink(currentLink));
        }

        private void OnElementDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Expects the drag data to be a DataObject; a payload without DiagramDropInfo is
            // ignored.
            object dataObject = (e.Data as DataObject).GetData(typeof(DiagramDropInfo));
           
            if (dataObject != null)
            {
                DiagramDropInfo dropInfo = (DiagramDropInfo)dataObject;
                // The dropped items are rebuilt from the serialized DiagramDropInfo, and each one
                // is treated as a BlockShape.
                IEnumerable<IDiagramItem> items = SerializationService.Default.DeserializeItems(dropInfo.Info, true);
                foreach (IDiagramItem item in items)
                {
                  
                    if (item != null)
                    {
                        #region to position the element to grid
                        BlockShape shape = item as BlockShape;
                        // Snaps to a 10 by 8 grid by dropping the remainder: X 137 becomes 130 and
                        // Y 45 becomes 40. For a negative coordinate the remainder is negative, so
                        // -13 becomes -10.
                        shape.X = shape.X - (shape.X % 10);
                        shape.Y = shape.Y - (shape.Y % 8);
                        #endregion

                        //to hide the block after drag and drop
                        if (shape.Connectors.Count > 0)
                        {
                            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
                            {

                                for (int j = 0; j < DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                                {
                                    if (DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors.Count > 0)
                                    {
                                        if (shape.Connectors[0].Name == DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors[0].Name)
                                        {
                                            // Hiding the gallery entry stops the same block from
                                            // being placed twice; restoreToGallery shows it again
                                            // when the block is deleted.
                                            DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = Visibility.Hidden;

                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

    }
}
