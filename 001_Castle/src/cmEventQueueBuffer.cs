/*
 * Passes events between two lists under one mutex. addToQueue appends to a waiting list, and
 * addToBuffer moves every waiting event into a sending list, then refuses further moves until one
 * of two calls resets it. clearBuffer discards the sent batch, and returnBufferToQueue puts the
 * batch back. getBuffer returns the sending list object itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

namespace Castle
{
    public class cmEventQueueBuffer
    {
        protected bool preventBufferWrite;
        
        protected List<cmEvent> evList = new List<cmEvent>();
        protected List<cmEvent> evSendingList = new List<cmEvent>();
        protected Mutex evListLock = new Mutex();

        public cmEventQueueBuffer()
        {

        }

        public int Count
        {
            get
            {
                return evList.Count;
            }
        }

        public void addToQueue(List<cmEvent> ev)
        {
            evListLock.WaitOne();
            evList.AddRange(ev);
            evListLock.ReleaseMutex();
        }

        public void addToBuffer()
        {
            evListLock.WaitOne();
            if (!preventBufferWrite)
            {
                preventBufferWrite = true;
                evSendingList.AddRange(evList);
                evList.Clear();
                Debug.Log("evLinst: " + evList.Count);
            }
            evListLock.ReleaseMutex();
        }

        public void returnBufferToQueue()
        {
            evListLock.WaitOne();
            // Returned events go after any events queued since the handoff, so a batch that comes
            // back ends up behind newer events.
            evList.AddRange(evSendingList);
            evSendingList.Clear();
            preventBufferWrite = false;
            evListLock.ReleaseMutex();
        }

        public void clearBuffer()
        {
            evListLock.WaitOne();
            evSendingList.Clear();
            preventBufferWrite = false;
            evListLock.ReleaseMutex();
        }

        public List<cmEvent> getBuffer()
        {
            return evSendingList;
        }
    }
}
