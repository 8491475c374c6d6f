// Stands in for Telerik UI for WPF's IUndoRedoService: the sizes of a diagram's undo and redo buffers.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IUndoRedoService
    {
        int UndoBufferSize { get; set; }

        int RedoBufferSize { get; set; }
    }
}
