/*
 * Sparkles a gem every two to three seconds: Update steps the effect's sprites at 20 frames a
 * second and hides it after the last, while a random cooldown restarts it.
 */
using UnityEngine;

public class DiamondController : MonoBehaviour {

    [SerializeField]
    GameObject _effect = null;

    [SerializeField]
    SpriteRenderer _effectSpriteRenderer = null;

    [SerializeField]
    Sprite[] _effectSprites = null;

    float _effectCooldown;
    float _effectFrame;

    // Use this for initialization
    void Start () {
        _effectCooldown = Random.Range(2.0f, 3.0f);
    }
	
	// Update is called once per frame
	void Update () {
	    if(_effect.activeSelf)
        {
            _effectFrame += Time.deltaTime * 20.0f;

            // Truncation picks the frame: after 0.12 s the counter is 2.4, so sprite 2 shows.
            int frameNum = (int)_effectFrame;

            if (frameNum < _effectSprites.Length)
            {
                _effectSpriteRenderer.sprite = _effectSprites[frameNum];
            }
            else
            {
                _effect.SetActive(false);
            }
        } 

        _effectCooldown -= Time.deltaTime;

        if(_effectCooldown <= 0.0f)
        {
            _effectCooldown = Random.Range(2.0f, 3.0f);
            _effect.SetActive(true);
            // Resetting sprite and counter here restarts the effect from frame 0 even if it was
            // still playing.
            _effectSpriteRenderer.sprite = _effectSprites[0];
            _effectFrame = 0;
        }
	}
}
