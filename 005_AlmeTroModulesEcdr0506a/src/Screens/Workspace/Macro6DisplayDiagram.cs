/*
 * A Telerik RadDiagram subclass for the macro display that controls what happens when items are
 * dropped onto it and deleted from it, keeping the toolbox gallery and SPN input selections on the
 * RadDiagramViewModel in step with the diagram. A dropped block is snapped to a 10 by 8 grid, and
 * gallery shapes sharing its first connector name are hidden. On delete, connection ends whose
 * connector position starts with "A" release their SPN as NotUsed, and deleted blocks are put back
 * in the gallery. Any selected MacroConnShape with AllowDelete false switches deletion to a manual
 * path. Undo and redo buffers are sized to zero in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using System.Windows;
using System.Linq.Expressions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Regions;
using AlmeTro.Modules.Ecdr0506a.Enums;
using Telerik.Windows;
using Telerik.Windows.DragDrop;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public class Macro6DisplayDiagram : Telerik.Windows.Controls.RadDiagram
    {
        /// <summary>
        /// Holds the settings pane editor registered for the "TypeKey" property; only
        /// OnRegisterEditor assigns it.
        /// </summary>
        private ContentPresenter _settingsContentPresenter;
        public ContentPresenter SettingsContentPresenter
        {
            get { return _settingsContentPresenter; }
            private set
            { _settingsContentPresenter = value; }
        }

        public Macro6DisplayDiagram()
        {
            DragDropManager.AddDropHandler(this, new Telerik.Windows.DragDrop.DragEventHandler(this.OnElementDragDropCompleted));
            this.UndoRedoService.RedoBufferSize = 0;
            this.UndoRedoService.UndoBufferSize = 0;

            // The final true argument subscribes even to events that have already been marked
            // handled, so editor registration is seen however the settings pane processes it.
            this.AddHandler(Telerik.Windows.Controls.Diagrams.Extensions.SettingsPaneView.RegisterEditorEvent, new RadRoutedEventHandler(OnRegisterEditor), true);

        }
        private void OnRegisterEditor(object sender, RadRoutedEventArgs e)
        {
            ContentPresenter originalSource = e.OriginalSource as ContentPresenter;

            if (originalSource != null)
            {
                if (Telerik.Windows.Controls.Diagrams.Extensions.SettingsPaneView.GetEditorPropertyName(originalSource) == "TypeKey")
                {
                    this.SettingsContentPresenter = originalSource;
                }
            }
        }

        /// <summary>
        /// Resolved from the service locator on every access, so each use in a loop performs a
        /// fresh lookup.
        /// </summary>
        public RadDiagramViewModel DiagramScreen
        {
            get
            {
                return ServiceLocator.Current.GetInstance(typeof(RadDiagramViewModel)) as RadDiagramViewModel;
            }
        }

        /// <summary>
        /// Items that are already RadDiagramConnection objects act as their own containers; any
        /// other connection item gets a new RadDiagramConnection from the override below.
        /// </summary>
        protected override bool IsItemItsOwnConnectionContainerOverride(object item)
        {
            return item is Telerik.Windows.Controls.RadDiagramConnection;
        }

        //Set which container type to use for the connections
        protected override IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new Telerik.Windows.Controls.RadDiagramConnection();
        }

        //Define handler for Delete gesture and execute the default behavior
        protected override void OnCanExecuteDeleteCommandOverride(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Delete is always allowed here; whether and how items are removed is decided in
            // OnDeleteCommandExecutedOverride.
            e.CanExecute = true;
        }
        protected override void OnDeleteCommandExecutedOverride(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // A single locked MacroConnShape in the selection sets e.Handled, which routes the
            // whole delete to the manual branch below instead of the base command.
            this.SelectedItems.Where(shp => shp is MacroConnShape).ForEach(shp =>
            {
                MacroConnShape macroConnShape = this.ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;
                if (!macroConnShape.AllowDelete)
                {
                    e.Handled = true;
                }
            });

            this.SelectedItems.Where(con => con is Telerik.Windows.Controls.RadDiagramConnection).ForEach(con =>
           {

               IConnection connection = this.ContainerGenerator.ContainerFromItem(con) as IConnection;
               // A connector position such as "A12" gives Substring(1) = "12", which is parsed to
               // 12 and cast to SPN so that input can be marked NotUsed; a position that is empty
               // or lacks the "A" prefix is skipped.
               if (connection.SourceConnectorPosition != "")
               {
                   if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                   {
                       SPN spn = (SPN)int.Parse(connection.SourceConnectorPosition.Substring(1));
                       DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                   }
               }
               if (connection.TargetConnectorPosition != "")
               {
                   if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                   {
                       SPN spn = (SPN)int.Parse(connection.TargetConnectorPosition.Substring(1));
                       DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                   }
               }
           });

            // Manual path: the base delete is not called, so items are removed directly from Items
            // and no undoable command is recorded.
            if (e.Handled)
            {
                // Collects each selected item plus the connections of each selected
                // non-MacroConnShape shape, so connections are removed together with their shapes.
                List<object> itemsToDelete = new List<object>();
                foreach (object item in SelectedItems)
                {
                    itemsToDelete.Add(item);

                    IShape shape = this.ContainerGenerator.ContainerFromItem(item) as IShape;
                    if (shape != null && !(item is MacroConnShape))
                    {
                        // Remove the connections first
                        foreach (IConnection conn in this.GetConnectionsForShape(shape).ToList())
                        {
                            if (conn.SourceConnectorPosition != "")
                            {
                                if (conn.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN spn = (SPN)int.Parse(conn.SourceConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                }
                            }
                            if (conn.TargetConnectorPosition != "")
                            {
                                if (conn.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN spn = (SPN)int.Parse(conn.TargetConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                }
                            }
                            itemsToDelete.Add(conn);
                        }
                    }

                }
                foreach (object item in itemsToDelete)
                {
                    // MacroConnShape items stay on the diagram, including ones that allowed
                    // deletion; every other collected item is removed, and blocks are first
                    // restored to the gallery.
                    if (!(item is MacroConnShape))
                    {
                        BlockShape block = item as BlockShape;
                        if (block != null)
                            this.restoreToGallery(block);
                        this.Items.Remove(item);
                    }
                }
            }
            else
            {
                // Default path: connection removals are gathered into one composite command while
                // SPN inputs are released and blocks restored, then the base delete removes the
                // selected items.
                var compositeCommand = new CompositeCommand("Remove Connections");

                foreach (object item in SelectedItems)
                {
                    IShape shape = this.ContainerGenerator.ContainerFromItem(item) as IShape;
                    if (shape != null)
                    {
                        // Remove the connections first
                        foreach (IConnection connection in this.GetConnectionsForShape(shape).ToList())
                        {
                            
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN spn = (SPN)int.Parse(connection.SourceConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                }
                            }
                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN spn = (SPN)int.Parse(connection.TargetConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                }
                            }
                            // Each command removes the connection on execute and adds it back on
                            // undo; the false argument is passed straight to RemoveConnection and
                            // AddConnection.
                            compositeCommand.AddCommand(new UndoableDelegateCommand("Remove Connection", o => this.RemoveConnection(connection, false), o => this.AddConnection(connection, false)));
                        }
                    }
                    BlockShape block = item as BlockShape;
                    if (block != null)
                        this.restoreToGallery(block);
                }
                // The base delete runs before the composite command executes, so the gathered
                // connections are removed after the selected items.
                base.OnDeleteCommandExecutedOverride(sender, e);

                if (compositeCommand.Commands.Count() > 0)
                    compositeCommand.Execute(null);
            }
        }

        /// <summary>
        /// Every gallery shape with the same BlockID as the deleted block is made visible again,
        /// and its X and Y are reset to -1 and CustomText to empty.
        /// </summary>
        private void restoreToGallery(BlockShape item)
        {
            for (int i = 0; i < this.DiagramScreen.GalleryItems.Count; i++)
            {
                for (int j = 0; j < this.DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                {
                    if (this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = Visibility.Visible;
                        this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.X = -1;
                        this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.Y = -1;
                        this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.CustomText = "";
                    }
                    // The toolbox gallery is read with the same i and j indices as GalleryItems,
                    // so it needs at least as many groups, and at least as many shapes in each
                    // group, or the indexer throws.
                    var tempDiagramGalleryItems = this.DiagramScreen.ToolboxGallery.GetGalleryItems();
                    if (tempDiagramGalleryItems[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        tempDiagramGalleryItems[i].Shapes[j].Shape.X = -1;
                        tempDiagramGalleryItems[i].Shapes[j].Shape.Y = -1;
                        tempDiagramGalleryItems[i].Shapes[j].Shape.CustomText = "";
                    }
                }
            }
        }

        /// <summary>
        /// Builds undoable commands for each connection of the shape, for that connection's target
        /// shape, and for the shape itself, against the observable graph source; nothing is added
        /// when GraphSource is not observable.
        /// </summary>
        private void DeleteShape(IShape shape)
        {
            var compositeCommand = new CompositeCommand("Remove Shapes");
            var observableGraphSource = this.GraphSource as IObservableGraphSource;
            if (observableGraphSource != null)
            {
                foreach (IConnection connection in this.GetConnectionsForShape(shape))
                {
                    compositeCommand.AddCommand(CreateRemoveConnectionCommand(connection, observableGraphSource));
                    compositeCommand.AddCommand(CreateRemoveShapeCommand(connection.Target, observableGraphSource));
                }
                compositeCommand.AddCommand(CreateRemoveShapeCommand(shape, observableGraphSource));
            }
        }

        private void DeleteSelectedShapes()
        {
            // ToList copies the selection before iterating, and selected items whose containers
            // are not shapes, such as connections, are filtered out.
            foreach (IShape shape in this.SelectedItems.ToList().Select(item => this.ContainerGenerator.ContainerFromItem(item) as IShape).Where(shape => shape != null))
            {
                DeleteShape(shape);
            }
        }
        /// <summary>
        /// Maps the shape container back to its data item, so executing removes the node from the
        /// graph source and undoing adds the same node back.
        /// </summary>
        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            object node = this.ContainerGenerator.ItemFromContainer(shape);
            return new UndoableDelegateCommand("Remove Shape", s => observableGraphSource.RemoveNode(node), s => observableGraphSource.AddNode(node));
        }

        /// <summary>
        /// Same pattern as for shapes, but the container is mapped back to its ILink.
        /// </summary>
        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            ILink link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            return new UndoableDelegateCommand("Remove Connection", s => observableGraphSource.RemoveLink(link), s => observableGraphSource.AddLink(link));
        }

        /// <summary>
        /// Handles drops from the toolbox: the dropped DiagramDropInfo is deserialized into diagram
        /// items before each one is placed.
        /// </summary>
        private void OnElementDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            Telerik.Windows.Controls.Diagrams.DiagramDropInfo dataObject = ((System.Windows.DataObject)e.Data).GetData(typeof(Telerik.Windows.Controls.Diagrams.DiagramDropInfo)) as Telerik.Windows.Controls.Diagrams.DiagramDropInfo;
            if (dataObject != null)
            {
                // The true argument is passed straight through to the serialization service.
                IEnumerable<IDiagramItem> items = Telerik.Windows.Diagrams.Core.SerializationService.Default.DeserializeItems(dataObject.Info, true);
                foreach (var item in items)
                {
                    if (item != null)
                    {
                        BlockShape item1 = item as BlockShape;
                        // Snaps the block down to a grid of 10 horizontally and 8 vertically: X =
                        // 123 becomes 120 and Y = 37 becomes 37 - 5 = 32.
                        item1.X = item1.X - (item1.X % 10);
                        item1.Y = item1.Y - (item1.Y % 8);

                        // Only blocks with connectors are matched against the gallery, and only by
                        // the name of their first connector.
                        if (item1.Connectors.Count > 0)
                        {
                            for (int j = 0; j < this.DiagramScreen.GalleryItems.Count; j++)
                            {
                                for (int i = 0; i < this.DiagramScreen.GalleryItems[j].Shapes.Count; i++)
                                {
                                    if (this.DiagramScreen.GalleryItems[j].Shapes[i].Shape.Connectors.Count > 0)
                                    {
                                        if (item1.Connectors[0].Name == this.DiagramScreen.GalleryItems[j].Shapes[i].Shape.Connectors[0].Name)
                                        {
                                            // Hides every gallery shape whose first connector name
                                            // equals the dropped block's, which keeps that block
                                            // from being dropped twice; restoreToGallery makes it
                                            // visible again when the block is deleted.
                                            this.DiagramScreen.GalleryItems[j].Shapes[i].Shape.Visibility = Visibility.Hidden;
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
