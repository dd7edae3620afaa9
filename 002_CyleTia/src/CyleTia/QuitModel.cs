/*
 * Plain data holder pairing disposable controllers with one save request manager.
 */
namespace CyleTia
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// holds quit model
    /// </summary>
    public class QuitModel
    {
        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        public List<System.IDisposable> Controllers = new List<System.IDisposable>();
        public SaveRequestManager SaveRequestManager;
    }
}
