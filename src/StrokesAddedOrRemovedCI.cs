using System.Windows.Controls;
using System.Windows.Ink;

namespace OfficeDocs
{
    #region StrokesAddedOrRemovedCI
    /// <summary>
    /// Strokes added to or removed from the InkCanvas in one StrokesChanged event.
    /// </summary>
    public class StrokesAddedOrRemovedCI : CommandItem
    {
        InkCanvasEditingMode _editingMode;
        StrokeCollection _added;
        StrokeCollection _removed;
        /// <summary>
        /// The gesture this change came from; one eraser drag raises many events with one count.
        /// </summary>
        int _editingOperationCount;

        public StrokesAddedOrRemovedCI(CommandStack commandStack, InkCanvasEditingMode editingMode, StrokeCollection added, StrokeCollection removed, int editingOperationCount)
            : base(commandStack)
        {
            this._editingMode = editingMode;
            this._added = added;
            this._removed = removed;
            this._editingOperationCount = editingOperationCount;
        }

        public override void Undo()
        {
            _commandStack.StrokeCollection.Add(_removed);
            _commandStack.StrokeCollection.Remove(_added);
        }

        public override void Redo()
        {
            _commandStack.StrokeCollection.Add(_added);
            _commandStack.StrokeCollection.Remove(_removed);
        }

        /// <summary>
        /// Only changes from one drag of the point eraser are merged: the eraser splits strokes
        /// over many events, and a piece it made and then erased again is dropped from the added
        /// strokes instead of being recorded as removed.
        /// </summary>
        public override bool Merge(CommandItem newItem)
        {
            StrokesAddedOrRemovedCI newItemCI = newItem as StrokesAddedOrRemovedCI;
            if (newItemCI == null
                || newItemCI._editingMode != InkCanvasEditingMode.EraseByPoint
                || this._editingMode != InkCanvasEditingMode.EraseByPoint
                || newItemCI._editingOperationCount != this._editingOperationCount)
                return false;

            foreach (Stroke stroke in newItemCI._removed)
            {
                if (_added.Contains(stroke))
                    _added.Remove(stroke);
                else
                    _removed.Add(stroke);
            }
            _added.Add(newItemCI._added);
            return true;
        }
    }
    #endregion
}
