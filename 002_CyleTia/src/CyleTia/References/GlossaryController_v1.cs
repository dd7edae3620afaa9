/*
 * Glossary version of ReferenceController. It loads its font source at construction and creates a
 * SimpleGlossaryView before base.load, which wires the view and hides it. It logs the last entry
 * on close.
 */
using Castle;

namespace CyleTia.References
{
    public class GlossaryController_v1 : ReferenceController
    {
        public GlossaryController_v1 (Glossary glossary, cuiWindowManagerMulti_Unity3DOrtho mgr, string anchorTagPrefix)
            : base(glossary, mgr, anchorTagPrefix)
        {
            dtManager.loadSourceFromResource("Fonts/Glossary_DynamicFont.xml");
        }

        public override void load()
        {
            // The view must exist before base.load subscribes to it and fills it.
            this.referenceView = new SimpleGlossaryView();
            base.load();
        }

        public override void close()
        {
            UnityEngine.Debug.LogWarning("GlossaryController.close " + referenceView.LastEntryReferenceID);
            base.close();
        }
    }
}
