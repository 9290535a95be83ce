using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level progress bar; while autoCheckEnergy is on it follows the level's energy.
/// </summary>
public class ProgressBarController : MonoBehaviour
{
    [SerializeField]
    private Image _fillImage = null;

    public bool autoCheckEnergy = true;

    public float fillAmount {
        set { _fillImage.fillAmount = value; }
    }

    private void OnEnable()
    {
        LevelController.OnEnergyPercentChanged += OnEnergyPercentChanged;
    }

    private void OnDisable()
    {
        LevelController.OnEnergyPercentChanged -= OnEnergyPercentChanged;
    }

    private void OnEnergyPercentChanged(float value, bool animated)
    {
        if (autoCheckEnergy)
            fillAmount = value;
    }
}
