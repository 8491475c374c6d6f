/*
 * Customizes a Telerik RadDiagram that hosts macro blocks dragged from a gallery, and keeps that
 * gallery in step with what is on the canvas. A drop handler deserializes the dropped block, snaps
 * it to a 10 by 8 grid and hides the matching gallery entry. The delete override does the reverse:
 * it releases inputs named by connector positions beginning with "A" through selectInput, and
 * restores deleted blocks to the gallery and toolbox. The view model holding the gallery is
 * fetched from the service locator on every use, and the undo and redo buffers are sized to zero
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Input;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using Microsoft.Practices.ServiceLocation;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public class Macro2DisplayDiagram : RadDiagram
    {
        /// <summary>
        /// Registers the gallery drop handler and the settings-pane editor hook; the third argument
        /// true makes OnRegisterEditor run even for events already marked handled.
        /// </summary>
        public Macro2DisplayDiagram()
        {
            // Add drag-drop event handling
            Telerik.Windows.DragDrop.DragDropManager.AddDropHandler(this, new Telerik.Windows.DragDrop.DragEventHandler(OnElementDragDropCompleted));

            // Add routed event to capture when editor has been loaded
            AddHandler(Telerik.Windows.Controls.Diagrams.Extensions.SettingsPaneView.RegisterEditorEvent, new RadRoutedEventHandler(OnRegisterEditor), true);

            // Disable undo/redo feature
            UndoRedoService.RedoBufferSize = 0;
            // With both buffers at zero, the UndoableDelegateCommands built during delete are only
            // executed, never kept for undo.
            UndoRedoService.UndoBufferSize = 0;
        }

        /// <summary>
        /// Set only by OnRegisterEditor, so it stays null until a settings pane registers a TypeKey
        /// editor.
        /// </summary>
        private System.Windows.Controls.ContentPresenter settingsContentPresenter;
        public System.Windows.Controls.ContentPresenter SettingsContentPresenter
        {
            get { return settingsContentPresenter; }
            private set { settingsContentPresenter = value; }
        }

        /// <summary>
        /// Keeps the presenter of the settings-pane editor bound to the property "TypeKey"; each
        /// later registration for that property replaces the stored one.
        /// </summary>
        private void OnRegisterEditor(object sender, RadRoutedEventArgs e)
        {
            var presenter = e.OriginalSource as System.Windows.Controls.ContentPresenter;
            if (presenter != null)
            {
                if (Telerik.Windows.Controls.Diagrams.Extensions.SettingsPaneView.GetEditorPropertyName(presenter) == "TypeKey")
                    SettingsContentPresenter = presenter;
            }
        }

        /// <summary>
        /// Resolved through the service locator on every access, so callers get whatever instance
        /// the container hands out at that moment.
        /// </summary>
        public RadDiagramViewModel DiagramScreen
        {
            get { return ServiceLocator.Current.GetInstance<RadDiagramViewModel>(); }
        }

        /// <summary>
        /// An item that is already a RadDiagramConnection serves as its own container; any other
        /// link item is wrapped in a fresh RadDiagramConnection.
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
        /// Delete is always enabled, whatever is selected; the blocking rules live in the executed
        /// handler below.
        /// </summary>
        protected override void OnCanExecuteDeleteCommandOverride(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// A selected MacroConnShape with AllowDelete false switches to a manual delete that keeps
        /// all MacroConnShapes; otherwise the base delete runs and attached connections are removed
        /// afterwards.
        /// </summary>
        protected override void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            // e.Handled becomes true if any selected MacroConnShape refuses deletion; it is the
            // flag that picks the branch below.
            this.SelectedItems.Where(shp => shp is MacroConnShape).ForEach(shp =>
            {
                var connshp = this.ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;
                if (!connshp.AllowDelete)
                {
                    e.Handled = true;
                }
            });

            // Selected connections release their "A" inputs before either branch runs, so this
            // happens even when the deletion is blocked.
            this.SelectedItems.Where(con => con is RadDiagramConnection).ForEach(con =>
                {
                    IConnection connection = this.ContainerGenerator.ContainerFromItem(con) as IConnection;
                    SPN aval;
                    // A position such as "A12" is split into "A" and "12", and 12 is converted to
                    // SPN and marked NotUsed; positions not starting with "A" are left alone.
                    if (connection.SourceConnectorPosition != "")
                    {
                        if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                        {
                            aval = (SPN)(uint)int.Parse(connection.SourceConnectorPosition.Substring(1));
                            DiagramScreen.selectInput(aval, AlmeTro.Modules.Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                        }
                    }
                    if (connection.TargetConnectorPosition != "")
                    {
                        if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                        {
                            aval = (SPN)(uint)int.Parse(connection.TargetConnectorPosition.Substring(1));
                            DiagramScreen.selectInput(aval, AlmeTro.Modules.Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                        }
                    }
                }
            );
        
            // Manual path: gathers every selected item plus the connections of each
            // non-MacroConnShape shape, then removes all of them except MacroConnShapes.
            if (e.Handled)
            {
                var nodesToDelete = new List<object>();
                foreach (var item in this.SelectedItems)
                {
                    var node = item;
                    nodesToDelete.Add(node);
                    var shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null)
                    {
                        // Connections of a MacroConnShape are neither released nor collected, so
                        // they stay attached to the shape that is kept.
                        if (!(node is MacroConnShape))
                        {
                            foreach(IConnection connection in this.GetConnectionsForShape(shape).ToList())
                            {
                                SPN aval;
                                if (connection.SourceConnectorPosition != "")
                                {
                                    if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                    {
                                        aval = (SPN)(uint)int.Parse(connection.SourceConnectorPosition.Substring(1));
                                        DiagramScreen.selectInput(aval, AlmeTro.Modules.Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                                    }
                                }
                                if (connection.TargetConnectorPosition != "")
                                {
                                    if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                    {
                                        aval = (SPN)(uint)int.Parse(connection.TargetConnectorPosition.Substring(1));
                                        DiagramScreen.selectInput(aval, AlmeTro.Modules.Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                                    }
                                }
                                // The connection list was copied with ToList, so collecting here
                                // does not alter the set being enumerated.
                                nodesToDelete.Add(connection); 
                            }
                            
                        }
                    }
                }
                foreach (var node in nodesToDelete)
                {
                    // MacroConnShapes are skipped even when their own AllowDelete is true, because
                    // one refusing shape blocks all of them.
                    if (!(node is MacroConnShape))
                    {
                        var blks = node as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape;
                        if (blks != null) restoreToGallery(blks);
                        this.Items.Remove(node);
                    }
                }
            }
            else
            {
                // Group delete commands
                CompositeCommand deleteCommand = new CompositeCommand("Remove Connections", null, null, null);

                // Normal path: for every selected shape, releases its connections' inputs and
                // queues their removal, and returns any BlockShape to the gallery.
                foreach (var item in this.SelectedItems)
                {
                    var
                    node = item;

                    var
                    shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null)
                    {
                        foreach (IConnection connection in this.GetConnectionsForShape(shape).ToList())
                        {
                            SPN aval;
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    aval = (SPN)(uint)int.Parse(connection.SourceConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(aval, AlmeTro.Modules.Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                                }
                            }
                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    aval = (SPN)(uint)int.Parse(connection.TargetConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(aval, AlmeTro.Modules.Ecdr0506a.Enums.InputBlockSelect.NotUsed);
                                }
                            }

                            // The connection is captured per iteration; the second delegate
                            // re-adds it, though the zero-sized buffers leave no undo to call it.
                            deleteCommand.AddCommand(new UndoableDelegateCommand(
                                "Remove Connection",
                                o => this.RemoveConnection(connection, false),
                                o => this.AddConnection(connection, false)));
                        }
                    }

                    var blks = node as AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape;
                    if (blks != null) restoreToGallery(blks);
                }

                // The base delete runs first; the queued connection removals are executed only
                // after the shapes are gone.
                base.OnDeleteCommandExecutedOverride(sender, e);

                if (deleteCommand.Commands.Count() > 0)
                {
                    deleteCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Undoes the hiding done on drop: every gallery shape with the same BlockID is made
        /// visible again, and its position and text are reset.
        /// </summary>
        private void restoreToGallery(AlmeTro.Modules.Ecdr0506a.CustomDiagramItems.BlockShape item)
        {
            for (int j = 0; j < DiagramScreen.GalleryItems.Count; j++)
        {
                for (int i = 0; i < DiagramScreen.GalleryItems[j].Shapes.Count; i++)
                {
                    if (DiagramScreen.GalleryItems[j].Shapes[i].Shape.BlockID == item.BlockID)
                    {
                        DiagramScreen.GalleryItems[j].Shapes[i].Shape.Visibility = System.Windows.Visibility.Visible;    //make sure visible
                        // X and Y of -1, with empty CustomText, put the gallery copy back in its
                        // unplaced state.
                        DiagramScreen.GalleryItems[j].Shapes[i].Shape.X = -1;
                        DiagramScreen.GalleryItems[j].Shapes[i].Shape.Y = -1;
                        DiagramScreen.GalleryItems[j].Shapes[i].Shape.CustomText = "";
                    }

                    // The toolbox list is fetched again on each inner pass and read at the same j
                    // and i indexes as GalleryItems, so the two lists are assumed to line up.
                    var shapeProviders = DiagramScreen.ToolboxGallery.GetGalleryItems();//Restore to toolbox, if shape is there.
                    {
                        if (shapeProviders[j].Shapes[i].Shape.BlockID == item.BlockID)
                        {
                            shapeProviders[j].Shapes[i].Shape.X = -1;
                            shapeProviders[j].Shapes[i].Shape.Y = -1;
                            shapeProviders[j].Shapes[i].Shape.CustomText = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects, for one shape, commands that remove each connection, the shape at that
        /// connection's target, and finally the shape itself, all in one composite.
        /// </summary>
        private void DeleteShape(IShape shape)
        {
            // group delete commands together
            CompositeCommand deleteCommand = new CompositeCommand("Remove Shapes", null, null, null);

            var observableGraphSource = this.GraphSource as IObservableGraphSource;
            if (observableGraphSource != null)
            {
                foreach (IConnection connection in this.GetConnectionsForShape(shape))
                {
                    // Only built when GraphSource implements IObservableGraphSource; otherwise
                    // nothing is queued.
                    deleteCommand.AddCommand(this.CreateRemoveConnectionCommand(connection, observableGraphSource));
                    deleteCommand.AddCommand(this.CreateRemoveShapeCommand(connection.Target, observableGraphSource));
                }
                deleteCommand.AddCommand(this.CreateRemoveShapeCommand(shape, observableGraphSource));
            }
        }

        private void DeleteSelectedShapes()
        {
            // The selection is copied with ToList first, and items without an IShape container,
            // such as connections, are filtered out.
            foreach (IShape shape in this.SelectedItems.ToList().Select(item => this.ContainerGenerator.ContainerFromItem(item) as IShape).Where(shape => shape != null))
            {
                DeleteShape(shape);
            }
        }

        /// <summary>
        /// Turns the container back into its data item, so removal and re-adding act on the graph
        /// source, not on the visual element.
        /// </summary>
        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            var node = this.ContainerGenerator.ItemFromContainer(shape);
            return new UndoableDelegateCommand("Remove Shape", s => observableGraphSource.RemoveNode(node), s => observableGraphSource.AddNode(node));
        }

        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            // The link cast gives null when the connection's item is not an ILink; both delegates
            // then receive that null.
            var link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            var currentLink = link;
            return new UndoableDelegateCommand("Remove Connection", s => observableGraphSource.RemoveLink(link), s => observableGraphSource.AddLink(currentLink));
        }

        /// <summary>
        /// Handles only drops that carry a DiagramDropInfo; any other drag data is ignored.
        /// </summary>
        private void OnElementDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragEventArgs e)     //This routine is to receive the tools dragged from the gallery
        {
            System.Collections.Generic.IEnumerable<IDiagramItem> items;
            var seldata = (e.Data as System.Windows.DataObject).GetData(typeof(DiagramDropInfo));
            if (seldata != null)
            {
                DiagramDropInfo ddi = (DiagramDropInfo)seldata;
                // The serialized drop text is turned back into diagram items before being placed.
                items = SerializationService.Default.DeserializeItems(ddi.Info, true);
                foreach (var item in items)//there should be only one!
                {
                    if (item != null)
                    {
                        var blk = (item as BlockShape);
                        // Rounds down to the grid: X 137 becomes 137 - 7 = 130 and Y 37 becomes 37
                        // - 5 = 32; a negative value rounds toward zero, since C# % keeps the
                        // sign.
                        blk.X = blk.X - (blk.X % 10);    //snap the dropped block to the grid
                        blk.Y = blk.Y - (blk.Y % 8);
                        // A gallery match is made by the first connector's Name, whereas
                        // restoreToGallery matches by BlockID.
                        if (blk.Connectors.Count > 0)
                        {
                            for (int j = 0; j < DiagramScreen.GalleryItems.Count; j++)
                            {
                                for (int i = 0; i < DiagramScreen.GalleryItems[j].Shapes.Count; i++)
                                {
                                    if (DiagramScreen.GalleryItems[j].Shapes[i].Shape.Connectors.Count > 0)
                                    {
                                        //There are examples of shapes that have no connectors, causing the next if statement to fail
                                        if (blk.Connectors[0].Name == DiagramScreen.GalleryItems[j].Shapes[i].Shape.Connectors[0].Name)
                                        {
                                            // Hiding the gallery entry stops the same block being
                                            // dropped twice until a delete restores it.
                                            DiagramScreen.GalleryItems[j].Shapes[i].Shape.Visibility = System.Windows.Visibility.Hidden;  //Hide from use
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
