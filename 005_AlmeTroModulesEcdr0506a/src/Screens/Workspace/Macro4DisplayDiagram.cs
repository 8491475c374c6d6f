/*
 * Binds a Telerik RadDiagram to the shared RadDiagramViewModel, which it resolves from the service
 * locator, and keeps the diagram and the view model's gallery in step. Dropping a serialized block
 * snaps it to a 10 by 8 grid and collapses the matching gallery entry. Deleting blocks makes their
 * gallery entries visible again. Deleting connections whose connector position starts with "A"
 * sets the input named by the rest of that position back to NotUsed. A routed event from the
 * settings pane supplies the presenter of the "TypeKey" editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlmeTro.Modules.Ecdr0506a;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.DragDrop;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    public class Macro4DisplayDiagram : RadDiagram
    {
        #region Fields

        /// <summary>
        /// Stays null until an editor registered for the "TypeKey" property raises the registration
        /// event.
        /// </summary>
        ContentPresenter _settingsContentPresenter;

        #endregion

        #region Constructors

        public Macro4DisplayDiagram()
        {
            // The handler is attached to the diagram itself, so every drop onto this control
            // passes through OnElementDragDropCompleted.
            DragDropManager.AddDropHandler(this, OnElementDragDropCompleted);

            // Both buffers are sized to zero, so the undo service keeps no history of the edits
            // made here.
            UndoRedoService.RedoBufferSize = 0;
            UndoRedoService.UndoBufferSize = 0;
            // Passing handledEventsToo lets registrations that an element lower in the tree
            // already marked handled still reach this diagram.
            AddHandler(SettingsPaneView.RegisterEditorEvent, new RadRoutedEventHandler(OnRegisterEditor), handledEventsToo: true);
        }

        #endregion

        #region Properties

        public ContentPresenter SettingsContentPresenter
        {
            get
            {
                return this._settingsContentPresenter;
            }
            private set
            {
                this._settingsContentPresenter = value;
            }
        }
        /// <summary>
        /// Each registering editor triggers this handler, and only a ContentPresenter whose editor
        /// property name is "TypeKey" is kept. A later match replaces the earlier one.
        /// </summary>
        private void OnRegisterEditor(object sender, RadRoutedEventArgs e)
        {
            ContentPresenter contentPresenter = e.OriginalSource as ContentPresenter;
            if (contentPresenter != null)
            {
                string editorPropertyName =
                          SettingsPaneView.GetEditorPropertyName(contentPresenter);
                if (editorPropertyName == "TypeKey")
                    this.SettingsContentPresenter = contentPresenter;
            }
        }

        /// <summary>
        /// Gets the RadDiagramViewModel instance overall the app.
        /// </summary>
        public RadDiagramViewModel DiagramScreen
        {
            get
            {
                // The instance is looked up again on every access, so each DiagramScreen reference
                // in the nested loops below performs a fresh service-locator call.
                return ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            }
        }

        #endregion

        #region RadDiagram Overrides

        protected override bool IsItemItsOwnConnectionContainerOverride(object item)
        {
            // Only RadDiagramConnection items act as their own containers. Any other connection
            // item gets the new container made in GetConnectionContainerForItemOverride.
            return item is RadDiagramConnection;
        }

        protected override IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new RadDiagramConnection();
        }

        protected override void OnCanExecuteDeleteCommandOverride(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete stays enabled whatever is selected. Which items may actually go is decided in
            // OnDeleteCommandExecutedOverride.
            e.CanExecute = true;
        }

        /// <summary>
        /// Chooses between two paths. If any selected MacroConnShape has AllowDelete false,
        /// e.Handled is set and items are removed by hand, leaving every MacroConnShape in place.
        /// Otherwise the base delete runs, and the connections attached to the selected shapes are
        /// then removed through a composite command.
        /// </summary>
        protected override void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            // One locked MacroConnShape is enough to switch the whole delete to the manual path
            // below.
            base.SelectedItems.Where(shp => shp is MacroConnShape).ForEach(shp =>
            {
                MacroConnShape mc = this.ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;
                if (!mc.AllowDelete)
                {
                    e.Handled = true;
                }
            });

            // A position such as "A12" passes the first-character check, and its remainder "12" is
            // parsed and cast to SPN. That input is then set to NotUsed. Empty positions are
            // skipped before Substring is called.
            base.SelectedItems.Where(con => con is RadDiagramConnection).ForEach(con =>
             {
                 IConnection connection = this.ContainerGenerator.ContainerFromItem(con) as IConnection;

                 if (connection.SourceConnectorPosition != "")
                 {
                     if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                     {
                         int i = int.Parse(connection.SourceConnectorPosition.Substring(1));
                         SPN spnNum = (SPN)i;
                         DiagramScreen.selectInput(spnNum, InputBlockSelect.NotUsed);
                     }
                 }

                 if (connection.TargetConnectorPosition != "")
                 {
                     if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                     {
                         int i = int.Parse(connection.TargetConnectorPosition.Substring(1));
                         SPN spnNum = (SPN)i;
                         DiagramScreen.selectInput((SPN)i, InputBlockSelect.NotUsed);
                     }
                 }
             });

            if (e.Handled)
            {
                // Collects the selected items together with the connections of every shape that is
                // not a MacroConnShape, so those connections are removed along with their shapes.
                // ToList snapshots each connection set before any removal starts.
                List<object> list = new List<object>();
                foreach (var item in SelectedItems)
                {
                    object node = item;
                    list.Add(node);
                    IShape shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null && !(node is MacroConnShape))
                    {
                        // Inputs on both ends of each attached connection are released the same
                        // way as for directly selected connections.
                        foreach (IConnection conn in this.GetConnectionsForShape(shape).ToList())
                        {
                            if (conn.SourceConnectorPosition != "")
                            {
                                if (conn.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    int i = int.Parse(conn.SourceConnectorPosition.Substring(1));
                                    SPN spnNum = (SPN)i;
                                    DiagramScreen.selectInput(spnNum, InputBlockSelect.NotUsed);
                                }
                            }

                            if (conn.TargetConnectorPosition != "")
                            {
                                if (conn.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    int i = int.Parse(conn.TargetConnectorPosition.Substring(1));
                                    SPN spnNum = (SPN)i;
                                    DiagramScreen.selectInput((SPN)i, InputBlockSelect.NotUsed);
                                }
                            }

                            list.Add(conn);
                        }
                    }
                }

                // MacroConnShapes are skipped here, so a locked shape stays on the diagram while
                // the rest of the selection is removed. A BlockShape is returned to the gallery
                // before it leaves Items.
                foreach (object item in list)
                {
                    object node = item;
                    if (!(node is MacroConnShape))
                    {
                        BlockShape bShape = node as BlockShape;
                        if (bShape != null)
                            restoreToGallery(bShape);
                        Items.Remove(node);
                    }
                }
            }
            else
            {
                // Groups one undoable removal per attached connection. Each removal's execute
                // action calls RemoveConnection and its undo action calls AddConnection on the
                // same connection.
                CompositeCommand command = new CompositeCommand("Remove Connections");
                foreach (var item in SelectedItems)
                {
                    object node = item;
                    IShape shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null)
                    {
                        foreach (IConnection connection in this.GetConnectionsForShape(shape).ToList())
                        {
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    int i = int.Parse(connection.SourceConnectorPosition.Substring(1));
                                    SPN spnNum = (SPN)i;
                                    DiagramScreen.selectInput(spnNum, InputBlockSelect.NotUsed);
                                }
                            }

                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    int i = int.Parse(connection.TargetConnectorPosition.Substring(1));
                                    SPN spnNum = (SPN)i;
                                    DiagramScreen.selectInput((SPN)i, InputBlockSelect.NotUsed);
                                }
                            }
                            // foreach declares a fresh variable on each iteration, so each
                            // delegate captures its own connection rather than the last one.
                            command.AddCommand(new UndoableDelegateCommand("Remove Connection", o => this.RemoveConnection(connection, false), o => this.AddConnection(connection, false)));
                        }
                    }
                    BlockShape bShape = node as BlockShape;
                    if (bShape != null)
                        restoreToGallery(bShape);
                }

                // The selected items are deleted by the base implementation first. The connections
                // queued above are removed only afterwards.
                base.OnDeleteCommandExecutedOverride(sender, e);

                // The command executes only if at least one connection was queued, so a selection
                // without connected shapes issues no connection removals.
                if (command.Commands.Count() > 0)
                    command.Execute(null);
            }
        }

        /// <summary>
        /// Finds gallery entries by BlockID and resets them: X and Y become -1 and CustomText
        /// becomes empty. Only the GalleryItems entry is made visible again. The toolbox collection
        /// gets its position and text reset but keeps its visibility.
        /// </summary>
        private void restoreToGallery(BlockShape item)
        {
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
                    // The toolbox galleries are indexed with the same i and j as GalleryItems, so
                    // both collections must have matching group and shape counts. The collection
                    // is fetched again on every inner iteration.
                    ObservableCollection<CustomGallery> galleries = DiagramScreen.ToolboxGallery.GetGalleryItems();
                    if (galleries[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        galleries[i].Shapes[j].Shape.X = -1;
                        galleries[i].Shapes[j].Shape.Y = -1;
                        galleries[i].Shapes[j].Shape.CustomText = "";
                    }
                }
            }
        }


        /// <summary>
        /// Builds one composite command covering three removals: each connection of the shape, that
        /// connection's target shape, and finally the shape itself. Nothing is built when
        /// GraphSource does not implement IObservableGraphSource.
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
                    // The connection's target is queued too, so a shape connected from this one is
                    // removed with it.
                    command.AddCommand(this.CreateRemoveShapeCommand(connection.Target, observableGraphSource));
                }

                command.AddCommand(this.CreateRemoveShapeCommand(shape, observableGraphSource));
            }
        }

        private void DeleteSelectedShapes()
        {
            // SelectedItems is copied with ToList, and only items whose container is an IShape are
            // passed on, one shape at a time.
            foreach (var selectedShape in from item in SelectedItems.ToList() let shape = this.ContainerGenerator.ContainerFromItem(item) as IShape where shape != null select shape)
            {
                this.DeleteShape(selectedShape);
            }
        }
        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            // The data item is resolved from the container at creation time, so the undo action
            // re-adds that same node to the graph source.
            object node = this.ContainerGenerator.ItemFromContainer(shape);
            return new UndoableDelegateCommand("Remove Shape", s => observableGraphSource.RemoveNode(node),
                s => observableGraphSource.AddNode(node));
        }

        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            // The link is resolved once, and both the remove and add delegates refer to that same
            // ILink instance.
            ILink link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            ILink currentLink = link;
            return new UndoableDelegateCommand("Remove Connection", s => observableGraphSource.RemoveLink(link), s => observableGraphSource.AddLink(currentLink));
        }
        #endregion

        #region DragDrop Completed

        /// <summary>
        /// Reads the DiagramDropInfo carried by the drag data and deserializes the dropped items
        /// from its Info string. Drops without that payload are ignored.
        /// </summary>
        private void OnElementDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            DiagramDropInfo diagramDropInfo = (e.Data as DataObject).GetData(typeof(DiagramDropInfo)) as DiagramDropInfo;
            if (diagramDropInfo != null)
            {
                IEnumerable<IDiagramItem> items = Telerik.Windows.Diagrams.Core.SerializationService.Default.DeserializeItems(diagramDropInfo.Info, true);
                foreach (var item in items)
                {
                    if (item != null)
                    {
                        // discard the tolerance in coordinates
                        BlockShape bi = item as BlockShape;
                        // Snaps the block to a 10 by 8 grid. For example, X = 127 gives 127 - 7 =
                        // 120 and Y = 43 gives 43 - 3 = 40. Because C# remainder keeps the sign, a
                        // negative X of -13 becomes -13 - (-3) = -10, which rounds toward zero.
                        bi.X = bi.X - (bi.X % 10);
                        bi.Y = bi.Y - (bi.Y % 8);

                        // Only blocks that have connectors take part in the gallery lookup,
                        // because the match below compares first connectors.
                        if (bi.Connectors.Count > 0)
                        {
                            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
                            {
                                for (int j = 0; j < DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                                {
                                    if (DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors.Count > 0)
                                    {
                                        // A gallery entry matches when its first connector's name
                                        // equals the dropped item's first connector name. The
                                        // entry is then collapsed, and restoreToGallery makes it
                                        // visible again when the block is deleted.
                                        if (((RadDiagramShapeBase)item).Connectors[0].Name == DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors[0].Name)
                                        {
                                            DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
