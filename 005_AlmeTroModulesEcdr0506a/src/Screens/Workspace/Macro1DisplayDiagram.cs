/*
 * Extends the Telerik diagram control so that deleting and dropping shapes stays in step with a
 * gallery of block shapes held by a RadDiagramViewModel, which is looked up from the service
 * locator. Dropping snaps each deserialized block to a 10 by 8 grid and hides the gallery entries
 * whose first connector name matches. Deleting a block makes its gallery entries visible again and
 * resets them. Deleting connections, whether selected or attached to selected shapes, marks the
 * numbered input behind each connector position starting with "A" as NotUsed. The settings pane's
 * TypeKey editor is captured through a routed event and exposed as SettingsContentPresenter.
 */
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.DragDrop;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// Class Macro1DisplayDiagram
    /// </summary>
    /// <seealso cref="Telerik.Windows.Controls.RadDiagram" />
    public class Macro1DisplayDiagram : RadDiagram
    {
        /// <summary>
        /// The _settings content presenter
        /// </summary>
        private ContentPresenter _settingsContentPresenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="Macro1DisplayDiagram"/> class.
        /// </summary>
        public Macro1DisplayDiagram()
            : base()
        {
            // The drop handler is registered on the diagram itself, so drops onto this diagram
            // reach OnElementDragDropCompleted.
            DragDropManager.AddDropHandler(this, OnElementDragDropCompleted);

            // With both buffers at zero, the diagram's undo service keeps no history entries.
            this.UndoRedoService.RedoBufferSize = 0;
            this.UndoRedoService.UndoBufferSize = 0;

            // Passing true as the last argument makes the handler run even for RegisterEditorEvent
            // instances already marked handled by inner elements.
            this.AddHandler(SettingsPaneView.RegisterEditorEvent, new Telerik.Windows.RadRoutedEventHandler(this.OnRegisterEditor), true);
        }

        /// <summary>
        /// Gets or sets the settings content presenter.
        /// </summary>
        /// <value>The settings content presenter.</value>
        public ContentPresenter SettingsContentPresenter
        {
            get
            {
                return this._settingsContentPresenter;
            }

            /// <summary>
            /// Sets the settings content presenter.
            /// </summary>
            /// <param name="value">The value.</param>
            private set
            {
                // The setter is private and is only called from OnRegisterEditor, so the value
                // stays null until a settings pane registers its TypeKey editor.
                this._settingsContentPresenter = value;
            }
        }

        /// <summary>
        /// Called when [register editor].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Telerik.Windows.RadRoutedEventArgs"/> instance containing the event data.</param>
        private void OnRegisterEditor(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Only events raised from a ContentPresenter are considered; other sources are
            // ignored.
            ContentPresenter content = e.OriginalSource as ContentPresenter;
            if (content != null)
            {
                // Of the editors the settings pane registers, only the one bound to TypeKey is
                // kept, and a later TypeKey registration replaces the earlier one.
                if (SettingsPaneView.GetEditorPropertyName(content) == "TypeKey")
                    this.SettingsContentPresenter = content;
            }
        }

        /// <summary>
        /// Gets the diagram screen.
        /// </summary>
        /// <value>The diagram screen.</value>
        public RadDiagramViewModel DiagramScreen
        {
            get
            {
                // A new lookup runs on every access, so each use inside the gallery loops below
                // repeats the service locator call.
                return ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            }
        }

        /// <summary>
        /// Determines whether [is item its own connection container override] [the specified item].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>true</c> if [is item its own connection container override] [the specified item]; otherwise, <c>false</c>.</returns>
        protected override bool IsItemItsOwnConnectionContainerOverride(object item)
        {
            // Connection items that are already RadDiagramConnection instances serve as their own
            // containers; any other connection item gets one from
            // GetConnectionContainerForItemOverride.
            return (item is RadDiagramConnection);
        }

        /// <summary>
        /// Gets the connection container for item override.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>IConnection.</returns>
        protected override IConnection GetConnectionContainerForItemOverride(object item)
        {
            // Each call yields a fresh default connection container.
            return new RadDiagramConnection();
        }

          /// <summary>
        /// Called when [can execute delete command override].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.
        /// </param>
        protected override void OnCanExecuteDeleteCommandOverride(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled whatever is selected; protection of individual items is decided in
            // OnDeleteCommandExecutedOverride.
            e.CanExecute = true;
        }

        /// <summary>
        /// Called when [delete command executed override].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        protected override void OnDeleteCommandExecutedOverride(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // First pass: if any selected MacroConnShape has AllowDelete false, e.Handled is set.
            // This switches the method to the manual branch below, which keeps MacroConnShape
            // items and skips the base delete.
            this.SelectedItems
                .Where(shp => shp is MacroConnShape)
                .ForEach(shp =>
                {
                    // One protected item is enough to set Handled for the whole selection.
                    var macroConnShape = this.ContainerGenerator.ContainerFromItem(shp) as MacroConnShape;
                    if (!macroConnShape.AllowDelete)
                    {
                        e.Handled = true;
                    }
                });

            // Second pass: each selected connection releases the inputs behind its A-prefixed
            // endpoints, whichever branch runs later.
            this.SelectedItems
                .Where(con => con is RadDiagramConnection)
                .ForEach(con =>
                {
                    IConnection connection = this.ContainerGenerator.ContainerFromItem(con) as IConnection;
                    string SourceConnectorPosition = "";
                    string TargetConnectorPosition = "";

                    // Empty positions are skipped before Substring, which would throw on an empty
                    // string.
                    if (connection.SourceConnectorPosition != "")
                    {
                        // A position such as "A12" is split into its prefix and its digits; the
                        // digits parse to 12, are cast to SPN, and that input is set to NotUsed in
                        // the view model. Positions without the A prefix are left alone, and a
                        // non-numeric remainder makes int.Parse throw.
                        if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                        {
                            SourceConnectorPosition = connection.SourceConnectorPosition.Substring(1);
                            SPN evtNo = (SPN)int.Parse(SourceConnectorPosition);
                            DiagramScreen.selectInput(evtNo, InputBlockSelect.NotUsed);
                        }
                    }
                    // The target end is handled the same way, so a connection between two A
                    // connectors frees both inputs.
                    if (connection.TargetConnectorPosition != "")
                    {
                        if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                        {
                            TargetConnectorPosition = connection.TargetConnectorPosition.Substring(1);
                            SPN evtNo = (SPN)int.Parse(TargetConnectorPosition);
                            DiagramScreen.selectInput(evtNo, InputBlockSelect.NotUsed);
                        }
                    }
                });

            // Manual branch, taken only when a protected MacroConnShape is selected.
            if (e.Handled)
            {
                // Holds every selected item plus the connections of selected shapes. It is filled
                // before any removal, so the selection is not changed while it is being
                // enumerated.
                var itemTypesToDelete = new List<object>();

                foreach (var item in this.SelectedItems)
                {
                    object node = item;

                    itemTypesToDelete.Add(node);

                    // Connections attached to each selected shape that is not a MacroConnShape are
                    // gathered too, so they are removed along with the shape, and their A inputs
                    // are released the same way.
                    IShape shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null && !(node is MacroConnShape))
                    {
                        var connsList = this.GetConnectionsForShape(shape).ToList();
                        foreach (var conn in connsList)
                        {
                            string SourceConnectorPosition = "";
                            string TargetConnectorPosition = "";

                            if (conn.SourceConnectorPosition != "")
                            {
                                if (conn.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SourceConnectorPosition = conn.SourceConnectorPosition.Substring(1);
                                    SPN evtNo = (SPN)int.Parse(SourceConnectorPosition);
                                    DiagramScreen.selectInput(evtNo, InputBlockSelect.NotUsed);
                                }
                            }
                            if (conn.TargetConnectorPosition != "")
                            {
                                if (conn.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    TargetConnectorPosition = conn.TargetConnectorPosition.Substring(1);
                                    SPN evtNo = (SPN)int.Parse(TargetConnectorPosition);
                                    DiagramScreen.selectInput(evtNo, InputBlockSelect.NotUsed);
                                }
                            }

                            itemTypesToDelete.Add(conn);
                        }
                    }
                }

                // MacroConnShape items are skipped here, so they stay on the diagram. Every other
                // item is removed from Items directly, and a BlockShape is first handed back to
                // the gallery.
                foreach (var item in itemTypesToDelete)
                {
                    var node = item;
                    if (!(node is MacroConnShape))
                    {
                        BlockShape item1 = node as BlockShape;
                        if (item1 != null)
                            restoreToGallery(item1);

                        this.Items.Remove(node);
                    }
                }
            }
            else
            {
                // Normal branch: connection removals are collected as undoable commands while
                // inputs are released and BlockShapes are restored, and then the base delete
                // removes the selection.
                var removeCommand = new CompositeCommand("Remove Connections", null, null, null);

                foreach (var item in this.SelectedItems)
                {
                    object node = item;

                    IShape shape = this.ContainerGenerator.ContainerFromItem(node) as IShape;
                    if (shape != null)
                    {
                        foreach (var connection in this.GetConnectionsForShape(shape).ToList())
                        {
                            string SourceConnectorPosition = "";
                            string TargetConnectorPosition = "";

                            if (connection.SourceConnectorPosition != "")
                            {
                                if (connection.SourceConnectorPosition.Substring(0, 1) == "A")
                                {
                                    SourceConnectorPosition = connection.SourceConnectorPosition.Substring(1);
                                    SPN evtNo = (SPN)int.Parse(SourceConnectorPosition);
                                    DiagramScreen.selectInput(evtNo, InputBlockSelect.NotUsed);
                                }
                            }
                            if (connection.TargetConnectorPosition != "")
                            {
                                if (connection.TargetConnectorPosition.Substring(0, 1) == "A")
                                {
                                    TargetConnectorPosition = connection.TargetConnectorPosition.Substring(1);
                                    SPN evtNo = (SPN)int.Parse(TargetConnectorPosition);
                                    DiagramScreen.selectInput(evtNo, InputBlockSelect.NotUsed);
                                }
                            }

                            // The do action removes the connection and the undo action adds it
                            // back. In a foreach each iteration gets a fresh connection variable,
                            // so each command's lambdas refer to their own connection.
                            removeCommand.AddCommand(new UndoableDelegateCommand("Remove Connection", (s) => this.RemoveConnection(connection), (s) => this.AddConnection(connection), null));
                        }
                    }

                    BlockShape item1 = node as BlockShape;
                    if (item1 != null)
                        restoreToGallery(item1);
                }
                // The base delete runs only after the gallery restore and input release above.
                base.OnDeleteCommandExecutedOverride(sender, e);

                // The collected removals are attempted only when at least one connection was
                // found.
                if (removeCommand.Commands.Count() > 0)
                {
                    (removeCommand as UndoableDelegateCommand).Execute(null);
                }
            }
        }

        /// <summary>
        /// Restores to gallery.
        /// </summary>
        /// <param name="item">The item.</param>
        private void restoreToGallery(BlockShape item)
        {
            // Scans every category i and shape j of the view model's gallery for entries with the
            // deleted block's BlockID. A match is made visible again and reset to X and Y of -1
            // with empty CustomText.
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

                    // The toolbox gallery is indexed with the same i and j, so it needs at least
                    // as many categories, and shapes per category, as GalleryItems. Its matching
                    // entry is reset the same way, but its visibility is left unchanged. The
                    // collection is fetched anew on each inner iteration.
                    System.Collections.ObjectModel.ObservableCollection<CustomGallery> x = DiagramScreen.ToolboxGallery.GetGalleryItems();
                    if (x[i].Shapes[j].Shape.BlockID == item.BlockID)
                    {
                        x[i].Shapes[j].Shape.X = -1;
                        x[i].Shapes[j].Shape.Y = -1;
                        x[i].Shapes[j].Shape.CustomText = "";
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the shape.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void DeleteShape(IShape shape)
        {
            // Builds one composite command. For each connection of the shape it adds the
            // connection's removal and the removal of the shape at its target end, then adds the
            // removal of the shape itself. Nothing is added when GraphSource is not an
            // IObservableGraphSource.
            var removeCommand = new CompositeCommand("Remove Shapes", null, null, null);
            var graphSource = (this.GraphSource as IObservableGraphSource);
            if (graphSource != null)
            {
                foreach (var connection in this.GetConnectionsForShape(shape))
                {
                    removeCommand.AddCommand(this.CreateRemoveConnectionCommand(connection, graphSource));
                    removeCommand.AddCommand(this.CreateRemoveShapeCommand(connection.Target, graphSource));
                }
                removeCommand.AddCommand(this.CreateRemoveShapeCommand(shape, graphSource));
            }
        }

        /// <summary>
        /// Deletes the selected shapes.
        /// </summary>
        private void DeleteSelectedShapes()
        {
            // The selection is copied with ToList first, and items whose container is not an
            // IShape are filtered out before DeleteShape.
            foreach (IShape shape in this.SelectedItems.ToList().Select(item => this.ContainerGenerator.ContainerFromItem(item) as IShape).Where(shape => shape != null))
                this.DeleteShape(shape);
        }

        /// <summary>
        /// Creates the remove shape command.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="observableGraphSource">The observable graph source.</param>
        /// <returns>UndoableDelegateCommand.</returns>
        private UndoableDelegateCommand CreateRemoveShapeCommand(IShape shape, IObservableGraphSource observableGraphSource)
        {
            // The data item behind the container is captured, so removing and re-adding works on
            // the graph source's node rather than on the visual shape.
            var node = this.ContainerGenerator.ItemFromContainer(shape);
            return new UndoableDelegateCommand("Remove Shape", (s) => observableGraphSource.RemoveNode(node), (s) => observableGraphSource.AddNode(node), null);
        }

        /// <summary>
        /// Creates the remove connection command.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="observableGraphSource">The observable graph source.</param>
        /// <returns>UndoableDelegateCommand.</returns>
        private UndoableDelegateCommand CreateRemoveConnectionCommand(IContainerChild connection, IObservableGraphSource observableGraphSource)
        {
            // link and currentLink hold the same reference; the do action removes it from the
            // graph source and the undo action adds it back.
            var link = this.ContainerGenerator.ItemFromContainer(connection) as ILink;
            var currentLink = link;
            return new UndoableDelegateCommand("Remove Connection", (s) => observableGraphSource.RemoveLink(link), (s) => observableGraphSource.AddLink(currentLink), null);
        }

        /// <summary>
        /// Called when [element drag drop completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Telerik.Windows.DragDrop.DragEventArgs"/> instance containing the event data.</param>
        private void OnElementDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {

            // The drop payload is read as DiagramDropInfo; a drop carrying anything else leaves
            // myObject null and is ignored.
            Telerik.Windows.Controls.Diagrams.DiagramDropInfo myObject = (e.Data as DataObject).GetData(typeof(DiagramDropInfo)) as DiagramDropInfo;
            if (myObject != null)
            {
                // Each serialized item in the drop info is deserialized and treated as a
                // BlockShape.
                foreach (var info in SerializationService.Default.DeserializeItems(myObject.Info, true))
                {
                    if (info != null)
                    {
                        BlockShape item = info as BlockShape;

                        // Snaps the position down to a 10 by 8 grid: X 137 becomes 130 and Y 45
                        // becomes 40. Because the C# remainder keeps the sign of the dividend, a
                        // negative value moves toward zero, so X -7 becomes 0.
                        item.X = item.X - (item.X % 10);
                        item.Y = item.Y - (item.Y % 8);

                        // A shape without connectors skips the gallery update.
                        if (item.Connectors.Count > 0)
                        {
                            for (int i = 0; i < DiagramScreen.GalleryItems.Count; i++)
                            {
                                for (int j = 0; j < DiagramScreen.GalleryItems[i].Shapes.Count; j++)
                                {
                                    if (DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors.Count > 0)
                                    {
                                        // Gallery entries are matched by the name of their first
                                        // connector, not by BlockID as restoreToGallery does.
                                        // Every match is hidden and stays hidden until
                                        // restoreToGallery makes it visible again.
                                        if (item.Connectors[0].Name == DiagramScreen.GalleryItems[i].Shapes[j].Shape.Connectors[0].Name)
                                        {
                                            DiagramScreen.GalleryItems[i].Shapes[j].Shape.Visibility = System.Windows.Visibility.Hidden;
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
