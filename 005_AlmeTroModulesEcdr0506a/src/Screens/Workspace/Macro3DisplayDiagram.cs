/*
 * Extends a Telerik RadDiagram with custom delete and drop behaviour for macro blocks and their
 * connections. Deleting a connection whose connector position reads "A" plus a number tells the
 * view model that the matching input is NotUsed, and deleting a BlockShape makes its gallery entry
 * visible again. Dropping a serialized block snaps it to a 10 by 8 grid and hides gallery entries
 * with the same first connector name, so drop and delete act as a pair on gallery visibility. All
 * gallery and input state is reached through the view model that the DiagramScreen property
 * resolves.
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
using Microsoft.Practices.ServiceLocation;


namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace 
{
    public class Macro3DisplayDiagram : RadDiagram
    {
        /// <summary>
        /// Holds the most recent settings-pane editor registered with the property name "TypeKey";
        /// a later registration with that name replaces it.
        /// </summary>
        private ContentPresenter settingsContentPresenter;

        public Macro3DisplayDiagram()
        {

            // Drops from the toolbox arrive here; see OnElementDragDropCompleted for snapping and
            // gallery hiding.
            DragDropManager.AddDropHandler(this, OnElementDragDropCompleted);
            // The delete path below runs its composite commands directly through Execute rather
            // than through this undo service.
            this.UndoRedoService.RedoBufferSize = 0;
            this.UndoRedoService.UndoBufferSize = 0;
            // Passing true as the last argument means the handler still runs when an inner element
            // has already marked the routed event handled.
            this.AddHandler(SettingsPaneView.RegisterEditorEvent, new RadRoutedEventHandler(this.OnRegisterEditor), true);
        }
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
        private void OnRegisterEditor(object sender, RadRoutedEventArgs e)
        {
            // Events raised by anything other than a ContentPresenter are ignored.
            ContentPresenter contentPresenter = e.OriginalSource as ContentPresenter;
            if (contentPresenter != null)
            {
                if ((string)contentPresenter.GetValue(SettingsPaneView.EditorPropertyNameProperty) == "TypeKey")
                {
                    this.SettingsContentPresenter = contentPresenter;
                }
            }
        }

        /// <summary>
        /// Resolved from the service locator on every access; whether calls share one instance
        /// depends on how the container registered the type.
        /// </summary>
        public RadDiagramViewModel DiagramScreen
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            }
        }

        /// <summary>
        /// Connection items supply their own container; any other connection item gets the fresh
        /// RadDiagramConnection created below.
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
            // Delete is always enabled; whether items are really removed is decided in
            // OnDeleteCommandExecutedOverride.
            e.CanExecute = true;
        }

        /// <summary>
        /// e.Handled works as a flag here: the first pass sets it when a locked MacroConnShape is
        /// selected, and that choice picks one of two removal branches below.
        /// </summary>
        protected override void OnDeleteCommandExecutedOverride(object sender, ExecutedRoutedEventArgs e)
        {
            // A single selected MacroConnShape with AllowDelete false is enough to switch the
            // whole delete to the manual branch.
            this.SelectedItems.Where(shp => shp is MacroConnShape).ForEach(shp => {
                MacroConnShape task = this.ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;
                if (!task.AllowDelete)
                {
                    e.Handled = true;
                }
            });

            // Connector positions are read as a letter followed by a number; for example "A12"
            // yields SPN value 12, and that input is set to NotUsed. Empty positions and other
            // letters are skipped.
            this.SelectedItems.Where(con => con is RadDiagramConnection).ForEach(con =>
            {
                IConnection connection = this.ContainerGenerator.ContainerFromItem(con) as IConnection;
                if (connection.SourceConnectorPosition != "")
                {
                    if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                    {
                        SPN start = (SPN)int.Parse(connection.SourceConnectorPosition.Substring(1));
                        DiagramScreen.selectInput(start, InputBlockSelect.NotUsed);
                    }
                }
                if (connection.TargetConnectorPosition != "")
                {
                    if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                    {
                        SPN start = (SPN)int.Parse(connection.TargetConnectorPosition.Substring(1));
                        DiagramScreen.selectInput(start, InputBlockSelect.NotUsed);
                    }
                }
            });

            // Manual branch: the base delete is not called, and MacroConnShape items are never
            // removed here, so a locked connector shape stays on the diagram while everything else
            // selected is deleted.
            if (e.Handled)
            {
                List<object> list = new List<object>();
                foreach (object current in base.SelectedItems)
                {
                    object obj = current;
                    list.Add(obj);
                    IShape shape = this.ContainerGenerator.ContainerFromItem(obj) as IShape;
                    if (shape != null)
                    {
                        if (!(obj is MacroConnShape))
                        {
                            // The connection list is copied with ToList before any removal, so the
                            // loop does not walk a collection that shrinks under it.
                            foreach (IConnection item in this.GetConnectionsForShape(shape).ToList())
                            {
                                if (item.SourceConnectorPosition != "")
                                {
                                    if (item.SourceConnectorPosition.Substring(0, 1) == "A")
                                    {
                                        SPN start = (SPN)int.Parse(item.SourceConnectorPosition.Substring(1));
                                        DiagramScreen.selectInput(start, InputBlockSelect.NotUsed);
                                    }
                                }
                                if (item.TargetConnectorPosition != "")
                                {
                                    if (item.TargetConnectorPosition.Substring(0, 1) == "A")
                                    {
                                        SPN start = (SPN)int.Parse(item.TargetConnectorPosition.Substring(1));
                                        DiagramScreen.selectInput(start, InputBlockSelect.NotUsed);
                                    }
                                }
                                // Connections of the deleted shapes join the removal list even if
                                // they were not selected themselves.
                                list.Add(item);
                            }
                        }
                    }
                }

                foreach (object item2 in list)
                {
                    object obj2 = item2;
                    if (!(obj2 is MacroConnShape))
                    {
                        // A block is sent back to the gallery before its item leaves the diagram.
                        BlockShape item1 = obj2 as BlockShape;
                        if (item1 != null)
                        {
                            this.restoreToGallery(item1);
                        }
                        base.Items.Remove(obj2);
                    }
                }

            }
            else
            {
                // Normal branch: connections of every selected shape, including MacroConnShape
                // items, are gathered into one composite that runs after the base delete.
                CompositeCommand compositeCommand = new CompositeCommand("Remove Connections", null, null, null);
                foreach (object current2 in base.SelectedItems)
                {
                    object obj2 = current2;
                    IShape shape = this.ContainerGenerator.ContainerFromItem(obj2) as IShape;
                    if (shape != null)
                    {
                        foreach (IConnection connection in this.GetConnectionsForShape(shape).ToList())
                        {
                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN start = (SPN)int.Parse(connection.SourceConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(start, InputBlockSelect.NotUsed);
                                }
                            }
                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SPN start = (SPN)int.Parse(connection.TargetConnectorPosition.Substring(1));
                                    DiagramScreen.selectInput(start, InputBlockSelect.NotUsed);
                                }
                            }
                            // Each foreach iteration captures its own connection variable, so
                            // every delegate removes, or on undo re-adds, its own connection.
                            compositeCommand.AddCommand(new UndoableDelegateCommand("Remove Connection", delegate(object o)
                            {
                                this.RemoveConnection(connection, false);
                            }, delegate(object o)
                            {
                                this.AddConnection(connection, false);
                            }, null));
                        }
                    }
                    BlockShape item = obj2 as BlockShape;
                    if (item != null)
                    {
                        this.restoreToGallery(item);
                    }
                }
                base.OnDeleteCommandExecutedOverride(sender, e);
                // An empty composite is not executed; this happens when no selected shape had
                // connections.
                if (compositeCommand.Commands.Count() > 0)
                {
                    compositeCommand.Execute(null);
                }
            }
        }
        /// <summary>
        /// Looks through every gallery group and shape for the deleted block's BlockID; a match
        /// becomes visible again, gets its position reset to -1,-1 and has its text cleared.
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
                    // The toolbox gallery is indexed with the same i and j, so it must have at
                    // least as many groups and shapes as DiagramScreen.GalleryItems; a match there
                    // only has its position and text reset, and its visibility is left as it is.
                    var temp = DiagramScreen.ToolboxGallery.GetGalleryItems();
                    if (temp[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        temp[i].Shapes[j].Shape.X = -1;
                        temp[i].Shapes[j].Shape.Y = -1;
                        temp[i].Shapes[j].Shape.CustomText = "";
                    }
                }
            } 
        }
        #region Delete
        /// <summary>
        /// Builds a composite that, for each connection of the shape, removes the connection and
        /// its target shape, then removes the shape itself; nothing is added unless GraphSource
        /// implements IObservableGraphSource.
        /// </summary>
        private void DeleteShape(IShape shape)
        {
            CompositeCommand compositeCommand = new CompositeCommand("Remove Shapes", null, null, null);
            IObservableGraphSource observableGraphSource = (base.GraphSource as IObservableGraphSource);
            if (observableGraphSource != null)
            {
                foreach (IConnection current in this.GetConnectionsForShape(shape))
                {
                    compositeCommand.AddCommand(this.CreateRemoveConnectionCommand(current, observableGraphSource));
                    compositeCommand.AddCommand(this.CreateRemoveShapeCommand(current.Target, observableGraphSource));
                }
                compositeCommand.AddCommand(this.CreateRemoveShapeCommand(shape, observableGraphSource));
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

        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            // The data item is resolved once, here, so the remove and undo delegates act on the
            // graph source's node rather than on the visual container.
            object node = ((IContainerGenerator)base.ContainerGenerator).ItemFromContainer(shape);
            return new UndoableDelegateCommand("Remove Shape", delegate(object s)
            {
                observableGraphSource.RemoveNode(node);
            }, delegate(object s)
            {
                observableGraphSource.AddNode(node);
            }, null);
        }

        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            // The as cast yields null when the container's item is not an ILink.
            ILink link = ((IContainerGenerator)base.ContainerGenerator).ItemFromContainer(connection) as ILink;
            ILink currentLink = link;
            return new UndoableDelegateCommand("Remove Connection", delegate(object s)
            {
                observableGraphSource.RemoveLink(link);
            }, delegate(object s)
            {
                observableGraphSource.AddLink(currentLink);
            }, null);
        }
        #endregion DragDrop
        private void OnElementDragDropCompleted(object sender, DragEventArgs e)
        {
            // Only drops that carry a DiagramDropInfo payload are handled; any other drag data is
            // ignored.
            object data = (e.Data as System.Windows.DataObject).GetData(typeof(DiagramDropInfo));
            if (data != null)
            {
                DiagramDropInfo diagramDropInfo = (DiagramDropInfo)data;
                IEnumerable<IDiagramItem> enumerable = SerializationService.Default.DeserializeItems(diagramDropInfo.Info, true);
                foreach (IDiagramItem current in enumerable)
                {
                    if (current != null)
                    {
                        BlockShape t = current as BlockShape;
                        // Coordinates snap down to multiples of 10 horizontally and 8 vertically;
                        // for example X 137 becomes 130 and Y 45 becomes 40. The % operator keeps
                        // the sign, so a negative X of -13 becomes -10, toward zero.
                        t.X = t.X - t.X % 10;
                        t.Y = t.Y - t.Y % 8;

                        // Gallery entries are matched by the name of their first connector, and
                        // each match is collapsed; restoreToGallery shows them again, matching by
                        // BlockID, when the block is deleted.
                        if (t.Connectors.Count > 0)
                        {
                            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
                            {
                                for (int j = 0; j < DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                                {
                                    if (DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors.Count > 0)
                                    {
                                        if (t.Connectors[0].Name == DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors[0].Name)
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
