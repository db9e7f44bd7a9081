namespace OfficeDocs
{
    #region CommandItem
    /// <summary>
    /// One recorded change of the ink: it can undo and redo itself, and take in a later change
    /// that belongs to the same gesture.
    /// </summary>
    public abstract class CommandItem
    {
        /// <summary>
        /// The stack that recorded this change; its StrokeCollection is what undo and redo change.
        /// </summary>
        protected CommandStack _commandStack;

        protected CommandItem(CommandStack commandStack)
        {
            this._commandStack = commandStack;
        }

        public abstract void Undo();

        public abstract void Redo();

        /// <summary>
        /// Takes a later change into this one; false when it belongs to another gesture.
        /// </summary>
        public abstract bool Merge(CommandItem newItem);
    }
    #endregion
}
