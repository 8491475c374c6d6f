/*
 * Customises a Telerik diagram that shows macro blocks and their connections, working with a
 * RadDiagramViewModel fetched from the service locator. Deleting items frees the inputs named by
 * connector positions of the form "A<number>" through selectInput, and hands removed BlockShape
 * items back to the view model's galleries. Dropping items snaps each block to a 10 by 8 grid and
 * hides gallery shapes whose first connector name matches the dropped block's first connector.
 * Both paths read and write the same GalleryItems shapes, so a block hidden on drop becomes
 * visible again on delete. The settings pane editor for the "TypeKey" property is captured for
 * outside use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.DragDrop;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public class Macro10DisplayDiagram : RadDiagram
    {
        /// <summary>
        /// Sets both undo and redo buffer sizes to zero, so the diagram keeps no history. The
        /// editor handler is added with handledEventsToo set to true, so it still runs when another
        /// handler has already marked the event handled.
        /// </summary>
        public Macro10DisplayDiagram()
        {
            DragDropManager.AddDropHandler(this, OnElementDragDropCompleted);
            this.UndoRedoService.RedoBufferSize = 0;
            this.UndoRedoService.UndoBufferSize = 0;
            this.AddHandler(Telerik.Windows.Controls.Diagrams.Extensions.SettingsPaneView.RegisterEditorEvent,
                new RadRoutedEventHandler(this.OnRegisterEditor), true);
        }

        /// <summary>
        /// Stays null until the settings pane registers an editor for "TypeKey", and it is replaced
        /// each time such an editor registers.
        /// </summary>
        private ContentPresenter settingsContentPresenter;

        public ContentPresenter SettingsContentPresenter
        {
            get
            {
                return this.settingsContentPresenter;
            }
            private set
            {
                this.settingsContentPresenter = value;
            }
        }

        /// <summary>
        /// Only a ContentPresenter source whose editor property name is exactly "TypeKey" is
        /// stored; every other editor registration is ignored.
        /// </summary>
        private void OnRegisterEditor(object sender, RadRoutedEventArgs e)
        {
            ContentPresenter contentPresenter = e.OriginalSource as ContentPresenter;
            if (contentPresenter != null)
            {
                string editorPropertyName = Telerik.Windows.Controls.Diagrams.Extensions.SettingsPaneView.GetEditorPropertyName(contentPresenter);
                if (editorPropertyName == "TypeKey")
                {
                    this.SettingsContentPresenter = contentPresenter;
                }
            }
        }

        /// <summary>
        /// Resolved from ServiceLocator on every access rather than cached, so each use goes
        /// through the container's registration.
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
        /// other connection item gets a fresh RadDiagramConnection from the next override.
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
        /// Delete is enabled unconditionally, whatever the current selection.
        /// </summary>
        protected override void OnCanExecuteDeleteCommandOverride(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Chooses one of two removal paths: if any selected MacroConnShape has AllowDelete set to
        /// false, e.Handled is set to true and the manual path runs. Otherwise the base delete
        /// runs, and connection removal is queued before it.
        /// </summary>
        protected override void OnDeleteCommandExecutedOverride(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Only this loop sets e.Handled, so a single non-deletable MacroConnShape switches the
            // whole delete to the manual branch.
            this.SelectedItems.Where(shp => shp is MacroConnShape).ForEach(shp =>
            {
                    MacroConnShape diagramItem = this.ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;
                    if (!diagramItem.AllowDelete)
                    {
                        e.Handled = true;
                    }
            });

            // Frees the inputs on both ends of each selected connection. For example, the position
            // "A12" gives Substring(1) = "12", which parses to 12 and is cast to SPN 12 before
            // selectInput marks it NotUsed. Empty positions and positions that do not start with
            // "A" are skipped.
            this.SelectedItems.Where(con => con is RadDiagramConnection).ForEach(con =>
            {
                IConnection diagramItem = this.ContainerGenerator.ContainerFromItem(con) as IConnection;
                if (diagramItem.SourceConnectorPosition != "")
                {
                    if (diagramItem.SourceConnectorPosition.Substring(0, 1) == "A")
                    {
                        SPN item = (SPN)(uint)int.Parse(diagramItem.SourceConnectorPosition.Substring(1));
                        DiagramScreen.selectInput(item, InputBlockSelect.NotUsed);
                    }
                }
                if (diagramItem.TargetConnectorPosition != "")
                {
                    if (diagramItem.TargetConnectorPosition.Substring(0, 1) == "A")
                    {
                        SPN item = (SPN)(uint)int.Parse(diagramItem.TargetConnectorPosition.Substring(1));
                        DiagramScreen.selectInput(item, InputBlockSelect.NotUsed);
                    }
                }
            });
            
            // Manual path: removes every selected item except MacroConnShape, together with all
            // connections of selected shapes that are not MacroConnShape. Each of those
            // connections has its "A" inputs freed, and it goes straight out of Items with no undo
            // command.
            if (e.Handled)
            {
                // Items are gathered first and removed afterwards, so Items is not changed while
                // SelectedItems is being enumerated.
                List<object> connectionToRemove = new List<object>();
                foreach (object item in this.SelectedItems)
                {
                    object obj = item;
                    connectionToRemove.Add(obj);
                    IShape rect = this.ContainerGenerator.ContainerFromItem(obj) as IShape;
                    if (rect != null)
                    {
                        if (!(obj is MacroConnShape))
                        {
                            // ToList takes a snapshot of the shape's connections before any
                            // removal starts.
                            foreach (IConnection connection in this.GetConnectionsForShape(rect).ToList<IConnection>())
                            {
                                if (connection.SourceConnectorPosition != "")
                                {
                                    if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                    {
                                        SPN spn = (SPN)(uint)int.Parse(connection.SourceConnectorPosition.Substring(1));
                                        DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                    }
                                }
                                if (connection.TargetConnectorPosition != "")
                                {
                                    if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                    {
                                        SPN spn = (SPN)(uint)int.Parse(connection.TargetConnectorPosition.Substring(1));
                                        DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                    }
                                }
                                connectionToRemove.Add((object)connection);
                            }
                        }
                    }
                }
                foreach (object item in connectionToRemove)
                {
                    object obj = item;
                    if (!(obj is MacroConnShape))
                    {
                        BlockShape bItem = obj as BlockShape;
                        // A removed BlockShape is put back into the galleries before it leaves the
                        // diagram.
                        if(bItem != null) restoreToGallery(bItem);
                        this.Items.Remove(obj);
                    }
                }
            }
            else
            {
                // Default path: collects one undoable remove command per connection of each
                // selected shape while those shapes are still in the diagram. Connection inputs
                // are freed and BlockShape items are returned to the gallery in the same pass.
                CompositeCommand command = new CompositeCommand("Remove Connections", null, null, null);

                foreach (object item in this.SelectedItems)
                {
                    object obj = item;
                    IShape rect = this.ContainerGenerator.ContainerFromItem(obj) as IShape;
                    if (rect != null)
                    {
                        foreach (IConnection connection in this.GetConnectionsForShape(rect).ToList<IConnection>())
                        {
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN cItem = (SPN)(uint)int.Parse(connection.SourceConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(cItem, InputBlockSelect.NotUsed);
                                }
                            }
                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN cItem = (SPN)(uint)int.Parse(connection.TargetConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(cItem, InputBlockSelect.NotUsed);
                                }
                            }
                            // Each command's lambdas capture the connection of that iteration;
                            // executing it removes the connection and undoing it adds the
                            // connection back.
                            command.AddCommand(new UndoableDelegateCommand("Remove Connection", (args) => this.RemoveConnection(connection), (args) => this.AddConnection(connection), null));
                        }
                    }
                    BlockShape bItem = obj as BlockShape;
                    if(bItem != null) restoreToGallery(bItem);
                }
                // The base delete removes the selected items before the gathered connection
                // removals run.
                base.OnDeleteCommandExecutedOverride(sender, e);

                // The composite command runs only when at least one connection was gathered.
                if (command.Commands.Count() > 0)
                {
                    command.Execute(null);
                }
            }
        }

        /// <summary>
        /// Finds every gallery shape whose BlockID matches the removed block, makes it Visible,
        /// resets X and Y to -1 and clears CustomText. The toolbox gallery gets the same reset
        /// except for visibility. It is read with the indices i and j taken from GalleryItems, so
        /// it must have at least as many groups and shapes at matching positions.
        /// </summary>
        private void restoreToGallery(BlockShape item)
        {
            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
            {
                for (int j =0; j < DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                {
                    if (DiagramScreen.GalleryItems[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = System.Windows.Visibility.Visible;
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.X = -1;
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.Y = -1;
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.CustomText = "";
                    }

                    CustomGalleryCollection toolboxGallery = DiagramScreen.ToolboxGallery;
                    System.Collections.ObjectModel.ObservableCollection<CustomGallery> galleryItems = toolboxGallery.GetGalleryItems();
                    if (galleryItems[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        galleryItems[i].Shapes[j].Shape.X = -1;
                        galleryItems[i].Shapes[j].Shape.Y = -1;
                        galleryItems[i].Shapes[j].Shape.CustomText = "";
                    }
                }
            }
        }
        private void DeleteShape(IShape shape)
        {
            CompositeCommand command = new CompositeCommand("Remove Shapes", null, null, null);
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
            foreach (var shape in SelectedItems.ToList().Select(item => this.ContainerGenerator.ContainerFromItem(item) as IShape).Where(shape => shape != null))
            {
                DeleteShape(shape);
            }
        }

        /// <summary>
        /// ItemFromContainer turns the shape container back into its data node, so the command
        /// removes the node from the graph source and undo adds it back.
        /// </summary>
        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            var node = this.ContainerGenerator.ItemFromContainer(shape);
            return new UndoableDelegateCommand("Remove Shape", s => observableGraphSource.RemoveNode(node), s => observableGraphSource.AddNode(node), null);
        }

        /// <summary>
        /// Removes or re-adds the link item behind the connection container in the observable graph
        /// source.
        /// </summary>
        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            var link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            var currentLink = link;
            return new UndoableDelegateCommand("Remove Connection", s => observableGraphSource.RemoveLink(link), s => observableGraphSource.AddLink(currentLink), null);
        }

        /// <summary>
        /// Acts only when the drag data holds a DiagramDropInfo. Its Info text is deserialized into
        /// diagram items, with true passed as the second argument.
        /// </summary>
        private void OnElementDragDropCompleted(object sender, DragEventArgs e)
        {
            object data = (e.Data as System.Windows.DataObject).GetData(typeof(DiagramDropInfo));
            if (data != null)
            {
                DiagramDropInfo dropInfo = (DiagramDropInfo)data;
                IEnumerable<IDiagramItem> Items = SerializationService.Default.DeserializeItems(dropInfo.Info, true);
                foreach (IDiagramItem iDiagramItem in Items)
                {
                    if (iDiagramItem != null)
                    {
                        BlockShape blk = iDiagramItem as BlockShape;
                        // Snaps toward zero on a 10 by 8 grid. For example, X = 137.5 gives 137.5
                        // % 10 = 7.5, so X becomes 130; Y = 45 gives 45 % 8 = 5, so Y becomes 40;
                        // a negative X = -13 gives -13 % 10 = -3, so X becomes -10.
                        blk.X = blk.X - blk.X % 10;
                        blk.Y = blk.Y - blk.Y % 8;

                        // Matches on the Name of the first connector only. Every gallery shape
                        // with at least one connector and the same first connector name is
                        // collapsed, and restoreToGallery later makes it Visible again through its
                        // BlockID.
                        if (blk.Connectors.Count > 0)
                        {
                            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
                            {
                                for (int j = 0; j < DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                                {
                                    if (DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors.Count > 0)
                                    {
                                        if (blk.Connectors[0].Name == DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors[0].Name)
                                        {
                                            DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = System.Windows.Visibility.Collapsed;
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
