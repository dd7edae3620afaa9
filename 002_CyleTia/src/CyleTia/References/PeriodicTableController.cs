using CyleTia;
using CyleTia.Generic;
using Castle;
using Castle.Animations;
using Castle.Windows;
using Castle.Defines;
using Castle.Spaces;
using Castle.Layouts;
using Castle.Units;
using Castle.Symbiosis.DotNET;
using Castle.Shapes;
using Castle.Actions;
using Castle.Utilities.xml;
using Castle.Utilities.dt;
using Castle.Symbiosis.Castle3D;
using Castle.Features.Fonts;
using Castle.InputSystem;

namespace CyleTia.References
{
    /// <summary>
    /// Periodic table panel; it reuses ReferenceController's anchor handling with a
    /// PeriodicTableView.
    /// </summary>
    public class PeriodicTableController : ReferenceController
    {
        public PeriodicTableController(PeriodicTableModel glossary, cuiWindowManagerMulti_Unity3DOrtho mgr, string anchorTagPrefix)
            : base(glossary, mgr, anchorTagPrefix)
        { }

        public override void load()
        {
            // The view is created before base.load, which depends on it.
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
