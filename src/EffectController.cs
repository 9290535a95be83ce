/*
 * Destroys its own game object whenever RemoveSelf is called.
 */
using UnityEngine;

public class EffectController : MonoBehaviour {

	public void RemoveSelf()
    {
        Destroy(gameObject);
    }
}
