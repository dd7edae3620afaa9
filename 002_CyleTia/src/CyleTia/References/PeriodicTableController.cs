/*
 * Periodic-table version of ReferenceController. It creates a PeriodicTableView before base.load
 * wires, fills and hides it, and it logs the last entry on close.
 */
using Castle;

namespace CyleTia.References
{
    public class PeriodicTableController : ReferenceController
    {
        public PeriodicTableController(PeriodicTableModel glossary, cuiWindowManagerMulti_Unity3DOrtho mgr, string anchorTagPrefix)
            : base(glossary, mgr, anchorTagPrefix)
        { }

        public override void load()
        {
            this.referenceView = new PeriodicTableView();
            base.load();
        }

        public override void close()
        {
            UnityEngine.Debug.LogWarning("PeriodicTable.close " + referenceView.LastEntryReferenceID);
            base.close();
        }
    }
}
