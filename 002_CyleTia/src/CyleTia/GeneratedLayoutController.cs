/*
 * Keeps the GeneratedLayout passed to its constructor in a private field.
 */
using UnityEngine;

namespace CyleTia
{
    public class GeneratedLayoutController
    {
        private GeneratedLayout model;

        public GeneratedLayoutController(GeneratedLayout gl)
        {
            model = gl; 
        }
    }
}
