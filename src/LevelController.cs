using System;
using UnityEngine;
using ELBELIA;

/// <summary>
/// A level (or the lamps of a menu): lights its lamps, reports the broken share of them as energy
/// and passes the level when every lamp is broken.
/// </summary>
public class LevelController : MonoBehaviour
{
    public static event Action<float, bool> OnEnergyPercentChanged;
    public static event Action<float, bool> OnLightingPercentChanged;

    [SerializeField]
    private SpriteRenderer[] _obstacles = new SpriteRenderer[0];

    private LampController[] _lamps;
    private int _lampsOn;

    public bool ready { get; private set; }

    private void Awake()
    {
        _lamps = GetComponentsInChildren<LampController>();
    }

    private void OnEnable()
    {
        LampController.OnLampStateChanged += OnLampStateChanged;
        GameController.OnObstaclesColorChanged += OnObstaclesColorChanged;
    }

    private void OnDisable()
    {
        LampController.OnLampStateChanged -= OnLampStateChanged;
        GameController.OnObstaclesColorChanged -= OnObstaclesColorChanged;
    }

    /// <summary>
    /// Lights the first progress share of the lamps, one by one with a blink when animated, then
    /// reports the lighting and an energy of 0, which GameController takes as the level being
    /// ready.
    /// </summary>
    public void SwithOnLamps(float progress = 1f, bool animated = true)
    {
        _lampsOn = Mathf.RoundToInt(_lamps.Length * progress);
        Animation2DThread thread = animated ? GetComponent<Animator2D>().StartAnimation() : null;
        for (int i = 0; i < _lampsOn; i++) {
            LampController lamp = _lamps[i];
            if (animated)
                thread.Delay(0.05f).PerformAction(() => SwitchOn(lamp, true));
            else
                SwitchOn(lamp, false);
        }
        if (animated)
            thread.PerformAction(() => SetReady(progress, true));
        else
            SetReady(progress, false);
    }

    private void SwitchOn(LampController lamp, bool blink)
    {
        lamp.state = LampController.LampState.On;
        if (blink)
            GameController.Instance.PlayGameEffect(GameEffect.LampBlink);
    }

    private void SetReady(float progress, bool animated)
    {
        ready = true;
        if (OnLightingPercentChanged != null)
            OnLightingPercentChanged(progress, animated);
        if (OnEnergyPercentChanged != null)
            OnEnergyPercentChanged(0f, animated);
    }

    private void OnLampStateChanged(LampController.LampState state)
    {
        if (state != LampController.LampState.Broken)
            return;
        int broken = 0;
        foreach (LampController lamp in _lamps) {
            if (lamp.state == LampController.LampState.Broken)
                broken++;
        }
        if (OnEnergyPercentChanged != null)
            OnEnergyPercentChanged((float)broken / _lampsOn, true);
        if (broken == _lamps.Length)
            GameController.Instance.PassLevel();
    }

    private void OnObstaclesColorChanged(Color color)
    {
        foreach (SpriteRenderer obstacle in _obstacles)
            obstacle.color = color;
    }
}
