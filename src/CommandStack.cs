using System.Collections.Generic;
using System.Windows.Ink;

namespace OfficeDocs
{
    #region CommandStack
    /// <summary>
    /// The undo and redo lists of the ink changes made on one StrokeCollection.
    /// </summary>
    public class CommandStack
    {
        Stack<CommandItem> _undoStack = new Stack<CommandItem>();
        Stack<CommandItem> _redoStack = new Stack<CommandItem>();
        StrokeCollection _strokeCollection;
        /// <summary>
        /// True while an item is undone or redone: the StrokesChanged events that this raises are
        /// not new changes.
        /// </summary>
        bool _disableChangeTracking;

        public CommandStack(StrokeCollection strokes)
        {
            this._strokeCollection = strokes;
        }

        public StrokeCollection StrokeCollection
        {
            get { return _strokeCollection; }
        }

        public bool CanUndo
        {
            get { return _undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redoStack.Count > 0; }
        }

        /// <summary>
        /// Records a change, merged into the newest one where it belongs to the same gesture; a
        /// recorded change empties the redo list.
        /// </summary>
        public void Enqueue(CommandItem item)
        {
            if (_disableChangeTracking) return;
            if (_undoStack.Count == 0 || !_undoStack.Peek().Merge(item))
                _undoStack.Push(item);
            _redoStack.Clear();
        }

        public void Undo()
        {
            if (!CanUndo) return;
            CommandItem item = _undoStack.Pop();
            _disableChangeTracking = true;
            item.Undo();
            _disableChangeTracking = false;
            _redoStack.Push(item);
        }

        public void Redo()
        {
            if (!CanRedo) return;
            CommandItem item = _redoStack.Pop();
            _disableChangeTracking = true;
            item.Redo();
            _disableChangeTracking = false;
            _undoStack.Push(item);
        }
    }
    #endregion
}
