/*
 * Declares a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

#pragma warning disable 414, 219

public class DisgustingScriptStore : MonoBehaviour {

}
