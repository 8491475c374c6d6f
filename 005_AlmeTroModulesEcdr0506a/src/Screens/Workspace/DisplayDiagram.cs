/*
 * Extends the Telerik RadDiagram used as the workspace canvas: it keeps no undo or redo history,
 * takes block shapes dropped onto it from the gallery, and adds its own handling to deletion. A
 * dropped shape is snapped to a 10 by 8 grid and the gallery entries that match it are hidden.
 * Deleting releases any input reached through an "A" connector position by passing it to the view
 * model's selectInput as NotUsed. It then shows the deleted blocks in the gallery again, lets the
 * base class delete the selection, and removes the connections still attached to selected shapes.
 * All gallery state is read and written through the RadDiagramViewModel taken from the service
 * locator.
 */
namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
    using AlmeTro.Modules.Ecdr0506a.Enums;

    using Microsoft.Practices.ServiceLocation;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Diagrams;
    using Telerik.Windows.DragDrop;
    using Telerik.Windows.Diagrams.Core;

    public class DisplayDiagram : RadDiagram
    {
        public DisplayDiagram()
            : base()
        {
            // Every drop onto this diagram is routed to OnElementDragDropCompleted, which snaps
            // the dropped blocks and hides their gallery entries.
            DragDropManager.AddDropHandler(this, this.OnElementDragDropCompleted);
            //  These are set to only switch blocks and not undo and redo buffers 
            this.UndoRedoService.RedoBufferSize = 0;
            this.UndoRedoService.UndoBufferSize = 0;
        }

        /// <summary>
        /// DiagramViewModel Instance
        /// </summary>
        public RadDiagramViewModel DiagramScreen
        {
            get
            {
                // Resolved through the service locator on every read and never cached, so each
                // loop iteration below that touches DiagramScreen does a fresh lookup.
                return ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            }
        }

        /// <summary>
        /// Whether this item is its own connection container.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>True if the item is its own connection container, False otherwise.</returns>
        protected override bool IsItemItsOwnConnectionContainerOverride(object item)
        {
            // Only connection items are their own container; every other item gets a container
            // from GetConnectionContainerForItemOverride.
            return item is RadDiagramConnection;
        }

        /// <summary>
        /// When overridden gets the IConnectionContainer for the item if it is a connection container. Default implementation returns null.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Connection container IF the item is a connection container, Null otherwise.</returns>
        protected override IConnection GetConnectionContainerForItemOverride(object item)
        {
            // Returns a new RadDiagramConnection whatever the item is.
            return new RadDiagramConnection();
        }

        /// <summary>
        /// Raised when an attempt is made to execute the Delete command to determine if it should be enabled based on current selection.
        /// </summary>
        /// <param name="sender">Diagram command binding.</param>
        /// <param name="e">Contains info about the executed command.</param>
        protected override void OnCanExecuteDeleteCommandOverride(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled in every case, even with an empty selection, in which case the
            // execute handler finds nothing to process.
            e.CanExecute = true;
        }

        /// <summary>
        /// Raised when the Delete command is executed.
        /// </summary>
        /// <param name="sender">Diagram command binding.</param>
        /// <param name="e">Contains info about the executed command.</param>
        protected override void OnDeleteCommandExecutedOverride(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {

            List<IConnection> connectionToRemove = new List<IConnection>();
            // First pass: selected items that are connections themselves release the inputs they
            // attach to; their container is looked up to read the connector positions.
            foreach (var shape in this.SelectedItems.Where(con => con is RadDiagramConnection))
            {
                var curretShapeItem = this.ContainerGenerator.ContainerFromItem(shape) as IConnection;


                // A position is one letter followed by an integer, and only "A" positions map to
                // inputs; for example "A12" gives "A", then "12" parses to 12 and becomes SPN
                // value 12, which is marked NotUsed. Empty positions are skipped, since
                // Substring(0, 1) on an empty string would throw.
                if (curretShapeItem.SourceConnectorPosition != "")
                {
                    var na = curretShapeItem.SourceConnectorPosition.Substring(0, 1);
                    if (na == "A")
                    {
                        // The suffix must be a plain integer, or int.Parse throws FormatException
                        // and the whole delete stops here.
                        Enums.SPN spn = (SPN)(uint)int.Parse((curretShapeItem.SourceConnectorPosition.Substring(1)));

                        this.DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                    }
                }
                // Same handling for the target end of the connection.
                if (curretShapeItem.TargetConnectorPosition != "")
                {
                    var na = curretShapeItem.TargetConnectorPosition.Substring(0, 1);
                    if (na == "A")
                    {
                        Enums.SPN spn = (SPN)(uint)int.Parse((curretShapeItem.TargetConnectorPosition.Substring(1)));

                        this.DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                    }
                }
            }
            // Second pass: every connection attached to a selected shape is collected into one
            // composite so that they can all be removed in a single step after the base delete.
            CompositeCommand command = new CompositeCommand("Remove Connections");
            foreach (object item in this.SelectedItems)
            {
                var curretShapeItem = this.ContainerGenerator.ContainerFromItem(item) as IShape;
                if (curretShapeItem != null)
                {
                    // ToList fixes the set of connections before anything is removed.
                    foreach (var connection in this.GetConnectionsForShape(curretShapeItem).ToList())
                    {
                        if (connection.SourceConnectorPosition != "")
                        {
                            var na = connection.SourceConnectorPosition.Substring(0, 1);
                            if (na == "A")
                            {
                                Enums.SPN spn = (SPN)(uint)int.Parse((connection.SourceConnectorPosition.Substring(1)));

                                this.DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                            }
                        }
                        if (connection.TargetConnectorPosition != "")
                        {
                            var na = connection.TargetConnectorPosition.Substring(0, 1);
                            if (na == "A")
                            {
                                Enums.SPN spn = (SPN)(uint)int.Parse((connection.TargetConnectorPosition.Substring(1)));

                                this.DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                            }
                        }
                        // Each command captures its connection; executing removes it, and undoing
                        // adds the same instance back.
                        command.AddCommand(new UndoableDelegateCommand(
                            "Remove Connection",
                            o => this.RemoveConnection(connection),
                            o => this.AddConnection(connection)));
                    }
                }
                
                // Selected items that are BlockShape data items are made available in the gallery
                // again.
                BlockShape remShape = item as BlockShape;
                if(remShape != null)
                {
                    restoreToGallery(remShape);
                }
                
            }


            // The base class deletes the selected items first; the attached connections collected
            // above are removed only afterwards.
            base.OnDeleteCommandExecutedOverride(sender, e);

            // When no selected shape had connections, the empty composite is not executed.
            if (command.Commands.Count<ICommand>() > 0)
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// Checks every group and shape index of the view model's GalleryItems, and each entry
        /// whose BlockID matches is made visible again with X and Y set to -1 and its CustomText
        /// cleared.
        /// </summary>
        private void restoreToGallery(BlockShape item)
        {
            for (int i = 0; i < this.DiagramScreen.GalleryItems.Count; i++)
            {
                for (int j = 0; j < this.DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                {
                    if (this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = System.Windows.Visibility.Visible;
                        this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.X = -1;
                        this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.Y = -1;
                        this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.CustomText = "";
                    }
                    // The toolbox gallery is indexed with the same i and j, so it must have at
                    // least as many groups and shapes per group as GalleryItems, or the indexing
                    // throws ArgumentOutOfRangeException.
                    System.Collections.ObjectModel.ObservableCollection<CustomGallery> cogalItems = this.DiagramScreen.ToolboxGallery.GetGalleryItems();
                    if (cogalItems[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        cogalItems[i].Shapes[j].Shape.X = -1;
                        cogalItems[i].Shapes[j].Shape.Y = -1;
                        cogalItems[i].Shapes[j].Shape.CustomText = "";
                    }
                }
            }
        }

        /// <summary>
        /// Build the commands that remove one shape and all its connections from the graph source.
        /// </summary>
        /// <param name="shape">Shape to be removed.</param>
        private void DeleteShape(IShape shape)
        {
            // Collects one remove command for each connection of the shape, one for each
            // connection's target shape, and one for the shape itself, all into this composite.
            var command = new CompositeCommand("Remove Shapes");

            var observableGraphSource = this.GraphSource as IObservableGraphSource;
            if (observableGraphSource != null)
            {
                // Only applies when GraphSource implements IObservableGraphSource; otherwise
                // nothing is added.
                foreach (var connection in this.GetConnectionsForShape(shape))
                {
                    command.AddCommand(this.CreateRemoveConnectionCommand(connection, observableGraphSource));
                    command.AddCommand(this.CreateRemoveShapeCommand(connection.Target, observableGraphSource));
                }

                command.AddCommand(this.CreateRemoveShapeCommand(shape, observableGraphSource));
            }
        }

        /// <summary>
        /// Build the remove commands for the currently selected shapes and all their connections.
        /// </summary>
        private void DeleteSelectedShapes()
        {
            // The selection is copied before its containers are looked up; items whose container
            // is not an IShape, such as connections, become null and are filtered out.
            var itemsToDelete = this.SelectedItems.ToList()
                .Select(item => this.ContainerGenerator.ContainerFromItem(item) as IShape)
                .Where(shape => shape != null);

            foreach (var shape in itemsToDelete)
            {
                this.DeleteShape(shape);
            }
        }

        /// <summary>
        /// Create a command that removes one shape from the graph source.
        /// </summary>
        /// <param name="shape">Shape to be removed.</param>
        /// <param name="observableGraphSource">Graph to remove the shape from.</param>
        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            // The data item is captured rather than the container, so undoing adds the same node
            // back to the graph source.
            var node = this.ContainerGenerator.ItemFromContainer(shape);
            return new UndoableDelegateCommand(
                "Remove Shape",
                s => observableGraphSource.RemoveNode(node),
                s => observableGraphSource.AddNode(node));
        }

        /// <summary>
        /// Create a command that removes one connection from the graph source.
        /// </summary>
        /// <param name="connection">Connection to remove.</param>
        /// <param name="observableGraphSource">Graph to remove the connection from.</param>
        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            var link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            // Both names refer to the same link; the remove action uses one and the undo action
            // uses the other.
            var currentLink = link;
            return new UndoableDelegateCommand(
                "Remove Connection",
                s => observableGraphSource.RemoveLink(link),
                s => observableGraphSource.AddLink(currentLink));
        }

        private void OnElementDragDropCompleted(object sender, DragEventArgs e)
        {
            // Only drops that carry DiagramDropInfo are handled; any other drop leaves data1 null
            // and does nothing.
            var data1 = (e.Data as System.Windows.DataObject).GetData(typeof(DiagramDropInfo));
            if (data1 != null)
            {
            
                var diagramDropInfo = (DiagramDropInfo)data1;
                // The dropped payload is deserialized into diagram items before each one is
                // snapped and matched against the gallery.
                var intems = SerializationService.Default.DeserializeItems(diagramDropInfo.Info, true);

                foreach (var item in intems)
                {
                    if (item != null)
                    {

                        // Each deserialized item is treated as a BlockShape.
                        BlockShape currentItem = item as BlockShape;
                        // Snaps down to a multiple of 10 for X and 8 for Y; for example X = 137.5
                        // gives 137.5 % 10 = 7.5, so X becomes 130, and Y = 45 gives 45 % 8 = 5,
                        // so Y becomes 40. Because C# % keeps the sign, negative values move
                        // toward zero, so X = -3 becomes 0.
                        currentItem.X = currentItem.X - (currentItem.X % 10);
                        currentItem.Y = currentItem.Y - (currentItem.Y % 8);
                        // Gallery entries are matched by the name of their first connector, not by
                        // BlockID as in restoreToGallery. Every entry with that name is hidden,
                        // and a block with no connectors hides nothing.
                        if (currentItem.Connectors.Count > 0)
                        {
                            for (int i = 0; i < this.DiagramScreen.GalleryItems.Count; i++)
                            {
                                for (int j = 0; j < this.DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                                {
                                    // Gallery shapes with no connectors are skipped so that
                                    // Connectors[0] is always present in the comparison.
                                    if (this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors.Count > 0)
                                    {
                                        if (currentItem.Connectors[0].Name == this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors[0].Name)
                                        {
                                            this.DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = System.Windows.Visibility.Collapsed;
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
