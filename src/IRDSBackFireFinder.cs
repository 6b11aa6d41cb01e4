/*
 * Declares an empty MonoBehaviour that has no fields or behaviour of its own.
 */
using UnityEngine;

public class IRDSBackFireFinder : MonoBehaviour {
}
