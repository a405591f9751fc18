/*
 * Holds a node's priority, insertion counter and queue index as plain settable properties, with no
 * logic or validation of their own.
 */
namespace Priority_Queue
{
    public class FastPriorityQueueNode
    {
        public FastPriorityQueueNode()
        {
        }

        public double Priority
        {
            get;
            set;
        }

        public long InsertionIndex
        {
            get;
            set;
        }

        public int QueueIndex{ get; set; }
    }
}
