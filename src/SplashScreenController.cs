using System;
using UnityEngine;

/// <summary>
/// Shows the splash for a moment, then hides it and tells GameController to start.
/// </summary>
public class SplashScreenController : MonoBehaviour
{
    public static event Action OnFinished;

    [SerializeField]
    private float _showTime = 1.5f;

    private void Start()
    {
        Invoke("Finish", _showTime);
    }

    private void Finish()
    {
        gameObject.SetActive(false);
        if (OnFinished != null)
            OnFinished();
    }
}
