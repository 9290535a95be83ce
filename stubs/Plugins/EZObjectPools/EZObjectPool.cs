// Stand-in for the EZObjectPools plug-in's EZObjectPool: hands out copies of its template, reusing inactive ones.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;

        private List<GameObject> _objects = new List<GameObject>();

        // An object is back in the pool once it is deactivated; the pool grows when none is free.
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            obj = _objects.Find(o => !o.activeSelf);
            if (obj == null) {
                obj = Instantiate(Template, transform);
                _objects.Add(obj);
            }
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return true;
        }
    }
}
