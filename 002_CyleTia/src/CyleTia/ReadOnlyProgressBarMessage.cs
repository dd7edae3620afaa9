/*
 * Provides a block-condition message that carries a read-only switch for the progress bar and the
 * text shown when access is refused. Both fields carry editor help texts.
 */
using System;
using System.Xml.Serialization;
using Castle;

namespace CyleTia
{
    [XmlType("CyleTia.ReadOnlyProgressBarMessage")]
    public class ReadOnlyProgressBarMessage : BlockConditionMessage
    {
        public ReadOnlyProgressBarMessage()
        {
            this.Name = "ReadOnly Progress Message Message";
        }

        [Castle.Serialization.Attribute("EditorHelpText", "True = Disable Access to ProgressBar")]
        public bool UserInput_ReadOnly = false;
        
        [Castle.Serialization.Attribute("EditorHelpText", "Text shown to user who try to access the progress bar.")]
        public string WarningMessage = string.Empty;
    }
}
