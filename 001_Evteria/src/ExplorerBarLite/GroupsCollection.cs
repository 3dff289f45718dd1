namespace ExplorerBarLite
{
    using System.Collections;

    /// <summary>
    ///     Groups collection.
    /// </summary>
    public class GroupsCollection : CollectionBase
    {
        /// <summary>
        ///     Parent control.
        /// </summary>
        private readonly ExplorerBar Control;

        /// <summary>
        ///     Create an instance of the GroupsCollection type.
        /// </summary>
        /// <param name="control"></param>
        internal GroupsCollection(ExplorerBar control)
        {
            Control = control;
        }

        /// <summary>
        ///     Returns the group at the specified position.
        /// </summary>
        /// <param name="index">Group index.</param>
        public ExplorerBarGroup this[int index]
        {
            // Throws ArgumentOutOfRangeException when the index is outside 0 to Count - 1.
            get { return (ExplorerBarGroup)List[index]; }
        }

        /// <summary>
        ///     Determines whether the collection contains the specified group.
        /// </summary>
        /// <param name="group">Group.</param>
        public bool Contains(ExplorerBarGroup group)
        {
            return List.Contains(group);
        }

        /// <summary>
        ///     Adds the group to the collection.
        /// </summary>
        /// <param name="group">Group.</param>
        public int Add(ExplorerBarGroup group)
        {
            int index = List.Add(group);
            // Layout is recalculated after every add, so the bar reflects the new group at once;
            // adding many groups repeats the layout each time.
            Control.CalculateLayout();

            return index;
        }

        /// <summary>
        ///     Removes the group from the collection.
        /// </summary>
        /// <param name="group">Group.</param>
        public void Remove(ExplorerBarGroup group)
        {
            // Removing a group that is not in the collection is silently ignored, but the layout
            // is still recalculated.
            List.Remove(group);
            Control.CalculateLayout();
        }
    }
}
