using UnityEngine;
using ELBELIA;

/// <summary>
/// The pistol held in place of a bullet: fires its shot prefab from the muzzle.
/// </summary>
public class PistolController : MonoBehaviour
{
    [SerializeField]
    private GameObject _shotPrefab = null;
    [SerializeField]
    private Transform _muzzle = null;

    public float scale {
        set { GetComponent<Animator2D>().SetScale(value).StartAnimation().ScaleTo(1f, 0.2f, Easing.easeOut); }
    }

    public GameObject DoShot(Vector3 direction)
    {
        GameObject shot = Instantiate(_shotPrefab, _muzzle.position, transform.rotation, transform.parent);
        shot.GetComponent<BulletController>().Throw(direction, 1f);
        return shot;
    }

    public void HideAndRemove()
    {
        GetComponent<Animator2D>().StopAllAnimations().StartAnimation().ScaleTo(0f, 0.2f, Easing.easeIn).Destroy();
    }
}
