using UnityEngine;
using System.Xml.Serialization;
using CyleTia.Guide;

namespace CyleTia.Sim
{
    [XmlType("CyleTia.Sim.SimUX")]
    public class SimUX : Page
    {
        /// <summary>
        /// The scene.
        /// </summary>
        [XmlIgnore]
        public SimScene scene;

        /// <summary>
        /// Initializes a new instance of the <see cref="CyleTia.Sim.SimUX"/> class.
        /// </summary>
        public SimUX()
        {
            // Sim pages start with the camera window layout. Assigning DefaultLayout after
            // construction replaces it.
            DefaultLayout = "BookEditor/Resources/Layouts/defaultCameraWindow.xml";
        }
    }
}
