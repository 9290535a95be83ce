/*
 * Flies a set of gem objects into the shop button's icon and counts the button's displayed gem
 * total up as each gem lands. AnimateGems starts the display at DataManager's total minus the
 * awarded value. Each gem's animation calls UpdateGemsValue on arrival, which adds an equal share
 * and plays the gem effect. The last arrival sets the display to the stored total.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class PopupContanerController : MonoBehaviour
{
    [SerializeField]
    protected GameObject _btnShop = null;
    [SerializeField]
    protected RectTransform _btnShopIconTransform = null;

    private int _gemsCurrent;
    private int _gemsCount;
    private int _gemsValue;
    private int _gemsDelta;

    private void UpdateGemsValue()
    {
        _gemsCount--;
        _gemsCurrent += _gemsDelta;
        if (_gemsCount == 0)
        {
            _gemsCurrent = DataManager.Instance.gemsCount;
        }

        _btnShop.GetComponent<BtnShopController>().UpdateGemsValue(_gemsCurrent);
        GameController.Instance.PlayGameEffect(GameEffect.GemAdded);
    }

    public void AnimateGems(GameObject[] gems, int gemsValue, float deltaScale, bool destroy)
    {
        // fix positions
        Transform btnShopIconTransformParent = _btnShopIconTransform.parent;
        // The icon is briefly moved under this object's parent to read its anchored position in
        // that space. It is then put back under its own parent at the same sibling index, so the
        // button's layout is unchanged.
        int siblingIndex = _btnShopIconTransform.GetSiblingIndex();
        _btnShopIconTransform.SetParent(transform.parent);
        Vector2 gemsPosition = _btnShopIconTransform.anchoredPosition;
        _btnShopIconTransform.SetParent(btnShopIconTransformParent);
        _btnShopIconTransform.SetSiblingIndex(siblingIndex);

        _gemsCount = gems.Length;
        _gemsValue = gemsValue;
        // Each gem gets an integer share, and the last arrival covers any remainder: 25 gems over
        // 10 objects adds 2 per arrival, and the tenth sets the full total. An empty gems array
        // throws here.
        _gemsDelta = _gemsValue / _gemsCount;
        _gemsCurrent = DataManager.Instance.gemsCount - _gemsValue;

        _btnShop.GetComponent<BtnShopController>().UpdateGemsValue(_gemsCurrent);

        int gemsCount = gems.Length;
        // Gems fan out over a half circle before flying. The angle runs from -π/2 to π/2, so the
        // offset of 50 goes from left, through straight down, to right; a single gem goes straight
        // down.
        float angleDelta = gemsCount > 1 ?  Mathf.PI / (gemsCount - 1) : 0.0f;
        for (int index = 0; index < gemsCount; ++index)
        {
            float angle = gemsCount > 1 ? -Mathf.PI / 2 + angleDelta * index : 0.0f;
            Vector2 direction = new Vector2(Mathf.Sin(angle), -Mathf.Cos(angle)) * 50.0f;
            gems[index].transform.SetParent(transform);
            gems[index].GetComponent<Animator2D>().StartAnimation(false).Delay(0.1f * index).
            ScaleTo(1.5f - deltaScale, 0.2f, Easing.easeOut).ScaleTo(1.0f - deltaScale, 1.0f, Easing.easeIn);
            // destroy decides whether the gem objects are destroyed on arrival or only
            // deactivated, so that callers can reuse them.
            if (destroy)
            {
                gems[index].GetComponent<Animator2D>().StartAnimation(false).Delay(0.1f * index).
                MoveBy(direction, 0.2f, Easing.easeOut).MoveTo(gemsPosition, 1.0f, Easing.easeIn).PerformAction(UpdateGemsValue).Destroy(0.0f);
            }
            else
            {
                gems[index].GetComponent<Animator2D>().StartAnimation(false).Delay(0.1f * index).
                MoveBy(direction, 0.2f, Easing.easeOut).MoveTo(gemsPosition, 1.0f, Easing.easeIn).PerformAction(UpdateGemsValue).Deactivate(0.0f);
            }
        }
    }
}
