/*
 * Runs one scene's game flow: the Logo, Game, Lose and Pass states, level building,
 * slingshot-style aiming of the goo, ammo per bullet type, lighting, popups and ads. Start
 * prepares the UI, and the splash screen's finish event calls ActivateGame, which either shows the
 * subscription offer or enters the Logo state. SetGameState fades the screen mask and then calls
 * SwitchGameState, which destroys the old level, builds the new one, resets ammo, and fades the
 * mask out into AcceptGameState. In the Game state, Update turns a press, drag and release into a
 * goo line, then a return animation and a throw, and calls LoseLevel once every slot is empty and
 * no thrown bullet is above the goo. _bulletsCount, _activeBulletIndex, _bullet and
 * _curentGooLineController are shared by nearly every method, so changes to one path usually
 * affect the others.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameController: MonoBehaviour {
    [SerializeField]
    private Camera _mainCamera;
    [SerializeField]
    private GameState _gameState;
    [SerializeField, Header("Game components")]
    float maxShadowLevel = 0.6f;
    [SerializeField, Header("UI components")]
    private RectTransform _canvasTransform;
    [SerializeField]
    private RectTransform _canvasContentTransform;
    /// <summary>
    /// Default parent for popups. Its PopupContanerController also animates collected gems.
    /// </summary>
    [SerializeField]
    private RectTransform _popupContanerTransform;
    [SerializeField]
    private GameObject _splashScreen;
    /// <summary>
    /// Full-screen mask that is faded in to hide state changes. While it is active, Update skips
    /// all game input.
    /// </summary>
    [SerializeField]
    private GameObject _screenMask;
    [SerializeField]
    private GameObject _loadingScreen;
    [SerializeField]
    private GameObject _btnSettings;
    [SerializeField]
    private GameObject _barProgress;
    [SerializeField]
    private GameObject _btnShop;
    [SerializeField]
    private GameObject _btnPlay;
    [SerializeField]
        private GameObject _menuLogo;
    [SerializeField]
    private GameObject _menuGame;
    [SerializeField]
    private GameObject _menuLose;
    [SerializeField]
    private GameObject _menuPass;
    [SerializeField]
    private GameObject _gemBigPrefab;
    [SerializeField]
    private GameObject _popupSettingsPrefab;
    [SerializeField]
    private GameObject _popupShopPrefab;
    [SerializeField]
    private GameObject _popupSubscriptionPrefab;
    [SerializeField]
    private GameObject _popupContinuePrefab;
    [SerializeField]
    private GameObject _popupSkipPrefab;
    [SerializeField]
    private GameObject _popupTryGunPrefab;
    [SerializeField]
    private GameObject _popupRewardPrefab;
    [SerializeField]
    private GameObject _popupFreeGemsPrefab;
    [SerializeField]
    private GameObject _popupRateUsPrefab;
    [SerializeField]
    private SpriteRenderer gameShadowRenderer;
    [SerializeField]
    private GameObject _gooObject;
    [SerializeField]
    private GameObject _helpHand;
    [SerializeField]
    private GameObject _gameLayer;
    [SerializeField]
    private GameObject _background;
    [SerializeField]
    private GameObject _shadowsEffect;
    [SerializeField]
    private GameObject _glowEffect;
    [SerializeField]
    private Transform _gooLinesContainer;
    [SerializeField]
    private Transform _particlesContaner;
    [SerializeField]
    private EZObjectPools.EZObjectPool _gooPool;
    [SerializeField]
    private GameObject _gooLinePrefab;

    [SerializeField]
    private GameObject _bonusGemPrefab;
    [SerializeField]
    private GameObject _bonusBatteryPrefab;

    [SerializeField]
    private GameObject _breakeEffectPrefab;
    [SerializeField]
    private GameObject _sparklesEffectPrefab;
    [SerializeField]
    private GameObject _X2EffectPrefab;
    [SerializeField]
    private GameObject _X3EffectPrefab;
    [SerializeField]
    private GameObject _X4EffectPrefab;

    /// <summary>
    /// Indexed like _bulletsCount. Slot 0 holds a PistolController; the other slots are containers
    /// whose children each carry a BulletController.
    /// </summary>
    [SerializeField]
    private GameObject[] _bulletPrefabs;
    [SerializeField]
    private GameObject[] _levelPrefabs;
    [SerializeField]
    private GameObject _lampsLogoPrefab;
    [SerializeField]
    private GameObject _lampsLosePrefab;
    [SerializeField]
    private GameObject _lampsPassPrefab;

    [SerializeField, Header("Game music")]
    private AudioClip _mainMusic;
    [SerializeField]
    private AudioClip _gameMusic;

    [SerializeField, Header("Game sounds")]
    private AudioClip buttonPressEffect;
    [SerializeField]
    private AudioClip passLevelEffect;
    [SerializeField]
    private AudioClip loseLevelEffect;
    [SerializeField]
    private AudioClip popupEffect;
    [SerializeField]
    private AudioClip gemAddedEffect;
    [SerializeField]
    private AudioClip lampBreakEffect;
    [SerializeField]
    private AudioClip bulletBounceScreenEffect;
    [SerializeField]
    private AudioClip bulletBounceMetalEffect;
    [SerializeField]
    private AudioClip pickupGemEffect;
    [SerializeField]
    private AudioClip lampsSwitchOnEffect_0;
    [SerializeField]
    private AudioClip lampsSwitchOnEffect_1;
    [SerializeField]
    private AudioClip lampBlinkEffect;
    [SerializeField]
    private AudioClip lampSwitchOffEffect;
    [SerializeField]
    private AudioClip ballChoiceEffect;
    [SerializeField]
    private AudioClip shurikenChoiceEffect;
    [SerializeField]
    private AudioClip bombExplosionEffect;
    [SerializeField]
    private AudioClip bombChoiceEffect;
    [SerializeField]
    private AudioClip pistolsChoiceEffect;
    [SerializeField]
    private AudioClip pistolsShotEffect;


    /// <summary>
    /// Set to 0 when a level is generated, 1 on pass and the energy percent on a final loss. On the
    /// Lose screen it controls how many lamps switch on.
    /// </summary>
    [HideInInspector]
    public float levelProgress;
    /// <summary>
    /// -1 means no slot has ammo left. Writing this field directly does not spawn a bullet, unlike
    /// the activeBulletIndex property.
    /// </summary>
    [HideInInspector]
    public int _activeBulletIndex = -1;
    /// <summary>
    /// Four ammo slots matching _bulletPrefabs. Tutorial levels use -1, which DecreaseBulletCount
    /// moves to -2, -3 and so on, never 0, so the slot never runs out. The != 0 checks treat
    /// negative values as available.
    /// </summary>
    private int[] _bulletsCount = new int[4];
    /// <summary>
    /// Rest position of the goo, captured in Start. Dragging, returning and the line start are all
    /// measured from it.
    /// </summary>
    private Vector3 _gooPosition = Vector3.zero;
    /// <summary>
    /// Touch position when the drag started; the goo offset is the smoothed touch minus this.
    /// </summary>
    private Vector3 _initTouchPos = Vector3.zero;
    /// <summary>
    /// Smoothed touch position, moved halfway toward the finger on each UpdateCurrentGooLine.
    /// </summary>
    private Vector3 _lastTouchPos = Vector3.zero;
    private Vector3 _helpHandPosition = Vector3.zero;
    /// <summary>
    /// Seconds between help-hand replays once it has started.
    /// </summary>
    private float _handAnimationCooldown = 4f;
    /// <summary>
    /// Delay before the help hand first appears in a level, and after each throw or ammo change.
    /// </summary>
    private float _animateHandCooldown = 6f;
    /// <summary>
    /// Current light level, 0 to 1. Update eases it toward _lightIntensityTarget.
    /// </summary>
    private float _lightIntensity = 1f;
    private float _lightIntensityTarget = 1f;
    /// <summary>
    /// Thrown bullets and pistol shots still in play. Update drops destroyed entries and uses the
    /// rest to decide when an empty-handed player has lost.
    /// </summary>
    private List<GameObject> _allBullets = new List<GameObject>();
    /// <summary>
    /// Seconds between pistol shots while the drag stays long enough.
    /// </summary>
    private float _gunShotCooldown = 0.3f;
    /// <summary>
    /// Unit vector opposite to the drag. It stays zero when the drag is shorter than 1 unit, and
    /// the release then throws nothing.
    /// </summary>
    private Vector3 bulletThrowDirection = Vector3.zero;
    /// <summary>
    /// The projectile currently loaded in the goo, or null.
    /// </summary>
    private GameObject _bullet;
    /// <summary>
    /// Top popup. Non-null pauses the game logic in Update.
    /// </summary>
    private GameObject _popup;
    /// <summary>
    /// At most one popup hidden under _popup. PopupWillClose restores it.
    /// </summary>
    private GameObject _popupSaved;

    /// <summary>
    /// Non-null from press until the goo has returned; blocks a new line from starting.
    /// </summary>
    private GooLineController _curentGooLineController;
    private bool _helpHandDisabled;
    /// <summary>
    /// Countdown to the next help-hand animation. A negative value stops the countdown.
    /// </summary>
    private float _animateHelpHandTimer;
    private float _lastSelectedBoneMinSize;
    private float _distToStopLastSelecteedBoneScale;
    /// <summary>
    /// Set on release. While true, Update animates the goo back instead of reading input.
    /// </summary>
    private bool _gooDisabled;

    private GameObject _level;
    /// <summary>
    /// Goo position at release; start of the return animation.
    /// </summary>
    private Vector3 gooFromPosition = Vector3.zero;
    /// <summary>
    /// Offset from the release point back to the rest position.
    /// </summary>
    private Vector3 gooDeltaPosition = Vector3.zero;
    private LevelController _levelController;
    private MenuController _activeMenuController;
    /// <summary>
    /// Limits lamp-break sounds to one per 0.05 s when many lamps break together.
    /// </summary>
    private float lampBreakEffectCooldown = 0f;
    /// <summary>
    /// Stops PassLevel and LoseLevel from running twice for one level.
    /// </summary>
    private bool _levelPassed = false;
    /// <summary>
    /// The first loss in a level shows the continue popup. The next one ends the level.
    /// </summary>
    private bool _continueUsed = false;
    /// <summary>
    /// Last value reported by LevelController.OnEnergyPercentChanged. It becomes levelProgress on a
    /// final loss.
    /// </summary>
    private float _energyPercent = 0;
    /// <summary>
    /// Count of projectiles fired this level, sent to analytics on Pass or Lose.
    /// </summary>
    private int _ammoUsed = 0;

// pistol effect
    private bool _gunShotActive;
    /// <summary>
    /// 0 means the pistol is not firing. -1 makes Update fire on the next frame; a positive value
    /// is the time left until the next shot.
    /// </summary>
    private float _gunShotDelay = 0f;
    /// <summary>
    /// 0 at the minimum valid drag of 1 unit, and 1 at the goo line's maxDistance.
    /// </summary>
    private float bulletSpeedFactor;

    /// <summary>
    /// Return progress from 0 to 1, advanced at 10 per second, so the goo snaps back in 0.1 s.
    /// </summary>
    float gooReturnTimer;

    private List<GameObject> shufledList;

    /// <summary>
    /// Assigned in Start, so it is null until this object's Start has run.
    /// </summary>
    public static GameController Instance = null;
    /// <summary>
    /// Raised at the start of every SwitchGameState, before the old level is destroyed.
    /// </summary>
    public static event System.Action OnGameResetted;
    /// <summary>
    /// Carries the obstacle colour after dimming by the current light level.
    /// </summary>
    public static event System.Action<Color> OnObstaclesColorChanged;

    /// <summary>
    /// Setting this also destroys the loaded bullet and spawns one of the new type through
    /// CreateBullet.
    /// </summary>
    public int activeBulletIndex {
        get { return _activeBulletIndex; }
        set {
            _activeBulletIndex = value;
            CreateBullet(value);
        }
    }

    /// <summary>
    /// Looks the component up on every access instead of caching it.
    /// </summary>
    public PopupContanerController popupContanerController {
        get { return _popupContanerTransform.gameObject.GetComponent<PopupContanerController>(); }
    }

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        Log.Green("GameController: Levels count: " + GetComponent<LevelsList>().list.Length);
        _splashScreen.SetActive(true);
        // The mask starts opaque black and hides the scene until the first state switch fades it
        // away.
        _screenMask.GetComponent<ELBELIA.Animator2D>()
            .Activate(true)
            .SetColor(Color.black);

        _btnSettings.SetActive(true);
        _barProgress.SetActive(true);
        _btnShop.SetActive(true);
        _btnPlay.SetActive(true);
        _popupContanerTransform.gameObject.SetActive(true);
        _loadingScreen.SetActive(false);

        _gooObject.SetActive(false);
        _helpHand.SetActive(false);
        // Rest positions are read before anything moves the goo or the hand.
        _gooPosition = _gooObject.transform.position;
        _helpHandPosition = _helpHand.transform.position;
        _background.SetActive(true);
        _shadowsEffect.SetActive(true);
        _glowEffect.SetActive(true);
    }

    /// <summary>
    /// Subscribed to SplashScreenController.OnFinished, so it runs once the splash ends.
    /// </summary>
    private void ActivateGame()
    {
        #region Init playing sounds groups to prevent clipping
            // Plays most effect clips once. The pass, lose, popup and gem-added clips are not
            // included here.
            SoundController.Instance.PlayAudioClip(buttonPressEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(lampBreakEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(bulletBounceScreenEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(bulletBounceMetalEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(pickupGemEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(lampsSwitchOnEffect_0, 0, 1);
            SoundController.Instance.PlayAudioClip(lampsSwitchOnEffect_1, 0, 1);
            SoundController.Instance.PlayAudioClip(lampBlinkEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(lampSwitchOffEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(ballChoiceEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(shurikenChoiceEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(bombExplosionEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(bombChoiceEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(pistolsChoiceEffect, 0, 1);
            SoundController.Instance.PlayAudioClip(pistolsShotEffect, 0, 1);
        #endregion
        // The offer shows on every showSubAfter-th run. For example, a value of 3 shows it when
        // runsCount is 0, 3, 6 and so on. A value of 0 or less disables it. In that branch the
        // state is left unchanged, and PopupWillClose later moves to Logo when the popup closes.
        int showSubAfter = RSettings.GetInt("dm.SubscriptionDelay");
        if (!DataManager.Instance.subscriptionActive && showSubAfter > 0 && DataManager.Instance.runsCount % showSubAfter == 0 && ELBELIA.HMSingleton<ELBELIA.Purchaser>.Instance.IsInitialized()) {
            ShowSubscription(true);
        }
        else {
            _gameState = GameState.Logo;
            SwitchGameState();
        }
        // The menu music starts in both branches.
        MusicController.Instance.musicVolume = 0.8f;
        MusicController.Instance.FadeAudioClipIn(_mainMusic, 1);
    }

    private void OnEnable()
    {
        // Every subscription here is removed in OnDisable, so a disabled controller receives none
        // of these events.
        LevelController.OnEnergyPercentChanged += OnEnergyPercentChanged;
        LevelController.OnLightingPercentChanged += OnLightingPercentChanged;
        BulletController.OnBulletCollided += ShakeGame;
        LampController.OnLampStateChanged += OnLampStateChanged;
        DataManager.OnStoreProcessing += OnStoreProcessing;
        SplashScreenController.OnFinished += ActivateGame;
    }

    private void OnDisable()
    {
        LevelController.OnEnergyPercentChanged -= OnEnergyPercentChanged;
        LevelController.OnLightingPercentChanged -= OnLightingPercentChanged;
        BulletController.OnBulletCollided -= ShakeGame;
        LampController.OnLampStateChanged -= OnLampStateChanged;
        DataManager.OnStoreProcessing -= OnStoreProcessing;
        SplashScreenController.OnFinished -= ActivateGame;
    }

    // Update is called once per frame
    void Update() {

        // Moves 30% of the remaining gap each frame and stops within 0.01. From 0 toward 1 that
        // gives 0.3, 0.51, 0.657 and so on. It runs before the guard below, so lighting still
        // eases while popups or menus are shown.
        if (Mathf.Abs(_lightIntensity - _lightIntensityTarget) > 0.01f) {
            _lightIntensity = Mathf.Lerp(_lightIntensity, _lightIntensityTarget, 0.3f);
            UpdateGameLightening();
        }

        // Game logic and input run only in the Game state, with a ready level, no mask and no
        // popup.
        if (_gameState != GameState.Game || _levelController == null || !_levelController.ready || _screenMask.activeSelf || popupVisible)
            return;

        if (!_helpHandDisabled && _animateHelpHandTimer >= 0)
        {
            _animateHelpHandTimer -= Time.deltaTime;
            if (_animateHelpHandTimer <= 0)
            {
                AnimateHelpHand();
                _animateHelpHandTimer = _handAnimationCooldown;
            }
        }
           
        if (lampBreakEffectCooldown > 0)
            lampBreakEffectCooldown -= Time.deltaTime;

        // Iterates backwards so RemoveAt does not shift the entries still to be checked. Destroyed
        // Unity objects compare equal to null.
        for(int i = _allBullets.Count - 1; i >= 0; i--)
        {
            if (_allBullets[i] == null)
                _allBullets.RemoveAt(i);
        }

        // With no slot left, the loss waits until every bullet in flight is at or below the goo's
        // height. The return skips all input handling.
        if (_activeBulletIndex < 0)
        {
            bool bulletAboveGoo = false;
            foreach (GameObject bullet in _allBullets)
            {
                if (bullet.transform.position.y > _gooPosition.y)
                {
                    bulletAboveGoo = true;
                    break;
                }
            }
            if (!bulletAboveGoo)
            {
                LoseLevel();
            }
            return;
        } else if(_curentGooLineController != null && _activeBulletIndex == 0 && _bullet != null && _gunShotDelay != 0) {
            _gunShotDelay -= Time.deltaTime;
            if (_gunShotDelay <= 0) {
                PistolController pistol = _bullet.GetComponent<PistolController>();
                GameObject shot = pistol.DoShot(bulletThrowDirection);
                PlayGameEffect(GameEffect.PistolsShot);
                _allBullets.Add(shot);
                _ammoUsed++;
                _helpHandDisabled = true;
                // This may switch _activeBulletIndex when the pistol slot reaches 0, which the
                // check below detects.
                DecreaseBulletCount();
                if (_activeBulletIndex == 0) {
                    _gunShotDelay = _gunShotCooldown;
                } else {
                    pistol.HideAndRemove();
                    _bullet = null;
                    CreateBullet(_activeBulletIndex);
                    RemoveCurrentGooLine();
                    _gooObject.transform.position = _gooPosition;
                    _gunShotActive = false;
                    _gunShotDelay = 0f;
                }
            }
        }

        // Return phase: the goo slides back along gooDeltaPosition while the line is redrawn. At
        // progress 1 the line is removed and the throw happens.
        if (_gooDisabled && _curentGooLineController!=null)
        {
            gooReturnTimer = Mathf.Clamp01(gooReturnTimer + Time.deltaTime * 10f);
            _gooObject.transform.position = gooFromPosition + gooDeltaPosition * gooReturnTimer;
            if (gooReturnTimer < 1f)
                _curentGooLineController.DrawLine(_gooPosition, 1f, _gooObject.transform.position, 1f);
            else {
                RemoveCurrentGooLine();
                _gooObject.transform.position = _gooPosition;
                // No throw if the drag was under 1 unit, or if the pistol is loaded, because the
                // pistol already fired during the drag. The bullet is only straightened.
                if (V3Equal(bulletThrowDirection, Vector3.zero) || _activeBulletIndex == 0)
                    _bullet.transform.eulerAngles = Vector3.zero;
                else if (_activeBulletIndex != 0) {
                    // Each child of the loaded container is thrown with its child index. _ammoUsed
                    // counts every child, while the single DecreaseBulletCount below uses one unit
                    // of ammo for the whole container.
                    for (int i = _bullet.transform.childCount - 1; i >= 0; i--) {
                        GameObject bullet = _bullet.transform.GetChild(i).gameObject;
                        bullet.GetComponent<BulletController>().Throw(bulletThrowDirection, bulletSpeedFactor, i);
                        _allBullets.Add(bullet);
                        _ammoUsed++;      
                        _helpHandDisabled = true;
                    }
                    DecreaseBulletCount();
                    CreateBullet(_activeBulletIndex);
                }
                _gooDisabled = false;
                // On the first level the help hand replays at once; otherwise it waits the full
                // cooldown.
                if (!_helpHandDisabled)
                    _animateHelpHandTimer = DataManager.Instance.currentLevel == 0 ? 0 : _animateHandCooldown;
            }
        } else { 
            // A press starts a line only within 2 units of the goo, because the squared distance
            // is compared with 4.
            if (Input.GetMouseButtonDown(0) && _bullet != null && _curentGooLineController == null)
            {
                Vector3 touchPos = mouseScreenPosition;
                float dist = (touchPos - _gooPosition).sqrMagnitude;
                if (dist <= 4)
                    StartNewGooLine(touchPos, _gooObject.GetComponent<SpriteRenderer>().color);
            }

            if (Input.GetMouseButton(0) && _curentGooLineController != null)
                UpdateCurrentGooLine();

            // Release: starts the return animation from wherever the goo was dragged.
            if (Input.GetMouseButtonUp(0) && _curentGooLineController != null)
            {
                _gooDisabled = true;
                gooReturnTimer = 0f;
                gooFromPosition = _gooObject.transform.position;
                gooDeltaPosition = _gooPosition - gooFromPosition;
            }
        } 
    }

    /// <summary>
    /// Replaces one bullet with instantiateCount copies fanned over deltaAngle degrees around its
    /// direction. For example, 3 copies over 30 degrees are thrown at -15, 0 and 15. Bombs instead
    /// scatter evenly around a random start: 4 copies are spaced 90 degrees apart, all with speed
    /// -0.3.
    /// </summary>
    public void CreateBullets(BulletController bullet, int instantiateCount, int deltaAngle)
    {
        // The source bullet is only marked; the copies take its place in flight.
        bullet.MarkToDestroy();

        float angle = -deltaAngle * 0.5f;
        float angleDelta = deltaAngle / (instantiateCount - 1);
        float speed = bullet.speedFactor;
        if (bullet.type == BulletType.Bomb) {
            angle = Random.Range(0, 360);
            angleDelta = 360 / instantiateCount;
            speed = -0.3f;
        }
       
        for (int i = 0; i < instantiateCount; i++)
        {
            // Each copy is a clone of the source, placed under the same parent at the same
            // position.
            GameObject newBullet = Instantiate(bullet.gameObject, bullet.gameObject.transform.parent);
            newBullet.transform.position = bullet.gameObject.transform.position;
            Vector3 direction = Quaternion.Euler(0, 0, angle) * bullet.direction;
            newBullet.GetComponent<BulletController>().Throw(direction, speed);
            _allBullets.Add(newBullet);
            angle += angleDelta;
        }
    }

    /// <summary>
    /// Uses one unit from the active slot. When that reaches 0, it searches the other slots
    /// cyclically after the current one. For example, from slot 1 it checks 2, 3 and then 0. The
    /// first non-empty slot becomes active and its HUD button is selected.
    /// </summary>
    void DecreaseBulletCount()
    {
        _bulletsCount[_activeBulletIndex]--;
        GameHudController huc = _menuGame.GetComponent<GameHudController>();
        huc.UpdateBulletValue(_activeBulletIndex, _bulletsCount[_activeBulletIndex], true);
        if (_bulletsCount[_activeBulletIndex] == 0)
        {
            int newActiveBulletIndex = -1;
            for (int i = 1; i < _bulletsCount.Length; i ++)
            {
                int index = (_activeBulletIndex + i) % _bulletsCount.Length;
                if (_bulletsCount[index] == 0)
                {
                    continue;
                }
                newActiveBulletIndex = index;
                huc.ActivateButtonBullet(index);
                break;
            }
            _activeBulletIndex = newActiveBulletIndex;
            // No ammo anywhere: the goo pulses and shrinks away. CreateFirstBullet runs with index
            // -1, so it only destroys the loaded bullet.
            if (_activeBulletIndex < 0)
                _gooObject.GetComponent<ELBELIA.Animator2D>().StartAnimation()
                .ScaleTo(1.2f, 0.1f, ELBELIA.Easing.easeOut).PerformAction(CreateFirstBullet)
                .ScaleTo(0f, 0.2f, ELBELIA.Easing.easeIn).Deactivate(0f);
        }
    }

    public void StartNewGame() {
        Log.Magenta("StartNewGame");
        SetGameState(GameState.Game);
    }

    /// <summary>
    /// Cancels ads, stops the help hand, and schedules SwitchGameState behind the mask. On level 0
    /// the mask stays clear and the switch comes 0.5 s later. Otherwise the music changes after the
    /// delay and the mask fades to opaque in 0.3 s before switching.
    /// </summary>
    public void SetGameState(GameState state, float delay = 0)
    {
        ELBELIA.AdsManager.Instance.CancelAllAds();
        _gameState = state;
        _helpHandDisabled = true;
        _animateHelpHandTimer = -1;
        if (_gameState == GameState.Game && DataManager.Instance.currentLevel == 0) {
            _screenMask.GetComponent<ELBELIA.Animator2D>()
                .StopAllAnimations()
                .Activate(true)
                .SetColor(Color.clear)
                .StartAnimation()
                .Delay(0.2f).PerformAction(SwitchMusic)
                .Delay(0.3f).PerformAction(SwitchGameState);
            _activeMenuController.HideContent();
        } else {
            _screenMask.GetComponent<ELBELIA.Animator2D>()
            .StopAllAnimations()
                .Activate(true)
                .SetColor(Color.clear)
                .StartAnimation()
                .Delay(delay).PerformAction(SwitchMusic)
                .FadeTo(1f, 0.3f).PerformAction(SwitchGameState);
        }
        // Ammo use is sent for Pass and Lose only, with the count appended to the event name.
        if (_gameState == GameState.Pass || _gameState == GameState.Lose) {
            ELBELIA.AdsManager.Instance.TrackEvent(AnalyticsKeys.ammo_used + _ammoUsed.ToString(), AnalyticsKeys.Parameters(AnalyticsKeys.parameter_key_level_id, DataManager.Instance.activeLevel.ToString()), ELBELIA.AnalyticsNetwork.ForAnalytics);
        }
    }

    void SwitchMusic()
    {
        // Cross-fades to the game track in the Game state and to the menu track in any other
        // state.
        MusicController.Instance.CrossFadeAudioClip(_gameState == GameState.Game ? _gameMusic : _mainMusic, 0.3f, 1f);
    }

    /// <summary>
    /// Tears down the previous state and builds the one in _gameState. Callers set _gameState
    /// first, either through SetGameState or directly.
    /// </summary>
    public void SwitchGameState()
    {
        if (OnGameResetted != null)
            OnGameResetted();

        if (_bullet != null)
            Destroy(_bullet);
        _bullet = null;
        if (_level != null)
            Destroy(_level);
        // Destroy takes effect at the end of the frame, so destroying the children while
        // enumerating them does not disturb the loop.
        foreach(Transform particle in _particlesContaner) {
            Destroy(particle.gameObject);
        }
        // The goo is hidden at scale 0. OnEnergyPercentChanged or AddExtraBullets brings it back.
        _gooObject.GetComponent<ELBELIA.Animator2D>().StopAllAnimations().SetScale(0).Activate(false);
        _menuLogo.SetActive(_gameState == GameState.Logo);
        _menuGame.SetActive(_gameState == GameState.Game);
        _menuLose.SetActive(_gameState == GameState.Lose);
        _menuPass.SetActive(_gameState == GameState.Pass);
        // The shop button is disabled during play and enabled on the menu screens.
        _btnShop.GetComponent<BtnShopController>().disabled = _gameState == GameState.Game;
        _btnShop.GetComponent<BtnShopController>().UpdateGemsValue(DataManager.Instance.gemsCount);
        System.Action postAction = null;
        switch (_gameState)
        {
            case GameState.Logo:
                _activeMenuController = _menuLogo.GetComponent<MenuController>();
                _level = Instantiate(_lampsLogoPrefab, _gameLayer.transform);
                break;
            case GameState.Game:
                // Counts the starts of the same level. PassLevel and ShowPopupSkip reset it, and
                // LoseLevel compares it with the skip threshold.
                DataManager.Instance.triesBeforeSkip++;
                _activeMenuController = _menuGame.GetComponent<MenuController>();
                _level = GenerateLevel();
                break;
            case GameState.Lose:
                _activeMenuController = _menuLose.GetComponent<MenuController>();
                _level = Instantiate(_lampsLosePrefab, _gameLayer.transform);
                // On Lose and Pass, ads and offers run once the menu content has been reset.
                postAction = ProcessAds;
                break;
            case GameState.Pass:
                _activeMenuController = _menuPass.GetComponent<MenuController>();
                _level = Instantiate(_lampsPassPrefab, _gameLayer.transform);
                postAction = ProcessAds;
                break;
        }
        _levelController = _level.GetComponent<LevelController>();
        ResetBullets();
        if (_activeMenuController != null) {
            _activeMenuController.ResetContent(postAction);
        }
        // Level 0 starts fully lit with the lamps on and no intro. Other states start dark, and
        // the mask fades out into AcceptGameState. The level and background then zoom from 1.2 and
        // 1.1 down to 1 over 1.5 s.
        if (_gameState == GameState.Game && DataManager.Instance.currentLevel == 0)
        {
            _lightIntensity = _lightIntensityTarget = 1;
            _levelController.SwithOnLamps(1, false);
        } else { 
            _lightIntensity = _lightIntensityTarget = 0;
            _screenMask.GetComponent<ELBELIA.Animator2D>()
                .StartAnimation()
                .FadeTo(0f, 0.3f).PerformAction(AcceptGameState)
                .Delay(3f)
                .Deactivate(0);
            _level.GetComponent<ELBELIA.Animator2D>()
                .SetScale(1.2f)
                .StartAnimation()
                    .ScaleTo(1f, 1.5f, ELBELIA.Easing.easeOut);
            _background.GetComponent<ELBELIA.Animator2D>()
                .SetScale(1.1f)
                .StartAnimation()
                    .ScaleTo(1f, 1.5f, ELBELIA.Easing.easeOut);
        }

        // Applies the light value that was just set, so shadows match it on this frame.
        UpdateGameLightening();
    }

    /// <summary>
    /// Runs after the Lose or Pass menu appears. A pending rate-us request takes priority and ends
    /// here, using the native review if it is accepted and the popup otherwise. Next comes the
    /// free-gems popup, either as a one-off bait at a configured play count or periodically. For
    /// example, with a delay of 5 it shows at plays 5, 10 and so on. Its closing leads to
    /// ProcessInterstitial, which otherwise runs directly.
    /// </summary>
    void ProcessAds() {
        if (_gameState == GameState.Pass) {
            ((PassMenuController)_activeMenuController).animateGemsBar = true;
        }
        if (DataManager.Instance.suggestRateUs) {
            DataManager.Instance.suggestRateUs = false;
            DataManager.Instance.rateUsActivated = true;
            if(!HMNativeReviewRequest.RequestReview()) {
                ShowPopup(_popupRateUsPrefab);
            }
            return;
        }
        int levels = DataManager.Instance.playsCount;
        bool showFreeGemsBait = RSettings.GetInt("dm.FreeGemsBaitAfter") == levels;
        int freeGemsApproximatelyAfter = RSettings.GetInt("dm.FreeGemsDelay");
        // The periodic offer also needs no subscription, a current level above 2, and a rewarded
        // ad ready at that placement.
        bool showFreeGemsStart = freeGemsApproximatelyAfter > 0 && !DataManager.Instance.subscriptionActive && DataManager.Instance.currentLevel > 2 && ELBELIA.AdsManager.Instance.IsRewardedAdAvailable("p_open_chest") && (levels % freeGemsApproximatelyAfter == 0);
        if (showFreeGemsBait || showFreeGemsStart) {
            GameObject popup = ShowPopup(_popupFreeGemsPrefab);
            PopupFreeGemsController pfgc = popup.GetComponent<PopupFreeGemsController>();
            pfgc.rewardValue = RSettings.GetInt("dm.FreeGemsCount");
            pfgc.closeCallback = ProcessInterstitial;
            pfgc.free = showFreeGemsBait;
        } else {
            ProcessInterstitial();
        }
    }

    /// <summary>
    /// Stops at the first ad that starts. If "p_alert" starts, or popup ads are disabled, nothing
    /// else is tried. The banner and corner ad appear only when neither "p_alert" nor "p_game_over"
    /// started.
    /// </summary>
    void ProcessInterstitial() {
        if(!ELBELIA.AdsManager.Instance.StartAdAtPlace("p_alert") && !DataManager.Instance.popupAdsDisabled && !ELBELIA.AdsManager.Instance.StartAdAtPlace("p_game_over")) {
            ELBELIA.AdsManager.Instance.ShowBanner();
            ELBELIA.AdsManager.Instance.StartAdAtPlace("p_corner_game_over");
        }
    }

    /// <summary>
    /// Runs as the mask finishes fading out. The lamps switch on (on Lose only up to
    /// levelProgress), the sound plays, and in the Game state the help hand is scheduled after
    /// _animateHandCooldown.
    /// </summary>
    public void AcceptGameState() {
        if (_levelController != null)
        {
            if (_gameState == GameState.Lose)
                _levelController.SwithOnLamps(levelProgress);
            else 
                _levelController.SwithOnLamps();
            
            PlayGameEffect(GameEffect.LampsSwitchOn);

            switch (_gameState)
            {
                case GameState.Game:
                    _animateHelpHandTimer = _animateHandCooldown;
                    _helpHandDisabled = false;
                    break;
                case GameState.Pass:
                    PlayGameEffect(GameEffect.PassLevel);
                    break;
                case GameState.Lose:
                    PlayGameEffect(GameEffect.LoseLevel);
                    break;
            }
        }
    }

    /// <summary>
    /// Level 0 reuses the logo lamp prefab; level n uses prefab n-1. Bonus markers found in the
    /// scene are swapped for live prefabs. Diamonds get the id "level:index" in the order found,
    /// for example "5:0" and "5:1", and are spawned only if not yet collected. Batteries keep their
    /// colour and get sequential indices. X2 to X4 markers receive their effect as a child.
    /// Per-level counters are then reset and the start is reported.
    /// </summary>
    public GameObject GenerateLevel()
    {
        GameObject level = null;
        int levelNumber = DataManager.Instance.currentLevel;
        if (levelNumber == 0) {
            level = Instantiate(_lampsLogoPrefab, _gameLayer.transform);
        } else { 
        DataManager.Instance.UpdateActiveColorScheme();
        level = Instantiate(GetPrefabWithIndex(levelNumber - 1), _gameLayer.transform);
        }
        BonusController[] bonuses = FindObjectsOfType<BonusController>();
        int batteryIndex = 0;
        int diamondIndex = 0;
        foreach (BonusController bc in bonuses) {
            switch (bc._type) {
                case BonusType.Diamond:
                    string gemId = levelNumber.ToString() + ":" + diamondIndex.ToString();
                    if (!DataManager.Instance.GemCollected(gemId)) {
                        Transform t = bc.gameObject.transform;
                        GameObject b = Instantiate(_bonusGemPrefab, t.position, t.rotation, t.parent);
                        b.GetComponent<BonusController>().gemId = gemId;
                    }
                    // The marker is destroyed whether or not a gem replaced it, so collected gems
                    // leave nothing behind.
                    Destroy(bc.gameObject);
                    diamondIndex++;
                    break;
                case BonusType.Battery:
                    Transform t1 = bc.gameObject.transform;
                    GameObject b1 = Instantiate(_bonusBatteryPrefab, t1.position, t1.rotation, t1.parent);
                    b1.GetComponent<BonusController>().color = bc.GetComponent<BonusController>().color;
                    b1.GetComponent<BonusController>().index = batteryIndex++;
                    Destroy(bc.gameObject);
                    break;
                case BonusType.X2:
                    Instantiate(_X2EffectPrefab, bc.gameObject.transform);
                    break;
                case BonusType.X3:
                    Instantiate(_X3EffectPrefab, bc.gameObject.transform);
                    break;
                case BonusType.X4:
                    Instantiate(_X4EffectPrefab, bc.gameObject.transform);
                    break;
            }
        }
        levelProgress = 0f;
        _levelPassed = false;
        _continueUsed = false;
        _ammoUsed = 0;

        DataManager.Instance.playsCount++;
        // activeLevel is the one-based number used in every analytics event for this level.
        DataManager.Instance.activeLevel = DataManager.Instance.currentLevel + 1;
        ELBELIA.AdsManager.Instance.TrackEvent(AnalyticsKeys.level_started, AnalyticsKeys.Parameters(AnalyticsKeys.parameter_key_level_id, DataManager.Instance.activeLevel.ToString()), ELBELIA.AnalyticsNetwork.ForAnalytics);
    
        return level;
    }

    /// <summary>
    /// Indices inside the list map directly. Past the end, the index is reduced by the list length,
    /// and a copy of the list drops the 7 entries starting at position 2, which needs at least 9
    /// entries or RemoveRange throws. The copy is shuffled with the seed index / count, so each run
    /// of count levels shares one order. For example, with 20 prefabs 13 remain: index 25 gives 5
    /// with seed 0, and index 38 gives 18 with seed 1 and entry 5.
    /// </summary>
    GameObject GetPrefabWithIndex(int index) {
        var arr = GetComponent<LevelsList>();
        if (index >= arr.list.Length) {
            index -= arr.list.Length;
            List<GameObject> newArr = new List<GameObject>(arr.list);
            newArr.RemoveRange(2, 7);
            int seed = Random.seed;
            Random.seed = index / newArr.Count;
            // Fisher–Yates shuffle. The global seed is saved and restored around it, so other
            // random calls keep their sequence.
            for (int i = 0; i < newArr.Count; i++) {
                int j = Random.Range(i, newArr.Count);
                GameObject tmp = newArr[i];
                newArr[i] = newArr[j];
                newArr[j] = tmp;
            }
            Random.seed = seed;
            return newArr[index % newArr.Count];
        } else {
           return (arr.list[index]);
        }
    }

    /// <summary>
    /// Moves progress forward by one level. Every 10th score adds the configured gem reward. The
    /// Pass screen follows after a 1 s delay.
    /// </summary>
    public void PassLevel()
    {
        if (!_levelPassed)
        {
            Log.Green("PassLevel");
            _levelPassed = true;
            DataManager.Instance.currentLevel++;
            DataManager.Instance.currentScore++;
            if (DataManager.Instance.currentScore % 10 == 0) {
                DataManager.Instance.IncreaseGemsCountBy(RSettings.GetInt("dm.PassLevelsReward"));
            }
            levelProgress = 1f;
            RemoveCurrentGooLine();
            _gooObject.transform.position = _gooPosition;
            _gooDisabled = false;
            DataManager.Instance.triesBeforeSkip = 0;
            SetGameState(GameState.Pass, 1f);
            ELBELIA.AdsManager.Instance.TrackEvent(AnalyticsKeys.level_finished, AnalyticsKeys.Parameters(AnalyticsKeys.parameter_key_level_id, DataManager.Instance.activeLevel.ToString()), ELBELIA.AnalyticsNetwork.ForAnalytics);
        }
    }
    /// <summary>
    /// Moves to the next level and restarts play at once, with no score, reward or pass analytics.
    /// </summary>
    public void SkipLevel() {
        DataManager.Instance.currentLevel++;
        SetGameState(GameState.Game, 0f);
    }

    /// <summary>
    /// The first loss per level offers the continue popup. The second ends the level: the skip
    /// popup appears if the start count has reached the configured limit, and otherwise the Lose
    /// screen. In the skip case the state stays Game.
    /// </summary>
    private void LoseLevel()
    {
        if (!_levelPassed)
        {
            Log.Green("LoseLevel");
            Log.Green("_energyPercent: " + _energyPercent);
            if (_continueUsed)
            {
                levelProgress = _energyPercent;
                RemoveCurrentGooLine();
                _gooObject.transform.position = _gooPosition;
                _gooDisabled = false;
                if (DataManager.Instance.triesBeforeSkip >= RSettings.GetInt("dm.FailsToSkipLevel"))
                    ShowPopupSkip();
                else { 
                    SetGameState(GameState.Lose, 0.5f);
                    ELBELIA.AdsManager.Instance.TrackEvent(AnalyticsKeys.level_failed, AnalyticsKeys.Parameters(AnalyticsKeys.parameter_key_level_id, DataManager.Instance.activeLevel.ToString()), ELBELIA.AnalyticsNetwork.ForAnalytics);
                }
            }
            else
            {
                _continueUsed = true;
                ShowPopupContinue();
            }
        }
    }

    /// <summary>
    /// Clears all slots, and outside the Game state leaves them empty. Levels 0, 1 and 2 each give
    /// one unlimited slot (1, 2 and 3 respectively). Later levels load the saved counts, plus bonus
    /// counts with a subscription. The first non-zero slot becomes active, but no bullet is spawned
    /// here.
    /// </summary>
    void ResetBullets()
    {
        for (int i = 0; i < _bulletsCount.Length; i ++)
            _bulletsCount[i] = 0;
        if (_gameState != GameState.Game)
            return;
        switch (DataManager.Instance.currentLevel)
        {
            case 0:
                _bulletsCount[1] = -1;
                break;
            case 1:
                _bulletsCount[2] = -1;
                break;
            case 2:
                _bulletsCount[3] = -1;
                break;
            default:
                for (int i = 0; i < _bulletsCount.Length; i ++)
                {
                    _bulletsCount[i] = DataManager.Instance.Bullets(i);
                    if (DataManager.Instance.subscriptionActive) {
                        _bulletsCount[i] += DataManager.Instance.BonusBullets(i);
                    }
                }
                break;
        }
        _activeBulletIndex = -1;
        GameHudController huc = _menuGame.GetComponent<GameHudController>();
        for (int i = 0; i < _bulletsCount.Length; i++)
        {
            huc.UpdateBulletValue(i, _bulletsCount[i]);
            if (_activeBulletIndex < 0 && _bulletsCount[i] != 0)
            {
                _activeBulletIndex = i;
            }
        }
    }

    /// <summary>
    /// Used as the mid-animation action when the goo pops in, so the bullet appears while the goo
    /// is scaled up. On level 0 it also starts the help hand at once.
    /// </summary>
    void CreateFirstBullet()
    {
        CreateBullet(_activeBulletIndex);
        if (_gameState == GameState.Game && DataManager.Instance.currentLevel == 0)
        {
            _animateHelpHandTimer = 0;
            _helpHandDisabled = false;
        }
    }

    /// <summary>
    /// Shows the drag gesture: the hand fades in at its rest spot, presses, moves 2 units down,
    /// releases and fades out.
    /// </summary>
    private void AnimateHelpHand()
    {
        _helpHand.GetComponent<ELBELIA.Animator2D>()
            .StopAllAnimations()
            .SetPosition(_helpHandPosition)
            .SetScale(1)
            .SetOpacity(0)
            .Activate(true)
            .StartAnimation()
            .FadeTo(1, 0.5f)
            .Delay(0.2f)
            .ScaleTo(0.8f,0.2f)
            .MoveBy(Vector3.down * 2f, 1f, ELBELIA.Easing.easeOut)
            .ScaleTo(1f, 0.1f)
            .Delay(0.2f)
            .FadeTo(0f, 0.2f)
            .Deactivate(0f);
    }

    /// <summary>
    /// Also stops the replay countdown. Without animation the hand disappears at once.
    /// </summary>
    private void HideHelpHand(bool animated = true) {
        _animateHelpHandTimer = -1;
        if(_helpHand.activeSelf) {
            if(animated) {
                _helpHand.GetComponent<ELBELIA.Animator2D>()
                    .StopAllAnimations()
                    .StartAnimation()
                    .FadeTo(0f, 0.2f)
                    .Deactivate(0f);
            } else {
                _helpHand.GetComponent<ELBELIA.Animator2D>()
                    .StopAllAnimations()
                    .Activate(false);
            }
        }
    }

    /// <summary>
    /// An energy value of 0 makes the goo pop in with its first bullet during play, animates the
    /// menu content if requested, and removes the mask.
    /// </summary>
    private void OnEnergyPercentChanged(float value, bool animated)
    {
        _energyPercent = value;
        if (value == 0)
        {
            if (_gameState == GameState.Game) {
                _gooObject.GetComponent<ELBELIA.Animator2D>()
                    .Activate(true)
                    .StartAnimation()
                        .ScaleTo(1.2f, 0.2f, ELBELIA.Easing.easeOut).PerformAction(CreateFirstBullet)
                        .ScaleTo(1f, 0.1f, ELBELIA.Easing.easeIn);
            }
            if (animated && _activeMenuController != null) {
                _activeMenuController.AnimateContent();
            }
            _screenMask.GetComponent<ELBELIA.Animator2D>().StopAllAnimations().Activate(false);
        }
    }

    /// <summary>
    /// Grants rewardedDays times the configured gems per day. For example, 3 days at 10 gems shows
    /// 30. The reward is collected before the popup opens. Returns whether a popup was shown.
    /// </summary>
    public bool ProcessRewardGems() {

        int rewardValue = DataManager.Instance.rewardedDays;
        if (rewardValue > 0)
        {//show popup reward
            DataManager.Instance.CollectReward(rewardValue);
            int gemsCount = rewardValue * RSettings.GetInt("dm.SubscriptionGems");
            ShowPopupReward(gemsCount);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Animated changes are eased by Update; otherwise the light jumps to the value.
    /// </summary>
    private void OnLightingPercentChanged(float value, bool animated)
    {
        _lightIntensityTarget = value;

        if (!animated) {
            _lightIntensity = _lightIntensityTarget;
            UpdateGameLightening();
        }
    }

    /// <summary>
    /// At light 0.5 with a maximum of 0.6, the overlay alpha is 0.3 and obstacles are scaled by
    /// 0.7. Multiplying the colour also scales alpha, so alpha is set back to 1.
    /// </summary>
    private void UpdateGameLightening() {
        Color c = Color.black;
        c.a = maxShadowLevel * (1 - _lightIntensity);
        gameShadowRenderer.color = c;

        if (_levelController != null) {
            float lightValue = 1f - maxShadowLevel + _lightIntensity * maxShadowLevel;
            c = DataManager.Instance.activeColorScheme.subColor * lightValue;
            c.a = 1f;
            if(OnObstaclesColorChanged != null)
                OnObstaclesColorChanged(c);
        }
    }

    /// <summary>
    /// Nudges the camera opposite to the hit. A zero direction plays a 0.2 s four-step shake with a
    /// heavy haptic. Any other direction offsets the camera by 0.1 and returns it in 0.05 s with a
    /// light haptic. A new shake is not started while one is running.
    /// </summary>
    private void ShakeGame(Vector2 direction, bool highlight)
    {
        ELBELIA.Animator2D animator = _mainCamera.gameObject.GetComponent<ELBELIA.Animator2D>();
        direction *= -1f;
        if (direction == Vector2.zero)
        {
            if (!animator.IsAnimating())
                animator.StopAllAnimations()
                    .SetPosition(Vector2.up * 0.1f)
                    .StartAnimation()
                    .MoveTo(Vector2.right * 0.1f, 0.05f)
                    .MoveTo(Vector2.left * 0.1f, 0.05f)
                    .MoveTo(Vector2.down * 0.1f, 0.05f)
                    .MoveTo(Vector2.zero, 0.05f);
            if (DataManager.Instance.vibroOn && TapticManager.IsSupport())
                TapticManager.Impact(TapticImpact.Heavy);
        }
        else
        {
            if (!animator.IsAnimating())
                animator.StopAllAnimations()
                    .SetPosition(direction * 0.1f)
                    .StartAnimation()
                        .MoveTo(Vector2.zero, 0.05f);
            if (DataManager.Instance.vibroOn && TapticManager.IsSupport())
                TapticManager.Impact(TapticImpact.Light);
        }
        // Adds a flash of light that Update then eases back toward the target.
        if (highlight)
            _lightIntensity = Mathf.Clamp01(_lightIntensity + 0.3f);
    }

    private void OnLampStateChanged(LampController.LampState state)
    {
        if (state == LampController.LampState.Broken)
        {
            PlayGameEffect(GameEffect.LampBreak);
        }
    }

    public bool loadingScreenVisible {
        get { return _loadingScreen.activeSelf; }
    }

    void OnStoreProcessing(bool value) {
        _loadingScreen.SetActive(value);
    }

    /// <summary>
    /// True when the vectors are less than 0.01 apart, since the squared distance is compared with
    /// 0.0001.
    /// </summary>
    bool V3Equal(Vector3 a, Vector3 b){
         return Vector3.SqrMagnitude(a - b) < 0.0001f;
    }

    /// <summary>
    /// Always destroys the loaded bullet first. A new one spawns only for a valid index with a
    /// non-zero count, so negative unlimited counts qualify. It starts at scale 0 under the goo.
    /// The pistol is then moved to the goo's parent, so it stays put while the goo is dragged.
    /// </summary>
    void CreateBullet(int index)
    {
        Log.Black("CreateBullet: " + index);
        if (_bullet != null)
        {
            Destroy(_bullet);
            _bullet = null;
        }
        if (index >= 0 && _bulletsCount[index]!=0)
        {
            _bullet = Instantiate(_bulletPrefabs[index], _gooObject.transform.position, Quaternion.identity, _gooObject.transform);
            if (index==0) {//pistol
                _bullet.GetComponent<PistolController>().scale = 0;
                _bullet.transform.parent = _gooObject.transform.parent;
            }
            else {
                for (int i = 0; i< _bullet.transform.childCount; i++)
                {
                    _bullet.transform.GetChild(i).gameObject.GetComponent<BulletController>().scale = 0;
                }
            }
        }
    }

    /// <summary>
    /// z is zeroed so distances to the goo are measured in the 2D plane.
    /// </summary>
    private Vector3 mouseScreenPosition
    {
        get
        {
            Vector3 v = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
            v.z = 0;
            return v;
        }
    }

    /// <summary>
    /// Begins a drag. The new line uses the goo's colour and shares the goo pool.
    /// </summary>
    void StartNewGooLine(Vector3 startPos, Color color)
    {
        _initTouchPos = startPos;
        _lastTouchPos = _initTouchPos;
        GameObject newGooLine = Instantiate(_gooLinePrefab, _gooLinesContainer);
        newGooLine.transform.localPosition = _gooPosition;
        _curentGooLineController = newGooLine.GetComponent<GooLineController>();
        _curentGooLineController.color = color;
        _curentGooLineController.gooPool = _gooPool;
    }

    /// <summary>
    /// Each call moves the smoothed touch halfway to the finger and offsets the goo by that much
    /// from rest. DrawLine's return value then becomes the goo position. The pull from the goo back
    /// to rest sets the aim. Vector2.Angle is unsigned, so the angle is negated for pulls toward
    /// positive x.
    /// </summary>
    void UpdateCurrentGooLine()
    {
        Vector3 mousePosition = mouseScreenPosition;
        if (_curentGooLineController == null || mousePosition == _lastTouchPos)
            return;

        HideHelpHand();

        _lastTouchPos = Vector3.Lerp(_lastTouchPos,  mousePosition, 0.5f);
        Vector3 gooNewPosition = _gooPosition + _lastTouchPos - _initTouchPos;
        gooNewPosition = _curentGooLineController.DrawLine(_gooPosition, 1f, gooNewPosition, 1f, true);
        _gooObject.transform.position = gooNewPosition;
        Vector3 deltaPos = _gooPosition - gooNewPosition;
        float angle = Vector2.Angle(Vector2.up, new Vector2(deltaPos.x, deltaPos.y));
        if (deltaPos.x > 0) 
            angle *= -1;

        // A drag under 1 unit cannot throw, and the bullet tilts in proportion to the distance.
        // Beyond that, the speed grows linearly. For example, with maxDistance 5 a drag of 3 gives
        // (3-1)/(5-1) = 0.5.
        float dist = deltaPos.magnitude;
        bool validDirection = (dist >= 1);
        if (validDirection)
        {
            bulletSpeedFactor = (dist - 1f) / (_curentGooLineController.maxDistance - 1f);
            bulletThrowDirection = deltaPos.normalized;
        }
        else
        {
            angle *= dist;
            bulletThrowDirection = Vector3.zero;
        }
        
        // The pistol fires only while the drag is at least 3 units. Setting -1 on the first
        // crossing makes Update fire on the next frame.
        if (_activeBulletIndex == 0){
            if (dist < 3) { 
                _gunShotActive = false;
                _gunShotDelay = 0f;

            }
            else if (!_gunShotActive) {
                //Start Gun shoting
                _gunShotActive = true;
                _gunShotDelay = -1f;
            }
        }
        _bullet.transform.eulerAngles = new Vector3(0f, 0f, angle);
    }

    void RemoveCurrentGooLine()
    {
        if (_curentGooLineController != null)
        {
            Destroy(_curentGooLineController.gameObject);
            _curentGooLineController = null;
        }
    }

    public bool isTopPopup(GameObject popup) {
        return popup == _popup;
    }

    public bool popupVisible {
        get { return _popup != null; }
    }

    /// <summary>
    /// Keeps one level of stacking. An open popup is hidden and saved, replacing any popup saved
    /// earlier, which is destroyed. The shop button is disabled while any popup is shown.
    /// </summary>
    private GameObject ShowPopup(GameObject popupPrefab, RectTransform parent = null) {
        ELBELIA.AdsManager.Instance.CancelAllAds();
        if(popupVisible) {
            if(_popupSaved != null) {
                Destroy(_popupSaved);
            }
            _popupSaved = _popup;
            _popupSaved.SetActive(false);
        }

        Log.Magenta("ShowPopup: " + popupPrefab.name);
        _popup = Instantiate(popupPrefab, parent != null ? parent : _popupContanerTransform);
        _btnShop.GetComponent<BtnShopController>().disabled = true;
        PlayGameEffect(GameEffect.PopupOn);
        return _popup;
    }

    /// <summary>
    /// Shows the saved popup again if there is one. The shop is re-enabled only when no popup
    /// remains and play is not running. When _gameState still holds the enum's zero value, as after
    /// the startup subscription offer, the Logo state starts here.
    /// </summary>
    public void PopupWillClose() {
        Log.Magenta("PopupWillClose: " + _popup.name);
        _popup = null;
        if (_popupSaved != null) {
            _popup = _popupSaved;
            _popup.SetActive(true);
            _popupSaved = null;//switch popups
        }
        _btnShop.GetComponent<BtnShopController>().disabled = popupVisible || _gameState == GameState.Game;
        PlayGameEffect(GameEffect.PopupOff);
        if (_gameState == default(GameState)) {
            _gameState = GameState.Logo;
            SwitchGameState();
        }
    }

    public void ShowPopupContinue() {
        GameObject popup = ShowPopup(_popupContinuePrefab);
        // Range's upper bound is exclusive, so only the first three bullet types are offered
        // unless bonus pistols are available.
        BulletType bulletType = (BulletType)Random.Range(0, DataManager.Instance.bonusPistolsAvailable ? 4 : 3);
        PopupContinueController pcc = popup.GetComponent<PopupContinueController>();
        pcc.bulletType = bulletType;
        switch (bulletType) {
            case BulletType.Ball:
                pcc.bulletsCount = DataManager.Instance.BonusBullets(1);
                pcc.gemsCost = DataManager.Instance.BonusBulletsCost(1);
                break;
            case BulletType.Shuriken:
                pcc.bulletsCount = DataManager.Instance.BonusBullets(2);
                pcc.gemsCost = DataManager.Instance.BonusBulletsCost(2);
                break;
            case BulletType.Bomb:
                pcc.bulletsCount = DataManager.Instance.BonusBullets(3);
                pcc.gemsCost = DataManager.Instance.BonusBulletsCost(3);
                break;
            case BulletType.Bullet:
                pcc.bulletsCount = DataManager.Instance.BonusBullets(0);
                pcc.gemsCost = DataManager.Instance.BonusBulletsCost(0);
                break;
        }
    }

    public void ShowPopupSkip() {
        // Resets the start counter, so another skip offer needs that many new starts.
        DataManager.Instance.triesBeforeSkip = 0;
        GameObject popup = ShowPopup(_popupSkipPrefab);
        popup.GetComponent<PopupSkipController>().gemsCost = RSettings.GetInt("dm.SkipLevelCost");
    }

    public void ShowPopupSettings()
    {
        ShowPopup(_popupSettingsPrefab);
    }

    public void ShowPopupShop()
    {
        ShowPopup(_popupShopPrefab);
        ELBELIA.AdsManager.Instance.TrackEvent(AnalyticsKeys.shop_opened, null, ELBELIA.AnalyticsNetwork.ForAnalytics);
    }

    public void ShowSubscription(bool oneButton = false) {
        // Parented to the canvas content instead of the popup container.
        GameObject popup = ShowPopup(_popupSubscriptionPrefab, _canvasContentTransform);
        popup.GetComponent<SubscriptionController>().isOneButtonOffer = oneButton;
    }

    public void ShowPopupTryGun(int cost) { 
        GameObject popup = ShowPopup(_popupTryGunPrefab);
        PopupTryGunController pgc = popup.GetComponent<PopupTryGunController>();
        pgc.gemsCost = cost;
        pgc.bulletsCount = 18;
    }

    public void ShowPopupReward(int rewardValue)
    {
        GameObject popup = ShowPopup(_popupRewardPrefab);
        popup.GetComponent<PopupRewardController>().rewardValue = rewardValue;
    }

    /// <summary>
    /// Adds purchased or rewarded ammo to slot ((int)bulletType + 1) % 4; for example, type value 3
    /// maps to slot 0. Zero counts are ignored. With nothing active, the goo pops in, and
    /// CreateFirstBullet then loads this type. Pistol ammo always becomes active, and it replaces a
    /// loaded non-pistol bullet at once.
    /// </summary>
    public void AddExtraBullets(BulletType bulletType, int bulletsCount)
    {
        if (bulletsCount == 0)
            return;
        HideHelpHand(false);
        _animateHelpHandTimer = _animateHandCooldown;
        int index = ((int)bulletType + 1) % 4;
        _bulletsCount[index] += bulletsCount;
        GameHudController huc = _menuGame.GetComponent<GameHudController>();
        huc.UpdateBulletValue(index, _bulletsCount[index], true);
        // Computed before the index changes: true only when a non-pistol slot was active and
        // pistol ammo arrives.
        bool updateActiveBullet = _activeBulletIndex > 0 && bulletType == BulletType.Bullet;
        if (_activeBulletIndex < 0)
            _gooObject.GetComponent<ELBELIA.Animator2D>()
                .StopAllAnimations()
                .Activate(true)
                .StartAnimation()
                .ScaleTo(1.2f, 0.2f, ELBELIA.Easing.easeOut).PerformAction(CreateFirstBullet)
                .ScaleTo(1f, 0.1f, ELBELIA.Easing.easeIn);
        if (_activeBulletIndex < 0 || bulletType == BulletType.Bullet)
        {
            _activeBulletIndex = index;
            huc.ActivateButtonBullet(_activeBulletIndex);
        }
        if (updateActiveBullet)
            CreateBullet(_activeBulletIndex);
    }

    /// <summary>
    /// Spawns a UI gem where a bonus was picked up and animates it. The world point becomes
    /// viewport coordinates, then canvas units relative to the centre. For example, a 1080×1920
    /// canvas and viewport (0.5, 0.75) give (540, 1440) - (540, 960) = (0, 480).
    /// </summary>
    public void GenerateGem(Vector3 bonusGemPosition) {
        GameObject[] gem = new GameObject[1];
        gem[0] = Instantiate(_gemBigPrefab, _canvasTransform);
        gem[0].transform.localScale = Vector3.one;
        Vector2 centerPos = new Vector2(_canvasTransform.sizeDelta.x * 0.5F, _canvasTransform.sizeDelta.y * 0.5f);
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(bonusGemPosition);
        Vector2 relativePosition = new Vector2(viewportPosition.x * _canvasTransform.sizeDelta.x, viewportPosition.y * _canvasTransform.sizeDelta.y);
        Vector2 gemPosition = relativePosition - centerPos;
        Log.Red("gemPosition: " + gemPosition);
        gem[0].GetComponent<RectTransform>().localPosition = relativePosition - centerPos;
        popupContanerController.AnimateGems(gem, 1, 0.3f, true);
    }

    /// <summary>
    /// Plays the clip for an effect with its own fixed or randomized arguments. LampBreak is
    /// throttled by lampBreakEffectCooldown.
    /// </summary>
    public void PlayGameEffect(GameEffect effect) {
        switch(effect) {
            case GameEffect.ButtonPress:
                SoundController.Instance.PlayAudioClip(buttonPressEffect);
                break;
            case GameEffect.PassLevel:
                SoundController.Instance.PlayAudioClip(passLevelEffect);
                break;
            case GameEffect.LoseLevel:
                SoundController.Instance.PlayAudioClip(loseLevelEffect);
                break;
            case GameEffect.PopupOn:
                SoundController.Instance.PlayAudioClip(popupEffect, 1f, 2f);
                break;
            case GameEffect.PopupOff:
                SoundController.Instance.PlayAudioClip(popupEffect, 0.5f, 1.5f);
                break;
            case GameEffect.GemAdded:
                SoundController.Instance.PlayAudioClip(gemAddedEffect, 1f, 1.5f);
                break;
            case GameEffect.LampBreak:
                if (lampBreakEffectCooldown <= 0) {
                    lampBreakEffectCooldown = 0.05f;
                    SoundController.Instance.PlayAudioClip(lampBreakEffect, Random.Range(0.8f, 1f), Random.Range(0.8f, 1.2f));
                }
                break;
            case GameEffect.BulletBounceScreen:
                SoundController.Instance.PlayAudioClip(bulletBounceScreenEffect, 0.4f, Random.Range(0.9f, 1.1f));
                break;
            case GameEffect.BulletBounceMetal:
                SoundController.Instance.PlayAudioClip(bulletBounceMetalEffect, 0.4f, Random.Range(0.9f, 1.1f));
                break;
            case GameEffect.PickupGem:
                SoundController.Instance.PlayAudioClip(pickupGemEffect);
                break;
            case GameEffect.LampsSwitchOn:
                SoundController.Instance.PlayAudioClip(lampsSwitchOnEffect_0);
                // The second lamp sound follows 0.3 s later through this object's animator.
                // Stopping earlier animations first means repeated calls keep only the latest
                // delayed part.
                GetComponent<ELBELIA.Animator2D>().StopAllAnimations().StartAnimation().PerformAction(PlayLampsOnSecondPart, 0.3f);
                break;
            case GameEffect.LampBlink:
                SoundController.Instance.PlayAudioClip(lampBlinkEffect, 0.2f, Random.Range(0.8f, 1.2f));
                break;
            case GameEffect.LampSwitchOff:
                SoundController.Instance.PlayAudioClip(lampSwitchOffEffect, 1.5f);
                break;
            case GameEffect.BallChoice:
                SoundController.Instance.PlayAudioClip(ballChoiceEffect);
                break;
            case GameEffect.ShurikenChoice:
                SoundController.Instance.PlayAudioClip(shurikenChoiceEffect);
                break;
            case GameEffect.BombExplosion:
                SoundController.Instance.PlayAudioClip(bombExplosionEffect);
                break;
            case GameEffect.BombChoice:
                SoundController.Instance.PlayAudioClip(bombChoiceEffect);
                break;
            case GameEffect.PistolsChoice:
                SoundController.Instance.PlayAudioClip(pistolsChoiceEffect, 0.8f);
                break;
            case GameEffect.PistolsShot:
                SoundController.Instance.PlayAudioClip(pistolsShotEffect, 0.7f);
                break;
        }
    }

    void PlayLampsOnSecondPart() {
        SoundController.Instance.PlayAudioClip(lampsSwitchOnEffect_1, 0.7f);
    }

    /// <summary>
    /// Adds the effect only for a collider with at least one path. Like every effect here, it goes
    /// under the particles container, which SwitchGameState clears.
    /// </summary>
    public void AddLampBreakeEffect(Transform lTransform, PolygonCollider2D collider = null) {
        if (collider != null && collider.pathCount > 0) {
            Vector3 position = new Vector3(lTransform.position.x, lTransform.position.y, -3f);
            GameObject newObject = Instantiate(_breakeEffectPrefab, position, Quaternion.identity, _particlesContaner);
            newObject.transform.localScale = lTransform.localScale;
            newObject.GetComponent<BreakeEffectController>().StartFromCollider(collider);
        }
    }

    public void AddSparklesEffect(Vector2 hitPosition) {
        Vector3 position = new Vector3(hitPosition.x, hitPosition.y, -3f);
        GameObject newObject = Instantiate(_sparklesEffectPrefab, position, Quaternion.identity, _particlesContaner);
        // Random scale and rotation vary repeated sparkles.
        newObject.transform.localScale = Vector3.one * Random.Range(0.5f, 1f);
        newObject.transform.eulerAngles = new Vector3(0f, 0f, Random.Range(0, 360));
    }

    public void AddParticlesEffect(GameObject prefab, Vector3 position, float rotation = 0f) {
        Vector3 effectPosition = new Vector3(position.x, position.y, -3f);
        Instantiate(prefab, effectPosition, Quaternion.Euler(0f, 0f, rotation), _particlesContaner);
    }

    /// <summary>
    /// Adopts an existing effect, so it is cleared with the other particles on the next state
    /// switch.
    /// </summary>
    public void AddParticlesEffect(GameObject effect) {
        effect.transform.SetParent(_particlesContaner);
    }
}
