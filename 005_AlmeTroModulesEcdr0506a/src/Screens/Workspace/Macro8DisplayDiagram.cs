/*
 * Extends the Telerik diagram so that dropping and deleting shapes keeps a block gallery and a set
 * of input assignments in step with what is on the canvas. Dropping a block snaps it to a 10 by 8
 * grid and collapses the matching gallery entries. Deleting returns BlockShapes to the gallery.
 * For each affected connection end whose connector position starts with "A", it marks the numbered
 * input NotUsed through the view model resolved from the service locator. Deletion takes one of
 * two paths, depending on whether a selected MacroConnShape forbids deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.DragDrop;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{

    public class Macro8DisplayDiagram : RadDiagram
    {
        /// <summary>
        /// Holds the editor presenter registered for the TypeKey property; it stays null until that
        /// editor raises the registration event.
        /// </summary>
        private ContentPresenter settingsContentPresenter;

        public ContentPresenter SettingsContentPresenter
        {
            get { return settingsContentPresenter; }
            private set { settingsContentPresenter = value; }
        }

        public Macro8DisplayDiagram()
        {
            DragDropManager.AddDropHandler(this, OnElementDragDropCompleted);
            // Both buffers are set to zero, so the diagram keeps no undo or redo history.
            UndoRedoService.RedoBufferSize = 0;
            UndoRedoService.UndoBufferSize = 0;
            // The final true makes the handler run even when an inner element has already marked
            // the event handled.
            AddHandler(SettingsPaneView.RegisterEditorEvent, new RadRoutedEventHandler(this.OnRegisterEditor),
                true);
        }

        void OnRegisterEditor(object sender, RadRoutedEventArgs e)
        {
            ContentPresenter presenter = e.OriginalSource as ContentPresenter;
            if (presenter != null)
            {
                // Only the TypeKey editor is kept, and a later registration of it replaces the
                // earlier presenter.
                if (SettingsPaneView.GetEditorPropertyName(presenter) == "TypeKey")
                    this.SettingsContentPresenter = presenter;
            }
        }

        /// <summary>
        /// Resolved anew from the service locator on every access, so each use inside the loops
        /// below performs its own lookup.
        /// </summary>
        public RadDiagramViewModel DiagramScreen
        {
            get
            {
                return (RadDiagramViewModel)Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            }
        }

        /// <summary>
        /// Items that already are RadDiagramConnection serve as their own containers; any other
        /// item gets a fresh RadDiagramConnection from the next override.
        /// </summary>
        protected override bool IsItemItsOwnConnectionContainerOverride(object item)
        {
            return item is RadDiagramConnection;
        }
        protected override IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new RadDiagramConnection();
        }

        protected override void OnCanExecuteDeleteCommandOverride(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is always enabled; whether anything is removed, and how, is decided in the
            // execute override.
            e.CanExecute = true;
        }

        protected override void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            // First pass: a selected MacroConnShape whose container has AllowDelete false sets
            // e.Handled, which later picks the manual branch instead of the base delete.
            this.SelectedItems.Where(shp => shp is MacroConnShape).ForEach(shp =>
            {
                MacroConnShape item = this.ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;

                if (!item.AllowDelete)
                {
                    e.Handled = true;
                }
            });


            // Selected connections release the inputs at both ends. A position such as "A12"
            // starts with A, so the rest, 12, is parsed and cast to SPN and that input is set to
            // NotUsed. Positions not starting with A are left alone, and an empty position is
            // checked before Substring.
            this.SelectedItems.Where(con => con is RadDiagramConnection).ForEach(con =>
            {

                var rdc = (this.ContainerGenerator.ContainerFromItem(con)) as IConnection;

                if (rdc.SourceConnectorPosition != "")
                {
                    if (rdc.SourceConnectorPosition.Substring(0, 1) == "A")
                    {
                        SPN sp = (SPN)(int.Parse(rdc.SourceConnectorPosition.Substring(1)));
                        DiagramScreen.selectInput(sp, InputBlockSelect.NotUsed);
                    }
                }
                if (rdc.TargetConnectorPosition != "")
                {
                    if (rdc.TargetConnectorPosition.Substring(0, 1) == "A")
                    {
                        SPN sp = (SPN)(int.Parse(rdc.TargetConnectorPosition.Substring(1)));
                        DiagramScreen.selectInput(sp, InputBlockSelect.NotUsed);
                    }
                }
            });

            // Manual branch: the base delete is not called. Every selected item except
            // MacroConnShape is removed directly from Items, together with the connections
            // attached to those shapes, and their inputs are released the same way.
            if (e.Handled)
            {
                List<object> list = new List<object>();
                foreach (object item in this.SelectedItems)
                {
                    object data = item;
                    list.Add(data);
                    IShape shape = this.ContainerGenerator.ContainerFromItem(data) as IShape;
                    if (shape != null && (!(data is MacroConnShape)))
                    {

                        // ToList takes a snapshot of the connections before anything is removed
                        // from Items.
                        foreach (IConnection conn in this.GetConnectionsForShape(shape).ToList())
                        {
                            if (conn.SourceConnectorPosition != "")
                            {
                                if (conn.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN sp = (SPN)(int.Parse(conn.SourceConnectorPosition.Substring(1)));
                                    DiagramScreen.selectInput(sp, InputBlockSelect.NotUsed);
                                }
                            }
                            if (conn.TargetConnectorPosition != "")
                            {
                                if (conn.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN sp = (SPN)(int.Parse(conn.TargetConnectorPosition.Substring(1)));
                                    DiagramScreen.selectInput(sp, InputBlockSelect.NotUsed);
                                }
                            }

                            list.Add(conn);
                        }
                    }
                }
                // Removal starts only after all connections have been gathered; a BlockShape is
                // returned to the gallery before it leaves the diagram.
                foreach (object item in list)
                {
                    object data = item;
                    if (!(data is MacroConnShape))
                    {

                        BlockShape bdata = data as BlockShape;
                        if (bdata != null)
                            restoreToGallery(bdata);

                        this.Items.Remove(data);
                    }
                }
            }
            else
            {
                // Normal branch: the removals for the connections of the selected shapes are
                // gathered into one composite command, to run after the base delete.
                CompositeCommand command = new CompositeCommand("Remove Connections", null, null, null);
                foreach (object item in this.SelectedItems)
                {
                    object data = item;
                    IShape shape = this.ContainerGenerator.ContainerFromItem(data) as IShape;
                    if (shape != null)
                    {
                        foreach (IConnection connection in this.GetConnectionsForShape(shape).ToList<IConnection>())
                        {
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN sp = (SPN)(int.Parse(connection.SourceConnectorPosition.Substring(1)));
                                    DiagramScreen.selectInput(sp, InputBlockSelect.NotUsed);
                                }
                            }
                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN sp = (SPN)(int.Parse(connection.TargetConnectorPosition.Substring(1)));
                                    DiagramScreen.selectInput(sp, InputBlockSelect.NotUsed);
                                }
                            }

                            IConnection currentConnection = connection;

                            Action<object> fromDelegate = delegate
                            {
                                this.RemoveConnection(currentConnection, false);
                            };

                            Action<object> toDelegate = delegate
                            {
                                this.AddConnection(currentConnection, false);
                            };

                            // fromDelegate removes the connection and toDelegate adds it back, so
                            // each removal has its counterpart inside the composite.
                            command.AddCommand(new UndoableDelegateCommand("Remove Connection", fromDelegate, toDelegate, null));

                        }
                    }
                    BlockShape bdata = data as BlockShape;
                    if (bdata != null)
                        restoreToGallery(bdata);

                }

                // The base delete removes the selected items first; the composite then removes the
                // connections captured earlier and is skipped when no selected shape had any.
                base.OnDeleteCommandExecutedOverride(sender, e);
                if (command.Commands.Count() > 0)
                {
                    command.Execute(null);
                }
            }
        }

        /// <summary>
        /// Returns a deleted block to the gallery: each gallery entry with the same BlockID is made
        /// visible again, its position is reset to -1,-1 and its custom text is cleared. The
        /// toolbox gallery is indexed with the same i and j, so both collections must line up item
        /// for item; only position and text are reset there.
        /// </summary>
        private void restoreToGallery(BlockShape item)
        {
            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
            {
                for (int j = 0; j < DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                {
                    if (DiagramScreen.GalleryItems[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = System.Windows.Visibility.Visible;
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.X = -1;
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.Y = -1;
                        DiagramScreen.GalleryItems[i].Shapes[j].Shape.CustomText = "";

                    }
                    var ani = DiagramScreen.ToolboxGallery.GetGalleryItems();
                    if (ani[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        ani[i].Shapes[j].Shape.X = -1;
                        ani[i].Shapes[j].Shape.Y = -1;
                        ani[i].Shapes[j].Shape.CustomText = "";
                    }
                }
            }
        }

        /// <summary>
        /// Builds a composite removal for the shape. For each attached connection it adds the link
        /// and the shape at that connection's target end, then the shape itself. Nothing is added
        /// when GraphSource is not an IObservableGraphSource.
        /// </summary>
        private void DeleteShape(IShape shape)
        {
            CompositeCommand command = new CompositeCommand("Remove Shapes", null, null, null);
            IObservableGraphSource source = this.GraphSource as IObservableGraphSource;
            if (source != null)
            {
                foreach (IConnection connection in this.GetConnectionsForShape(shape))
                {
                    command.AddCommand(CreateRemoveConnectionCommand(connection, source));
                    command.AddCommand(CreateRemoveShapeCommand(connection.Target, source));
                }
                command.AddCommand(CreateRemoveShapeCommand(shape, source));
            }
        }
        private void DeleteSelectedShapes()
        {
            // The selection is copied with ToList first, and items whose container is not a shape,
            // such as connections, are filtered out.
            foreach (IShape shape in from item in this.SelectedItems.ToList<object>()
                                     select this.ContainerGenerator.ContainerFromItem(item) as IShape into shape
                                     where shape != null
                                     select shape)
            {
                this.DeleteShape(shape);
            }
        }

        /// <summary>
        /// The node is looked up once when the command is built, so the to delegate adds back the
        /// same data item that the from delegate removed.
        /// </summary>
        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            object node = this.ContainerGenerator.ItemFromContainer(shape);

            Action<object> fromDelegate = delegate
            {
                observableGraphSource.RemoveNode(node);
            };

            Action<object> toDelegate = delegate
            {
                observableGraphSource.AddNode(node);
            };

            return new UndoableDelegateCommand("Remove Shape", fromDelegate, toDelegate, null);
        }

        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            // Resolves the data link behind the connection container; the from delegate removes it
            // from the graph source and the to delegate adds it back.
            ILink link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            ILink currentLink = link;

            Action<object> fromDelegate = delegate
            {
                observableGraphSource.RemoveLink(link);
            };

            Action<object> toDelegate = delegate
            {
                observableGraphSource.AddLink(currentLink);
            };

            return new UndoableDelegateCommand("Remove Connection", fromDelegate, toDelegate, null);
        }

        /// <summary>
        /// Handles drops whose payload carries a DiagramDropInfo; its serialized Info string is
        /// turned back into diagram items.
        /// </summary>
        private void OnElementDragDropCompleted(object sender, DragEventArgs e)
        {
            DiagramDropInfo dropInfo = (e.Data as System.Windows.DataObject).GetData(typeof(DiagramDropInfo)) as DiagramDropInfo;
            if (dropInfo != null)
            {
                BlockShape bs;
                var restoreItems = SerializationService.Default.DeserializeItems(dropInfo.Info, true);

                foreach (var restoreItem in restoreItems)
                {
                    if (restoreItem != null)
                    {
                        // Each non-null deserialized item is treated as a BlockShape.
                        bs = ((restoreItem as BlockShape));
                        // Snaps the position down to the grid: X to a multiple of 10, Y to a
                        // multiple of 8. For X = 137 and Y = 45 the remainders 7 and 5 give 130
                        // and 40; negative values move toward zero, because the remainder keeps
                        // the sign.
                        bs.X = bs.X - (bs.X % 10);
                        bs.Y = bs.Y - (bs.Y % 8);
                        // A gallery entry whose first connector name equals the dropped block's
                        // first connector name is collapsed, so a placed block stays hidden in the
                        // gallery until restoreToGallery shows it again.
                        if (bs.Connectors.Count > 0)
                        {
                            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
                            {
                                for (int j = 0; j < DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                                {
                                    if (DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors.Count>0)
                                        if (bs.Connectors[0].Name == DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors[0].Name)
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
