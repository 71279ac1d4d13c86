/*
 * Keeps a stack of SocketAsyncEventArgs objects for reuse, locking the stack on Push and Pop so
 * several threads can share it. Items come back in LIFO order. The capacity is only the stack's
 * initial size, because Stack grows as needed.
 */
namespace AlraTo.Client.Networks
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;

    //This class holds a reusable pool of SocketAsyncEventArgs objects
    //for use with socket I/O operations.
    //
    //Push and Pop are synchronized on the pool.
    //
    internal class SocketAsyncEventArgsPool
    {
        //Pool of SocketAsyncEventArgs.
        private Stack<SocketAsyncEventArgs> m_pool;

        //Constructor.  capacity is the initial number of 
        //SocketAsyncEventArgs objects the pool can hold. 
        public SocketAsyncEventArgsPool(int capacity)
        {
            m_pool = new Stack<SocketAsyncEventArgs>(capacity);
        }

        //Push method.  This is the only time an item enters the pool. 
        //We adjust the stack top.  
        //Parameters:  item is a SocketAsyncEventArgs instance  
        public void Push(SocketAsyncEventArgs item)
        {
            // Null is rejected before taking the lock, so the pool never holds a null item.
            if (item == null)
            {
                throw new ArgumentNullException("Items added to a SocketAsyncEventArgsPool cannot be null");
            }

            lock (m_pool)
            {
                m_pool.Push(item);
            }
        }

        //Pop method.  Pops a SocketAsyncEventArgs instance from the stack  
        //and returns the instance of the SocketAsyncEventArgs to 
        //the calling method.
        public SocketAsyncEventArgs Pop()
        {
            lock (m_pool)
            {
                // Stack.Pop throws InvalidOperationException when the pool is empty, so callers
                // must check Count first or push enough items.
                return m_pool.Pop();
            }
        }

        // The number of SocketAsyncEventArgs instances in the pool.
        public int Count
        {
            // Count is read without the lock, so it may already be stale when the caller acts on
            // it.
            get { return m_pool.Count; }
        }
    }
}
