/*
 * Settings popup that toggles sound, music, vibration and notifications in DataManager, and opens
 * links, the leaderboard, product restore and a review request. Start shows the current flags in
 * the icons, hides the vibration button on devices without a vibrator and removes the restore row.
 * The notifications button differs from the others: its look changes only through the
 * DataManager.OnNotificationChanged event, which is subscribed while the popup is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class PopupSettingsController : PopupController
{
    [SerializeField]
    private RectTransform _contentTransform = null;
    [SerializeField]
    private GameObject _btnSound = null;
    [SerializeField]
    private GameObject _btnMusic = null;
    [SerializeField]
    private GameObject _btnVibro = null;
    [SerializeField]
    private GameObject _btnTerms = null;
    [SerializeField]
    private GameObject _btnNotif = null;
    [SerializeField]
    private GameObject _btnRestore = null;
    [SerializeField]
    private GameObject _btnLeaderboard = null;
    [SerializeField]
    private GameObject _btnRateUs = null;
    [SerializeField]
    private Image _iconBtnSound = null;
    [SerializeField]
    private Image _iconBtnMusic = null;
    [SerializeField]
    private Image _iconBtnVibro = null;
    [SerializeField]
    private Text _labelBtnNotif = null;
    [SerializeField]
    private GameObject _btnNotifContent = null;

    [SerializeField]
    private Sprite[] _spritesSound = null;
    [SerializeField]
    private Sprite[] _spritesMusic = null;
    [SerializeField]
    private Sprite[] _spritesVibro = null;

    private void Start()
    {
        // Each sprite pair holds the on look at index 0 and the off look at index 1.
        _iconBtnSound.sprite = DataManager.Instance.soundOn ? _spritesSound[0] : _spritesSound[1];
        _iconBtnMusic.sprite = DataManager.Instance.musicOn ? _spritesMusic[0] : _spritesMusic[1];
        _iconBtnVibro.sprite = DataManager.Instance.vibroOn ? _spritesVibro[0] : _spritesVibro[1];

        UpdateBtnNotifications(DataManager.Instance.notificationsOn);

        // TapticManager.HasVibrator decides whether the vibration toggle is offered at all.
        _btnVibro.SetActive(TapticManager.HasVibrator());
        _btnRestore.SetActive(false);
        // Shrinks the panel by the hidden restore button's height, so a panel 600 tall with a
        // button 100 tall becomes 500; this runs once in Start, so the shrink is not repeated.
        _contentTransform.sizeDelta = new Vector2(_contentTransform.sizeDelta.x, _contentTransform.sizeDelta.y - _btnRestore.GetComponent<RectTransform>().sizeDelta.y);

        GetComponent<Animator2D>().SetOpacity(0.0f).StartAnimation(false).
                                   FadeTo(0.8f, 0.2f);

        _contentTransform.gameObject.GetComponent<Animator2D>().SetScale(1.5f).StartAnimation(false).
                                     ScaleTo(0.9f, 0.2f, Easing.easeOut).ScaleTo(1.0f, 0.1f);
    }

    private void OnEnable()
    {
        // Paired with OnDisable, so a disabled or destroyed popup no longer receives the event.
        DataManager.OnNotificationChanged += UpdateBtnNotifications;
    }

    private void OnDisable()
    {
        DataManager.OnNotificationChanged -= UpdateBtnNotifications;
    }

    private void UpdateBtnNotifications(bool value)
    {
        // The off state halves the opacity of the button content as well as changing the label
        // text.
        _btnNotifContent.GetComponent<Animator2D>().SetOpacity(value ? 1.0f : 0.5f);
        _labelBtnNotif.text = "NOTIFICATIONS " + (value ? "ON" : "OFF");
    }

    public override void btnClosePressed()
    {
        GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                   FadeTo(0.0f, 0.2f).PerformAction(GameController.Instance.PopupWillClose, 0.1f).Destroy();

        _contentTransform.gameObject.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).
                                     ScaleTo(0.9f, 0.1f).ScaleTo(1.5f, 0.2f, Easing.easeIn);
    }

    public void btnSoundPressed()
    {
        // Toggles the flag and redraws the icon in the same step.
        DataManager.Instance.soundOn = !DataManager.Instance.soundOn;
        _iconBtnSound.sprite = DataManager.Instance.soundOn ? _spritesSound[0] : _spritesSound[1];
    }
       
    public void btnMusicPressed()
    {
        DataManager.Instance.musicOn = !DataManager.Instance.musicOn;
        _iconBtnMusic.sprite = DataManager.Instance.musicOn ? _spritesMusic[0] : _spritesMusic[1];
    }

    public void btnVibroPressed()
    {
        DataManager.Instance.vibroOn = !DataManager.Instance.vibroOn;
        _iconBtnVibro.sprite = DataManager.Instance.vibroOn ? _spritesVibro[0] : _spritesVibro[1];
        
    }
    public void btnTermsPressed()
    {
        Application.OpenURL(RSettings.GetString(RSettings.LinkTerms));
    }

    public void btnNotifcationsPressed()
    {
        // Only flips the stored flag; the button updates if the change raises
        // OnNotificationChanged.
        DataManager.Instance.notificationsOn = !DataManager.Instance.notificationsOn;
    }

    public void btnRestorePressed()
    {
        DataManager.Instance.RestoreProducts();
    }

    public void btnLeaderboardPressed()
    {
        DataManager.Instance.ShowLeaderboardView();
    }

    public void btnRateUsPressed()
    {
        // If RequestReview returns false, the code falls back to opening the address stored under
        // dm.RateUsUrlA.
        if(!HMNativeReviewRequest.RequestReview())
        {
            Application.OpenURL(RSettings.GetString("dm.RateUsUrlA"));
        }
    }

}
