using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stretched goo of the slingshot, drawn as a row of blobs taken from the goo pool.
/// </summary>
public class GooLineController : MonoBehaviour
{
    public float maxDistance = 4f;
    [SerializeField]
    private float _blobsStep = 0.2f;

    [HideInInspector]
    public Color color;
    [HideInInspector]
    public EZObjectPools.EZObjectPool gooPool;

    private List<GameObject> _blobs = new List<GameObject>();

    /// <summary>
    /// Lays blobs from one point to the other, scaled from fromScale to toScale; with limit the end
    /// is pulled in to maxDistance. Answers the end point used.
    /// </summary>
    public Vector3 DrawLine(Vector3 from, float fromScale, Vector3 to, float toScale, bool limit = false)
    {
        if (limit && (to - from).magnitude > maxDistance)
            to = from + (to - from).normalized * maxDistance;
        int count = Mathf.Max(2, Mathf.CeilToInt((to - from).magnitude / _blobsStep) + 1);
        for (int i = 0; i < count; i++) {
            if (i == _blobs.Count) {
                GameObject blob;
                gooPool.TryGetNextObject(from, Quaternion.identity, out blob);
                _blobs.Add(blob);
            }
            float t = i / (count - 1f);
            _blobs[i].transform.position = Vector3.Lerp(from, to, t);
            _blobs[i].transform.localScale = Vector3.one * Mathf.Lerp(fromScale, toScale, t);
            _blobs[i].GetComponent<SpriteRenderer>().color = color;
        }
        ReturnBlobs(count);
        return to;
    }

    // Deactivated blobs are free again in the pool.
    private void ReturnBlobs(int keep)
    {
        for (int i = _blobs.Count - 1; i >= keep; i--) {
            _blobs[i].SetActive(false);
            _blobs.RemoveAt(i);
        }
    }

    private void OnDestroy()
    {
        ReturnBlobs(0);
    }
}
