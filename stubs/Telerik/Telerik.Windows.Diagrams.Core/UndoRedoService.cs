// Stands in for Telerik UI for WPF's UndoRedoService (the stand-in keeps no undo history).
namespace Telerik.Windows.Diagrams.Core
{
    public class UndoRedoService : IUndoRedoService
    {
        public int UndoBufferSize { get; set; }

        public int RedoBufferSize { get; set; }
    }
}
