using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Units;
using System.Xml.Serialization;
using Castle.Serialization;

#if UNITY
using UnityEngine;
#endif

namespace Castle
{
    public class cuiInputStream : iSerializable
    {
        #region Members
        public List<cuiMouseEvent> MouseEventsList = new List<cuiMouseEvent>();
        public List<cuiKeyEvent> KeyEventsList = new List<cuiKeyEvent>();
        public cuiViewport SourceViewport;

        bool recording = false;//use this so we do not log messages all the time
        int afterKeyEventCount;//used to make sure we catch key up events too

        int MouseEventQueueIndex;
        int KeyEventQueueIndex;
        #endregion //Members
        #region Constructor
        public cuiInputStream()
        {
            reloadKeyQueue();
            reloadMouseQueue();
        }

        public cuiInputStream(cuiWindowManager_Unity mgr)
        {
            mgr.OnMouseEvent += new Defines.MouseEventDelegate(OnMouseEvent);
            mgr.OnKeyEvent += new Defines.KeyEventDelegate(OnKeyEvent);
            mgr.OnTouchEvent += new Defines.TouchGroupEventDelegate(OnTouchEvent);
            SourceViewport = mgr.Viewport;

            reloadKeyQueue();
            reloadMouseQueue();
        }
        #endregion //Constructor

        #region Methods
        public void StartRecording()
        {
            recording = true;
        }
        public void StopRecording()
        {
            recording = false;
        }
        private void OnMouseEvent(cuiMouseEvent ev)
        {
            if (recording)
            {
                EnqueueMouseEvent(ev);
            }
        }
        private void OnKeyEvent(cuiKeyEvent ev)
        {
            if (recording)
            {
                if (ev.anyKey())
                {
                    EnqueueKeyEvent(ev);
                    afterKeyEventCount = 0;
                }
                else if(afterKeyEventCount<2)
                {
                    EnqueueKeyEvent(ev);
                    ++afterKeyEventCount;
                }
            }
        }
        private void OnTouchEvent(cuiTouchGroupEvent ev)
        {
            if (recording)
            {
#if UNITY
                Debug.LogWarning("Not testing touch events yet...");
#else
                System.Console.WriteLine("Not testing touch events yet...");
#endif
            }
        }
        #endregion //Methods
        #region Mouse Input Queue
        public void EnqueueMouseEvent(cuiMouseEvent myEvent)
        {
            MouseEventsList.Add(new cuiMouseEvent(myEvent));
        }

        public cuiMouseEvent DequeueMouseEvent()
        {
            if (MouseEventQueueIndex < MouseEventsList.Count)
            {
                MouseEventQueueIndex++;
                return MouseEventsList[MouseEventQueueIndex - 1];
            }
            return (null);
        }

        public cuiMouseEvent PeekMouseEvent()
        {
            if (MouseEventQueueIndex < MouseEventsList.Count)
            {
                return (MouseEventsList[MouseEventQueueIndex]);
            }
            return (null);
        }

        public void reloadMouseQueue()
        {
            MouseEventQueueIndex = 0;
        }
        #endregion //MouseInputQueue
        #region Key Input Queue
        public void EnqueueKeyEvent(cuiKeyEvent myEvent)
        {
            KeyEventsList.Add(new cuiKeyEvent(myEvent));
        }

        public cuiKeyEvent DequeueKeyEvent()
        {
            if (KeyEventQueueIndex < KeyEventsList.Count)
            {
                KeyEventQueueIndex++;                
                return KeyEventsList[KeyEventQueueIndex - 1];
            }
            return (null);
        }

        public cuiKeyEvent PeekKeyEvent()
        {
            if (KeyEventQueueIndex < KeyEventsList.Count)
            {
                return (KeyEventsList[KeyEventQueueIndex]);
            }
            return (null);
        }

        public void reloadKeyQueue()
        {
            KeyEventQueueIndex = 0;
        }
        #endregion //KeyInputQueue
    }
}
