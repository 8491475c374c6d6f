/*
 * Diagram control for the macro workspace that keeps the inputs in the view model and the shape
 * gallery in step with what the user deletes or drops. Deleting a selection marks each input named
 * by an "A"-prefixed connector position as unused, and puts deleted block shapes back in the
 * gallery. Dropping block shapes hides the matching gallery entries. A selection that holds a
 * MacroConnShape which disallows deletion skips the built-in delete, and its items are removed
 * directly with MacroConnShape items left in place. The view model is resolved from the service
 * locator on each use.
 */
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using Microsoft.Practices.ServiceLocation;

using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xaml;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.DragDrop;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using AlmeTro.Modules.Ecdr0506a.Enums;


namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public class Macro9DisplayDiagram : RadDiagram
    {

        /// <summary>
        /// Holds the last ContentPresenter reported through the register-editor event whose editor
        /// property is "TypeKey". It stays null until such an editor registers.
        /// </summary>
        private ContentPresenter settingsContentPresenter;

        public Macro9DisplayDiagram()
        {
            DragDropManager.AddDropHandler(this, OnElementDragDropCompleted);
            // Both buffer sizes are zero, so the undo service keeps no undo or redo history of
            // diagram edits.
            UndoRedoService.RedoBufferSize = 0;
            UndoRedoService.UndoBufferSize = 0;
            // The final true makes the handler run even after an inner element has already marked
            // the routed event handled.
            this.AddHandler(SettingsPaneView.RegisterEditorEvent, new RadRoutedEventHandler(this.OnRegisterEditor), true);
        }
        public ContentPresenter SettingsContentPresenter
        {
            get { return this.settingsContentPresenter; }
            private set { this.settingsContentPresenter = value; }
        }

        private void OnRegisterEditor(object sender, RadRoutedEventArgs e)
        {
            var element = e.OriginalSource as ContentPresenter;

            if (element != null)
            {
                var editorPropertyName = SettingsPaneView.GetEditorPropertyName(element);
                if (editorPropertyName == "TypeKey")
                    this.SettingsContentPresenter = element;
            }
        }
        public RadDiagramViewModel DiagramScreen
        {
            get
            {
                // Resolved through ServiceLocator.Current on every access and never cached here,
                // so every gallery or input lookup below repeats the resolution.
                return ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            }
        }

        /// <summary>
        /// Returns true only for RadDiagramConnection items, so those serve as their own
        /// containers. Any other connection item gets a new RadDiagramConnection from the override
        /// below.
        /// </summary>
        protected override bool IsItemItsOwnConnectionContainerOverride(object item)
        {
            if (item is RadDiagramConnection)
            {
                return true;
            }

            return false;
        }

        protected override IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new RadDiagramConnection();
        }

        protected override void OnCanExecuteDeleteCommandOverride(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is always enabled. Protection of individual shapes is applied in the execute
            // handler instead.
            e.CanExecute = true;
        }


        protected override void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            // spn only carries each parsed input number to selectInput. Its initial value is
            // overwritten before it is ever read.
            SPN spn = new SPN();
            // First pass: any selected MacroConnShape whose container has AllowDelete false sets
            // e.Handled, which sends the method into the manual removal branch below.
            this.SelectedItems.Where(shp => shp is MacroConnShape).ForEach(shp =>
            {
                var o = ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;
                if (o.AllowDelete == false)
                {
                    e.Handled = true;
                }
            });
            // A position such as "A3" names an input: the first character must be "A" and the rest
            // is parsed, so "A3" becomes (SPN)3 and is marked NotUsed. int.Parse throws if the
            // text after "A" is not an integer. Positions without the prefix are left alone.
            this.SelectedItems.Where(c => c is RadDiagramConnection).ForEach(con =>  //Mark Connector as unused
            {
                var connect = this.ContainerGenerator.ContainerFromItem(con) as IConnection;
                if (connect.SourceConnectorPosition != "")
                {
                    if (connect.SourceConnectorPosition.Substring(0, 1) == "A")
                    {
                        spn = (SPN)int.Parse(connect.SourceConnectorPosition.Substring(1));
                        DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                    }
                }
                if (connect.TargetConnectorPosition != "")
                {
                    if (connect.TargetConnectorPosition.Substring(0, 1) == "A")
                    {
                        spn = (SPN)int.Parse(connect.TargetConnectorPosition.Substring(1));
                        DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                    }
                }
            });

            // Manual branch: the base delete is not called, and selected items plus the
            // connections of selected non-MacroConnShape shapes are removed from Items directly.
            if (e.Handled)
            {
                List<object> nodesAndConnections = new List<object>();
                foreach (var item in this.SelectedItems)
                {
                    object node = item;
                    // The node is listed before the MacroConnShape check, but the removal loop
                    // skips it again. Connections of such a shape are only removed if they were
                    // selected themselves.
                    nodesAndConnections.Add(node);
                    var shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null)
                    {
                        if (node is MacroConnShape) //Do not delete source and sink nodes
                        { continue; }
                        if (shape != null)
                        {
                            // ToList takes a snapshot of the connections before any of them are
                            // removed.
                            foreach (IConnection connection in this.GetConnectionsForShape(shape).ToList())
                            {
                                if (connection.SourceConnectorPosition != "")
                                {
                                    if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                    {
                                        spn = (SPN)int.Parse(connection.SourceConnectorPosition.Substring(1));
                                        DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                    }
                                }
                                if (connection.TargetConnectorPosition != "")
                                {
                                    if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                    {
                                        spn = (SPN)int.Parse(connection.TargetConnectorPosition.Substring(1));
                                        DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                    }
                                }
                                nodesAndConnections.Add(connection);
                            }
                        }
                    }
                }

                // Removal waits for this second loop, so Items is not changed while SelectedItems
                // is still being enumerated above.
                foreach (var item in nodesAndConnections)
                {
                    object node = item;
                    if(node is MacroConnShape) //Do not delete source and sink nodes
                    { continue; }
                    var shape = node as BlockShape;
                    // Block shapes are made available in the gallery again before the item leaves
                    // the diagram.
                    if (shape != null) restoreToGallery(shape);
                    this.Items.Remove(node);
                }
            }
            else
            {
            // Normal branch: connections of every selected shape are gathered into one composite
            // command, and each undo step re-adds its own connection.
            CompositeCommand deleteCommand = new CompositeCommand("Remove Connections");

                foreach (var item in this.SelectedItems)
                {
                    object node = item;

                    var shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null)
                    {
                        foreach (IConnection connection in this.GetConnectionsForShape(shape).ToList())
                        {
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    spn = (SPN)int.Parse(connection.SourceConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                }
                            }
                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    spn = (SPN)int.Parse(connection.TargetConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(spn, InputBlockSelect.NotUsed);
                                }
                            }
                            deleteCommand.AddCommand(new UndoableDelegateCommand("Remove Connection", delegate { this.RemoveConnection(connection, false); }, delegate { this.AddConnection(connection, false); }));
                        }
                    }
                    var shape1 = node as BlockShape;
                    if (shape1 != null) restoreToGallery(shape1);
                }

                // The base delete runs first. The gathered connection removals run only
                // afterwards, and only when at least one was gathered.
                base.OnDeleteCommandExecutedOverride(sender, e);

                if (deleteCommand.Commands.Count() > 0)
                {
                    deleteCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Scans every gallery group and shape for the item's BlockID. A match becomes visible
        /// again, with position -1,-1 and empty CustomText. The toolbox gallery is indexed with the
        /// same y and x, so it must have the same group and shape layout as GalleryItems. Its match
        /// gets the same reset but no change in visibility.
        /// </summary>
        private void restoreToGallery(BlockShape item)
        {
            for (int y = 0; y < DiagramScreen.GalleryItems.Count; y++)
            { //Gallery
                for (int x = 0; x < DiagramScreen.GalleryItems[y].Shapes.Count; x++)
                {
                    if (DiagramScreen.GalleryItems[y].Shapes[x].Shape.BlockID == item.BlockID)
                    {
                        DiagramScreen.GalleryItems[y].Shapes[x].Shape.Visibility = Visibility.Visible;
                        DiagramScreen.GalleryItems[y].Shapes[x].Shape.X = -1;
                        DiagramScreen.GalleryItems[y].Shapes[x].Shape.Y = -1;
                        DiagramScreen.GalleryItems[y].Shapes[x].Shape.CustomText = "";
                    }


                    var aaa = DiagramScreen.ToolboxGallery.GetGalleryItems();

                    if (aaa[y].Shapes[x].Shape.BlockID == item.BlockID)
                    {
                        aaa[y].Shapes[x].Shape.X = -1;
                        aaa[y].Shapes[x].Shape.Y = -1;
                        aaa[y].Shapes[x].Shape.CustomText = "";
                    }
                }
            }
        }


        /// <summary>
        /// Builds one composite command. For each connection of the shape it adds a connection
        /// removal and a removal of that connection's target shape, then adds the shape itself
        /// last. Nothing is added when GraphSource is not an IObservableGraphSource.
        /// </summary>
        private void DeleteShape(IShape shape)
        {
            var removeCommand = new CompositeCommand("Remove Shapes");
            var graphSource = this.GraphSource as IObservableGraphSource;
            if (graphSource != null)
            {
                foreach (IConnection connection in this.GetConnectionsForShape(shape))
                { //remove each connection for the shape being deleted
                    removeCommand.AddCommand(this.CreateRemoveConnectionCommand(connection, graphSource));
                    removeCommand.AddCommand(this.CreateRemoveShapeCommand(connection.Target, graphSource));
                }
            removeCommand.AddCommand(this.CreateRemoveShapeCommand(shape, graphSource));
            }

        }

        private void DeleteSelectedShapes()
        {
            // ToList takes a snapshot of the selection first. Items whose container is not an
            // IShape, such as connections, are filtered out.
            foreach (var shape in this.SelectedItems.ToList().Select(item => this.ContainerGenerator.ContainerFromItem(item) as IShape).Where(shape => shape != null))
            {
                this.DeleteShape(shape);
            }
        }

        /// <summary>
        /// Captures the data item behind the container, so undo adds that same node object back to
        /// the graph source.
        /// </summary>
        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            var node = this.ContainerGenerator.ItemFromContainer(shape);
            return new UndoableDelegateCommand("Remove Shape", s => observableGraphSource.RemoveNode(node), s => observableGraphSource.AddNode(node));
        }

        
        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            // link and currentLink refer to the same object. Remove and re-add both act on the
            // data link resolved from the container.
            var link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            var currentLink = link;
            return new UndoableDelegateCommand("Remove Connection", s => observableGraphSource.RemoveLink(link), s => observableGraphSource.AddLink(currentLink));
        }

        private void OnElementDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Only drops that carry a DiagramDropInfo are handled. A null result for that type
            // ends the handler with no effect.
            object element = (e.Data as DataObject).GetData(typeof(DiagramDropInfo));
            if (element != null)
            {
                BlockShape shape;
                DiagramDropInfo info = (DiagramDropInfo)element;
                IEnumerable<IDiagramItem> sShapes = SerializationService.Default.DeserializeItems(info.Info, true);
                foreach (var s in sShapes)
                {
                    if (s != null)
                    {
                        shape = s as BlockShape;
                        // Snaps the dropped position down to a 10 by 8 grid. For example, X 127
                        // becomes 120 and Y 45 becomes 40.
                        shape.X = shape.X - (shape.X % 10);
                        shape.Y = shape.Y - (shape.Y % 8);
                        if(shape.Connectors.Count > 0)
                        {
                            // Gallery entries whose first connector has the same Name as the
                            // dropped shape's first connector are collapsed. On delete,
                            // restoreToGallery shows them again by matching BlockID instead.
                            for (int y = 0; y < DiagramScreen.GalleryItems.Count; y++)
                            { //Gallery
                                for (int x = 0; x < DiagramScreen.GalleryItems[y].Shapes.Count; x++)
                                {
                                    if(DiagramScreen.GalleryItems[y].Shapes[x].Shape.Connectors.Count > 0)
                                    {
                                        if(shape.Connectors[0].Name == DiagramScreen.GalleryItems[y].Shapes[x].Shape.Connectors[0].Name)
                                        {
                                            DiagramScreen.GalleryItems[y].Shapes[x].Shape.Visibility = Visibility.Collapsed;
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
