/*
 * A Telerik RadDiagram subclass that ties a block diagram to a gallery of blocks held by a
 * RadDiagramViewModel, which it resolves from the service locator. Dropping a block snaps its
 * position to a 10 by 8 grid and collapses the matching gallery entry. Deleting a block makes its
 * gallery entry visible again and resets that entry's stored position and text. Deleting anything
 * attached to a connector whose position starts with "A" marks that numbered input as not used
 * through selectInput. If a selected MacroConnShape has AllowDelete set to false, deletion
 * switches to a manual path that removes every other selected item and leaves those shapes in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.DragDrop;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public class Macro7DisplayDiagram : RadDiagram

    {
        /// <summary>
        /// Holds the settings pane editor presenter registered for the "TypeKey" property; it stays
        /// null until such an editor raises RegisterEditorEvent.
        /// </summary>
        private ContentPresenter settingsContentPresenter;


        public ContentPresenter SettingsContentPresenter { get { return settingsContentPresenter; } private set { settingsContentPresenter = value; } }

        public Macro7DisplayDiagram()
        {
            DragDropManager.AddDropHandler(this, OnElementDragDropCompleted);
            // With both buffer sizes at zero, the diagram's undo service keeps no undo or redo
            // history.
            this.UndoRedoService.RedoBufferSize = 0;
            this.UndoRedoService.UndoBufferSize = 0;
            // The handler is added with handledEventsToo set to true, so editors still register
            // even when another element has already marked the event handled.
            this.AddHandler(SettingsPaneView.RegisterEditorEvent, new RadRoutedEventHandler(OnRegisterEditor), true);
 
        }
        /// <summary>
        /// Keeps only a ContentPresenter whose editor property name is "TypeKey"; other sources and
        /// other property names are ignored, and a later "TypeKey" registration replaces an earlier
        /// one.
        /// </summary>
        private void OnRegisterEditor(object sender, RadRoutedEventArgs e)
        {
            ContentPresenter contentPresenter = e.OriginalSource as ContentPresenter;
            if (contentPresenter != null)
            {
                string instancePropertyName = SettingsPaneView.GetEditorPropertyName(contentPresenter);
                switch (instancePropertyName)
                {
                    case "TypeKey":
                        this.SettingsContentPresenter = contentPresenter;
                        break;
                }
            }
        }

        /// <summary>
        /// Resolved from the ServiceLocator on every read, so each access returns whatever instance
        /// the container currently provides.
        /// </summary>
        public RadDiagramViewModel DiagramScreen
        {
            get { return ServiceLocator.Current.GetInstance<RadDiagramViewModel>(); }
        }


       
    
        /// <summary>
        /// Items that are already RadDiagramConnection act as their own connection container; for
        /// any other connection item, a fresh RadDiagramConnection is generated.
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
        /// Delete is always enabled; protection of individual shapes is decided when the delete
        /// command executes.
        /// </summary>
        protected override void OnCanExecuteDeleteCommandOverride(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

        }

        /// <summary>
        /// Deletion runs in three steps: flag protected shapes, release inputs used by selected
        /// connections, then remove items either manually when flagged or through the base delete
        /// followed by an extra connection cleanup.
        /// </summary>
        protected override void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            // e.Handled is reused as a flag: it becomes true if any selected MacroConnShape has
            // AllowDelete set to false, and that flag picks the branch below.
            SelectedItems.Where(shp => shp is MacroConnShape).ForEach(shp =>
            {
                var baseContainer = this.ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;
                if (baseContainer !=null)
                {
                        if (baseContainer.AllowDelete == false)
                            e.Handled = true;
                }
            });
            // For a selected connection, each end whose connector position starts with "A" names
            // an input. For "A12", Substring(1) gives "12", so input (SPN)12 is set to
            // InputBlockSelect.NotUsed. Empty positions are skipped before Substring is called.
            SelectedItems.Where(con => con is RadDiagramConnection).ForEach(con =>
            {

                var RadCon = this.ContainerGenerator.ContainerFromItem(con) as IConnection;
                if (RadCon.SourceConnectorPosition != "")
                {
                    if (RadCon.SourceConnectorPosition.Substring(0, 1) == "A")
                    {
                        int block_id = int.Parse(RadCon.SourceConnectorPosition.Substring(1));
                        DiagramScreen.selectInput((SPN)block_id, InputBlockSelect.NotUsed);
                    }
                }
                if (RadCon.TargetConnectorPosition != "")
                {
                    if (RadCon.TargetConnectorPosition.Substring(0, 1) == "A")
                    {
                        int block_id = int.Parse(RadCon.TargetConnectorPosition.Substring(1));
                        DiagramScreen.selectInput((SPN)block_id, InputBlockSelect.NotUsed);
                    }
                }
            });



            // Manual path: the base delete is never called here, so protected MacroConnShape items
            // survive while everything else selected is removed.
            if (e.Handled)
            {
                // Gathers the selected items plus every connection of each selected
                // non-MacroConnShape shape, releasing "A" inputs on those connections as they are
                // gathered.
                List<object> connections = new List<object>();
                foreach (object item in this.SelectedItems)
                {                
                    connections.Add(item);
                    var baseContainer = this.ContainerGenerator.ContainerFromItem(item) as IShape;
                    if (baseContainer != null && !(item is MacroConnShape))
                    {
                        foreach (IConnection connection in this.GetConnectionsForShape(baseContainer).ToList())
                        {
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    int block_id = int.Parse(connection.SourceConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput((SPN)block_id, InputBlockSelect.NotUsed);
                                }
                            }
                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    int block_id = int.Parse(connection.TargetConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput((SPN)block_id, InputBlockSelect.NotUsed);
                                }
                            }
                            connections.Add(connection);
                        }
                    }
                }
                // Only entries that are not MacroConnShape are removed from Items, and each
                // BlockShape among them is returned to the gallery first.
                foreach (var item in connections)
                {
                    if (!(item is MacroConnShape))
                    {
                        var node = item;
                        BlockShape primShape = node as BlockShape;
                        if (primShape != null)
                           restoreToGallery(primShape);
                        this.Items.Remove(node);
                    }
                }
            }
            else
            {
                // Normal path: connections of every selected shape are queued as removal commands
                // rather than removed immediately.
                var removeCommand = new CompositeCommand("Remove Connections");





                foreach (object item in this.SelectedItems)
                {
                    var node = item;

                    var baseContainer = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (baseContainer != null)
                    {

                        foreach (var connection in this.GetConnectionsForShape(baseContainer).ToList())
                        {
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    int block_id = int.Parse(connection.SourceConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput((SPN)block_id, InputBlockSelect.NotUsed);
                                }
                            }
                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    int block_id = int.Parse(connection.TargetConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput((SPN)block_id, InputBlockSelect.NotUsed);
                                }
                            }
                            // Each queued command removes the captured connection when executed
                            // and adds it back when undone.
                            removeCommand.AddCommand(new UndoableDelegateCommand("Remove Connection",
                                                                                 o => this.RemoveConnection(connection, false),
                                                                                 o => this.AddConnection(connection, false)));
                        }


                    }
                        // Runs for every selected item, including ones without an IShape
                        // container, so any selected BlockShape goes back to the gallery.
                        BlockShape primShape = node as BlockShape;
                        if (primShape != null)
                            restoreToGallery(primShape);
                }

 

                // The base delete runs first; the queued connection removals execute afterwards,
                // and only if at least one connection was found.
                base.OnDeleteCommandExecutedOverride(sender, e);

                if (removeCommand.Commands.Count() > 0)
                {
                    ((UndoableDelegateCommand)removeCommand).Execute(null);
                }
            }

        }
        /// <summary>
        /// Matches by BlockID across every group i and shape x of GalleryItems; a match becomes
        /// visible again, with X and Y set to -1 and CustomText cleared.
        /// </summary>
        private void restoreToGallery(BlockShape item)
        {
            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
            {
                for (int x = 0; x < DiagramScreen.GalleryItems[i].Shapes.Count; x++)
                {
                    if (DiagramScreen.GalleryItems[i].Shapes[x].Shape.BlockID == item.BlockID)
                    {
                        DiagramScreen.GalleryItems[i].Shapes[x].Shape.Visibility = Visibility.Visible;
                       DiagramScreen.GalleryItems[i].Shapes[x].Shape.X = -1;
                       DiagramScreen.GalleryItems[i].Shapes[x].Shape.Y = -1;
                       DiagramScreen.GalleryItems[i].Shapes[x].Shape.CustomText = "";
                    }
                    // The toolbox gallery is fetched again on each inner pass and indexed with the
                    // same i and x, so it must have at least as many groups and shapes as
                    // GalleryItems. Matches there get their position and text reset, but their
                    // visibility is left unchanged.
                    var ToolGalry = DiagramScreen.ToolboxGallery.GetGalleryItems();
                    if (ToolGalry[i].Shapes[x].Shape.BlockID == item.BlockID)
                    {
                       ToolGalry[i].Shapes[x].Shape.X = -1;
                       ToolGalry[i].Shapes[x].Shape.Y = -1;
                       ToolGalry[i].Shapes[x].Shape.CustomText = "";
                    }
                  
                }
              
            }
              
        }
        #region Delete command implementation

        /// <summary>
        /// Builds the composite only when GraphSource implements IObservableGraphSource. For each
        /// connection of the shape it adds one command for the connection and one for its target
        /// shape, then a final command for the shape itself.
        /// </summary>
        private void DeleteShape(IShape shape)
        {
            CompositeCommand removeCommand = new CompositeCommand("Remove Shapes");
            IObservableGraphSource observableGraphSource = this.GraphSource as IObservableGraphSource;
            if (observableGraphSource != null)
            {
                IEnumerable<IConnection> connections = this.GetConnectionsForShape(shape);
                foreach (IConnection connection in connections)
                {
                    removeCommand.AddCommand(this.CreateRemoveConnectionCommand(connection, observableGraphSource));
                    removeCommand.AddCommand(this.CreateRemoveShapeCommand(connection.Target, observableGraphSource));
                }

                removeCommand.AddCommand(this.CreateRemoveShapeCommand(shape, observableGraphSource));
            }
        }

        private void DeleteSelectedShapes()
        {
            // Maps the selection to shape containers and drops items that have no IShape
            // container; ToList snapshots the selection first.
            IEnumerable<IShape> shapes = this.SelectedItems.ToList().Select(item => this.ContainerGenerator.ContainerFromItem(item) as IShape).Where(shape => shape != null);
            foreach (IShape shape in shapes)
            {
                this.DeleteShape(shape);
            }
        }

        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            // The data item is looked up once, when the command is created, so undo adds back the
            // same node that execute removed.
            object node = this.ContainerGenerator.ItemFromContainer(shape);
            return new UndoableDelegateCommand("Remove Shape", s => observableGraphSource.RemoveNode(node), s => observableGraphSource.AddNode(node));
        }

        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            // The link item is captured when the command is created, so undo re-adds the same link
            // that execute removed.
            var link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            var currentLink = link;
            return new UndoableDelegateCommand("Remove Connection", s => observableGraphSource.RemoveLink(link), s => observableGraphSource.AddLink(currentLink));
        }

        #endregion



        /// <summary>
        /// Registered in the constructor as the diagram's drop handler; only payloads carrying a
        /// DiagramDropInfo are processed.
        /// </summary>
        private void OnElementDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Drag DropInfo data
            object data = (e.Data as DataObject).GetData(typeof(DiagramDropInfo));
            if (data != null)
            {
                DiagramDropInfo info = (DiagramDropInfo)data;
                // Rebuilds the dropped items from the serialized Info string.
                IEnumerable<IDiagramItem> items = SerializationService.Default.DeserializeItems(info.Info, true);
                foreach (IDiagramItem item in items)
                {
                    if (item != null)
                    {
                    
                        BlockShape prim = item as BlockShape;
                        // Snaps down to the grid: X=37 becomes 37-7=30 and Y=21 becomes 21-5=16.
                        // Because the C# remainder keeps the sign, negative values move toward
                        // zero.
                        prim.X = prim.X - prim.X % 10;
                        prim.Y = prim.Y - prim.Y % 8;
                        // A gallery shape is collapsed when its first connector name equals the
                        // dropped block's first connector name; restoreToGallery later shows it
                        // again by BlockID. Shapes without connectors are skipped on both sides.
                        if(prim.Connectors.Count > 0)
                        {
                            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
                            {
                                for (int x = 0; x < DiagramScreen.GalleryItems[i].Shapes.Count; x++)
                                {
                                    if (DiagramScreen.GalleryItems[i].Shapes[x].Shape.Connectors.Count > 0)
                                    {
                                        if (prim.Connectors[0].Name == DiagramScreen.GalleryItems[i].Shapes[x].Shape.Connectors[0].Name)
                                        {
                                            DiagramScreen.GalleryItems[i].Shapes[x].Shape.Visibility = Visibility.Collapsed;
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
