/*
 * Wires a patient-history page on start. It finds the ClickMoreWidget stages named "BirthStage"
 * and "SickStage" and hooks a button in each. The sick button shows the "BlueBaby" textured window
 * and the birth button hides it again.
 */
using UnityEngine;
using System.Resources;
using CyleTia;
using Castle;
using System.Xml;
using System.Xml.Serialization;


namespace CyleTia
{
    [System.Xml.Serialization.XmlTypeAttribute("PatientHistoryModel_generic")]
    public class PatientHistoryModel_generic : Case.Page
    {
        /// <summary>
        /// Set only when a "SickStage" stage exists; both click handlers read it.
        /// </summary>
        private cuiTexturedWindow sickBaby; 

        public PatientHistoryModel_generic()
        {
        }

        public override void start()
        {
            // Stages are matched by their top window's name, and getWindowByType picks the
            // cuiButton in each matched stage.
            ClickMoreWidget clickMore = getWidgetByName<ClickMoreWidget>("ClickMoreWidget");
            foreach(ClickMoreStage stage in clickMore.Stages)
            {
                if(stage.TopWindow.Name == "BirthStage")
                {
                    cuiButton answer = stage.TopWindow.getWindowByType<cuiButton>();
                    answer.OnClickDelegate += OnBirth;
                }
                if (stage.TopWindow.Name == "SickStage")
                {
                    sickBaby = stage.TopWindow.getWindowByName("BlueBaby") as cuiTexturedWindow;
                    cuiButton answer = stage.TopWindow.getWindowByType<cuiButton>();
                    answer.OnClickDelegate += OnSick;
                }
            }
        }
        /// <summary>
        /// The two handlers only toggle the window when its current visibility differs from the
        /// target.
        /// </summary>
        private void OnBirth(cuiButton sender)
        {
            if (sickBaby.Show)
            {
                sickBaby.Show = false;
            }
        }
        private void OnSick(cuiButton sender)
        {
            if (!sickBaby.Show)
            {
                sickBaby.Show = true;
            }
        }
    }
}
