using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

/// <summary>
/// The in-game menu: the four weapon buttons (0 pistol, 1 ball, 2 shuriken, 3 bomb) with their
/// ammo counts.
/// </summary>
public class GameHudController : MenuController
{
    [SerializeField]
    private ButtonBulletsController[] _buttons = null;
    [SerializeField]
    private Text[] _labels = null;

    private static readonly GameEffect[] _choiceEffects = { GameEffect.PistolsChoice, GameEffect.BallChoice, GameEffect.ShurikenChoice, GameEffect.BombChoice };
    private int[] _values = new int[4];

    public override void ResetContent()
    {
        base.ResetContent();
        // GameController has chosen the first weapon and refilled the counts by now.
        ActivateButtonBullet(GameController.Instance.activeBulletIndex);
        progressBar.gameObject.GetComponent<ProgressBarController>().autoCheckEnergy = true;
    }

    /// <summary>
    /// -1 is unlimited (shown as ∞); an empty slot shows the deactivated look.
    /// </summary>
    public void UpdateBulletValue(int index, int value, bool animated = false)
    {
        _values[index] = value;
        _labels[index].text = value < 0 ? "∞" : value.ToString();
        if (value == 0)
            _buttons[index].activated = false;
        if (animated)
            _labels[index].GetComponent<Animator2D>().StartAnimation().ScaleTo(1.3f, 0.1f, Easing.easeOut).ScaleTo(1f, 0.1f, Easing.easeIn);
    }

    public void ActivateButtonBullet(int index)
    {
        for (int i = 0; i < _buttons.Length; i++)
            _buttons[i].activated = i == index;
    }

    /// <summary>
    /// A weapon with ammo becomes the active one; the empty pistol offers to try the gun for gems.
    /// </summary>
    public void btnBulletPressed(int index)
    {
        if (_values[index] != 0) {
            GameController.Instance.activeBulletIndex = index;
            GameController.Instance.PlayGameEffect(_choiceEffects[index]);
            ActivateButtonBullet(index);
        } else if (index == 0) {
            GameController.Instance.ShowPopupTryGun(RSettings.GetInt("dm.TryGunCost"));
        }
    }
}
