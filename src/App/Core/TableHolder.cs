/*
 * A Unity component that carries a Hashtable on a GameObject through its public Table field.
 */
using System.Collections;
using UnityEngine;

namespace App.Core {
    public class TableHolder : MonoBehaviour
    {
        /// <summary>
        /// No initializer, so it holds null until something assigns it.
        /// </summary>
        public Hashtable Table;
    }
}
