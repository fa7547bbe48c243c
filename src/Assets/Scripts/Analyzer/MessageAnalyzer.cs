/*
 * Empty component whose RequireComponent attribute makes Unity attach an exSpriteFont alongside
 * it.
 */
using UnityEngine;

[RequireComponent(typeof(exSpriteFont))]
public class MessageAnalyzer : MonoBehaviour {
}
